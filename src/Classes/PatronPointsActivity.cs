/*
 * Base class for the app's Android screens: it routes layout loading, background tinting and
 * screen adjustment through one path, and tracks shared navigation state. SetContentView(int)
 * inflates the layout and hands it to SetContentView(View). That overload recolors the
 * parentLayout view when LoadedData.SimpleBackground is set, attaches the view, then calls
 * AdjustForScreen. OnResume records the screen in StaticUtilities.CurrentActivity, and the Home,
 * back and up handlers clear StaticUtilities.InSubMenu. ShowNoInternetDialog keeps its dialog and
 * refresh handler in two properties, which OnDestroy reads to unhook and close a dialog that is
 * still showing.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using TemplateApp.Controls;
using TemplateApp.Utilities;

namespace TemplateApp.Classes
{
    [Activity(Label = "PatronPointsActivity")]
    public abstract class PatronPointsActivity : Activity
    {
        public override void SetContentView(int layoutResID)
        {
            GC.Collect();
            // The view overload is called on purpose, so inflated layouts get the same background
            // and screen adjustment as views passed in directly.
            using (View view = LayoutInflater.Inflate(layoutResID, null))
            {
                SetContentView(view);
            }
        }

        public override void SetContentView(View view)
        {
            if (LoadedData.SimpleBackground == true)
            {
                // A layout without a parentLayout view returns null here, and the null-conditional
                // call then leaves its background alone.
                View parentLayout = view.FindViewById(Resource.Id.parentLayout);
                parentLayout?.SetBackgroundColor(LoadedData.SimpleBackgroundPrimaryColor);            
            }
            GC.Collect();
            base.SetContentView(view);
            // AdjustForScreen runs only after the view is set as the content.
            view.AdjustForScreen();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        /// <summary>
        /// A dialog left open is dismissed, without its retry handler, and disposed before the
        /// activity is torn down, so it does not outlive the screen.
        /// </summary>
        protected override void OnDestroy()
        {
           if (NoInternetDiag != null && NoInternetDiag.IsShowing)
           {
               NoInternetDiag.DismissEvent -= NoInternetRefresh;
               NoInternetDiag.Dismiss();
           }
           NoInternetDiag?.Dispose();
        
            base.OnDestroy();
           
            GC.Collect();
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The action bar's up button closes the screen like back does, and also resets
                // InSubMenu.
                case Android.Resource.Id.Home:
                    {
                        Finish();
                        StaticUtilities.InSubMenu = false;
                        return true;
                    }
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }
        public override void OnBackPressed()
        {
            StaticUtilities.InSubMenu = false;
            base.OnBackPressed();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Each screen registers itself when it comes to the foreground; NavigateUpEventHandler
            // sets this back to null when it finishes.
            StaticUtilities.CurrentActivity = this;
        }
        public void NavigateUpEventHandler(object sender, EventArgs e)
        {
            StaticUtilities.InSubMenu = false;
            StaticUtilities.CurrentActivity = null;
            Finish();
        }

        /// <summary>
        /// Set by ShowNoInternetDialog and read by OnDestroy. NoInternetRefresh keeps the handler
        /// so it can be unhooked before a teardown dismissal, which keeps the refresh from running.
        /// </summary>
        Dialog NoInternetDiag { get; set; }
        EventHandler NoInternetRefresh { get; set; }

        public void ShowNoInternetDialog(EventHandler refreshFunction)
        {
            using (AlertDialog.Builder builder = new AlertDialog.Builder(this))
            {
                LinearLayout layout = (LinearLayout)LayoutInflater.Inflate(Resource.Layout.dialogNoInternet, null);

                // AdjustForScreen's result is used as the dialog's view, so the layout is adjusted
                // before the dialog is built.
                builder.SetView(layout.AdjustForScreen());
                NoInternetDiag = builder.Create();
                layout.FindViewById<PatronButton>(Resource.Id.Btn_Confirm_Button).Click += delegate
                {
                    // The dialog is dismissed before it is disposed, so DismissEvent still fires.
                    // It is then forgotten, so OnDestroy does not touch the disposed dialog.
                    NoInternetDiag?.Dismiss();
                    NoInternetDiag?.Dispose();
                    NoInternetDiag = null;
                };
                layout.FindViewById<PatronButton>(Resource.Id.Btn_Confirm_Button).SetEnabled(true);
                // The refresh is hooked to DismissEvent rather than to the button, so it runs
                // however the dialog is closed unless OnDestroy unhooks it first.
                NoInternetDiag.DismissEvent += refreshFunction;
                NoInternetRefresh = refreshFunction;
                NoInternetDiag.Show();
            }
        }
    }
}
