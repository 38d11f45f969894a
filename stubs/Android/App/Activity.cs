// Stand-in for the Android platform: Android.App.Activity.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    /// <summary>
    /// A screen of the app, created and driven through its lifecycle by the activity stack.
    /// </summary>
    public class Activity : ContextThemeWrapper
    {
        private LayoutInflater layoutInflater;
        private FragmentManager fragmentManager;

        public Activity()
        {
            Window = new Window(this);
        }

        /// <summary>The intent that started this activity.</summary>
        public virtual Intent Intent { get; set; }

        public Window Window { get; }

        public LayoutInflater LayoutInflater
        {
            get
            {
                if (layoutInflater == null)
                {
                    layoutInflater = LayoutInflater.From(this);
                }
                return layoutInflater;
            }
        }

        public virtual MenuInflater MenuInflater
        {
            get { return new MenuInflater(this); }
        }

        public FragmentManager FragmentManager
        {
            get
            {
                if (fragmentManager == null)
                {
                    fragmentManager = new FragmentManager(this);
                }
                return fragmentManager;
            }
        }

        public string Title { get; set; }

        public Application Application
        {
            get { return (Application)Android.App.Application.Context; }
        }

        public bool IsFinishing { get; internal set; }

        public bool IsDestroyed { get; internal set; }

        /// <summary>Where the activity is in its lifecycle.</summary>
        internal ActivityState State { get; set; }

        internal bool NoHistory { get; set; }

        internal int ThemeResId { get; private set; }

        public override void SetTheme(int resid)
        {
            ThemeResId = resid;
        }

        // ---- content ----

        public virtual void SetContentView(int layoutResID)
        {
            Window.SetContentView(LayoutInflater.Inflate(layoutResID, Window.ContentParent, false));
        }

        public virtual void SetContentView(View view)
        {
            Window.SetContentView(view);
        }

        public virtual void SetContentView(View view, ViewGroup.LayoutParams @params)
        {
            view.LayoutParameters = @params;
            Window.SetContentView(view);
        }

        public View FindViewById(int id)
        {
            return Window.FindViewById(id);
        }

        public T FindViewById<T>(int id)
            where T : View
        {
            return (T)Window.FindViewById(id);
        }

        public View CurrentFocus
        {
            // Always null in this stub, unlike Android, which returns the view that holds focus in
            // the window.
            get { return null; }
        }

        // ---- lifecycle ----

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnPostCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPostResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnActivityReenter(int resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults)
        {
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu)
        {
            return true;
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            return false;
        }

        /// <summary>The back button: finishes the activity.</summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void OnWindowFocusChanged(bool hasFocus)
        {
        }

        internal void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
            OnPostCreate(savedInstanceState);
        }

        internal void PerformStart()
        {
            OnStart();
        }

        internal void PerformRestart()
        {
            OnRestart();
        }

        internal void PerformResume()
        {
            OnResume();
            OnPostResume();
            // The window is shown after the first resume and stays until the activity is destroyed.
            if (!Window.DecorView.IsAttachedToWindow)
            {
                Window.DecorView.DispatchAttachedToWindow();
            }
        }

        internal void PerformPause()
        {
            OnPause();
        }

        internal void PerformStop()
        {
            OnStop();
        }

        internal void PerformDestroy()
        {
            OnDestroy();
            if (Window.DecorView.IsAttachedToWindow)
            {
                Window.DecorView.DispatchDetachedFromWindow();
            }
        }

        internal void PerformNewIntent(Intent intent)
        {
            OnNewIntent(intent);
        }

        // ---- navigation ----

        /// <summary>Closes the activity: it is popped (OnPause, OnStop, OnDestroy) and the one below resumes.</summary>
        public virtual void Finish()
        {
            IsFinishing = true;
            ActivityStack.Finish(this);
        }

        public virtual void FinishAffinity()
        {
            ActivityStack.FinishAll();
        }

        public override void StartActivity(Intent intent)
        {
            ActivityStack.Start(intent, this);
        }

        public void StartActivity(Type type)
        {
            StartActivity(new Intent(this, type));
        }

        public virtual void StartActivityForResult(Intent intent, int requestCode)
        {
            // The request code is ignored and the start is the same as StartActivity; Android
            // keeps the code to route the result back to OnActivityResult.
            ActivityStack.Start(intent, this);
        }

        /// <summary>
        /// Both overloads do nothing in this stub; on Android the result code and data are kept for
        /// the activity that started this one for a result.
        /// </summary>
        public void SetResult(Result resultCode)
        {
        }

        public void SetResult(Result resultCode, Intent data)
        {
        }

        /// <summary>Runs the action now on the UI thread, else posts it there.</summary>
        public void RunOnUiThread(Action action)
        {
            if (UiThread.IsCurrent)
            {
                action();
            }
            else
            {
                UiThread.Post(action);
            }
        }

        /// <summary>Asks for permissions: the device answers at once from its settings.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            UiThread.Post(() =>
            {
                var results = new Permission[permissions.Length];
                for (int i = 0; i < permissions.Length; i++)
                {
                    results[i] = CheckSelfPermission(permissions[i]);
                }
                OnRequestPermissionsResult(requestCode, permissions, results);
            });
        }

        public bool ShouldShowRequestPermissionRationale(string permission)
        {
            // Fixed at false here; Android can return true after the user has denied the
            // permission once.
            return false;
        }

        public override string ToString()
        {
            return GetType().FullName;
        }
    }

    /// <summary>
    /// Lifecycle states of an activity.
    /// </summary>
    internal enum ActivityState
    {
        New,
        Created,
        Started,
        Resumed,
        Paused,
        Stopped,
        Destroyed
    }

    /// <summary>
    /// Result codes of an activity.
    /// </summary>
    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1
    }
}
