// Stand-in for the Android platform: Android.App.Fragment, FragmentManager and FragmentTransaction.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    /// <summary>
    /// A part of an activity with its own view, placed in a container view by a transaction.
    /// </summary>
    public class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; internal set; }

        public Context Context
        {
            get { return Activity; }
        }

        public View View { get; internal set; }

        public string Tag { get; internal set; }

        public int Id { get; internal set; }

        public bool IsAdded
        {
            get { return Activity != null; }
        }

        public Bundle Arguments { get; set; }

        public virtual void OnAttach(Context context)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnActivityCreated(Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnDetach()
        {
        }
    }

    /// <summary>
    /// The fragments of an activity.
    /// </summary>
    public class FragmentManager : Java.Lang.Object
    {
        private readonly Activity activity;
        private readonly List<Fragment> fragments = new List<Fragment>();

        internal FragmentManager(Activity activity)
        {
            this.activity = activity;
        }

        public FragmentTransaction BeginTransaction()
        {
            return new FragmentTransaction(this);
        }

        public Fragment FindFragmentByTag(string tag)
        {
            return fragments.LastOrDefault(f => f.Tag == tag);
        }

        public Fragment FindFragmentById(int id)
        {
            return fragments.LastOrDefault(f => f.Id == id);
        }

        /// <summary>
        /// In this stub, nothing runs and the result is false, so committed work still waits for
        /// the posted UI-thread task; Android carries out pending transactions at once and returns
        /// whether any ran.
        /// </summary>
        public bool ExecutePendingTransactions()
        {
            return false;
        }

        internal void Add(int containerViewId, Fragment fragment, string tag)
        {
            fragment.Activity = activity;
            fragment.Tag = tag;
            fragment.Id = containerViewId;
            fragments.Add(fragment);
            fragment.OnAttach(activity);
            fragment.OnCreate(null);
            var container = containerViewId == 0 ? null : activity.FindViewById(containerViewId) as ViewGroup;
            View view = fragment.OnCreateView(activity.LayoutInflater, container, null);
            fragment.View = view;
            if (view != null)
            {
                container?.AddView(view);
                fragment.OnViewCreated(view, null);
            }
            fragment.OnActivityCreated(null);
            fragment.OnStart();
            fragment.OnResume();
        }

        internal void Remove(Fragment fragment)
        {
            if (!fragments.Remove(fragment))
            {
                return;
            }
            fragment.OnPause();
            fragment.OnStop();
            if (fragment.View?.Parent is ViewGroup parent)
            {
                parent.RemoveView(fragment.View);
            }
            fragment.OnDestroyView();
            fragment.OnDestroy();
            fragment.OnDetach();
            fragment.View = null;
            fragment.Activity = null;
        }

        internal void Replace(int containerViewId, Fragment fragment, string tag)
        {
            foreach (Fragment old in fragments.Where(f => f.Id == containerViewId).ToList())
            {
                Remove(old);
            }
            Add(containerViewId, fragment, tag);
        }
    }

    /// <summary>
    /// Changes to an activity's fragments, carried out (on the UI thread) after Commit.
    /// </summary>
    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager manager;
        private readonly List<Action> operations = new List<Action>();

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment)
        {
            return Add(containerViewId, fragment, null);
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            operations.Add(() => manager.Add(containerViewId, fragment, tag));
            return this;
        }

        public FragmentTransaction Add(Fragment fragment, string tag)
        {
            return Add(0, fragment, tag);
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            return Replace(containerViewId, fragment, null);
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            operations.Add(() => manager.Replace(containerViewId, fragment, tag));
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            operations.Add(() => manager.Remove(fragment));
            return this;
        }

        /// <summary>
        /// Ignored in this stub: no back-stack entry is kept, so the back button never undoes the
        /// transaction as it does on Android.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name)
        {
            return this;
        }

        public int Commit()
        {
            List<Action> work = operations.ToList();
            UiThread.Post(() =>
            {
                foreach (Action operation in work)
                {
                    operation();
                }
            });
            // Always 0 in this stub; Android returns the back-stack entry id when AddToBackStack
            // was called, and a negative number otherwise.
            return 0;
        }

        public int CommitAllowingStateLoss()
        {
            return Commit();
        }
    }
}
