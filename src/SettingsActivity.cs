/*
 * Shows the settings screen: whether notifications are on for this app, and entries that open the
 * system details page for this app, the About screen and the Terms screen. The notification status
 * is read in LoadActivityContent and read again in OnResume, so a change made in the system page
 * shows when the user returns. Both the back key and the toolbar home button clear
 * StaticUtilities.InSubMenu before leaving.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using TemplateApp.Utilities;
using AndroidX.Core.App;
using Android.Net;

namespace TemplateApp
{
    [Activity(Label = "SettingsActivity", Theme = "@style/AppTheme", ParentActivity = (typeof(MainActivity)), ScreenOrientation = ScreenOrientation.Portrait)]
    public class SettingsActivity : NeedsInternetActivity
    {

        public override void OnBackPressed()
        {
            StaticUtilities.InSubMenu = false;
            base.OnBackPressed();
        }

        protected override async Task GetDataForActivity()
        {
            // Loads the company website URL into shared data; ConfigureAwait(false) lets the rest
            // of the method continue off the calling context.
            await DataLoader.LoadCompanyWebsiteUrl().ConfigureAwait(false);
        }

        protected override string PageTitle
        {
            get
            {
                return "Settings";
            }
        }

        protected override void LoadActivityContent()
        {
            Title = "Settings";

            SetContentView(Resource.Layout.UserSettings);

            // With the simple background option, the plain background layers are shown and
            // coloured from the loaded header and primary colours.
            if (LoadedData.SimpleBackground)
            {
                FindViewById(Resource.Id.SimpleBackground).Visibility = ViewStates.Visible;
                FindViewById(Resource.Id.SimpleBackgroundHeader).SetBackgroundColor(LoadedData.SimpleBackgroundHeaderColor);
                FindViewById(Resource.Id.SimpleBackgroundMain).SetBackgroundColor(LoadedData.SimpleBackgroundPrimaryColor);
            }
            
            StaticUtilities.SetUpSubActivity(this, NavigateUpEventHandler);
            
            if (IsNotificationEnabled())
            {
                this.FindViewById<TextView>(Resource.Id.NotificationStatus).Text = "ON";
            }
            else
            {
                this.FindViewById<TextView>(Resource.Id.NotificationStatus).Text = "OFF";
            }

            FindViewById(Resource.Id.NotificationSettings).Click += NotificationOptionsButton;
            FindViewById(Resource.Id.AboutSettings).Click += AboutOptionsButton;
            FindViewById(Resource.Id.TermsSettings).Click += TermsOptionsButton;
        }
        
        private void NotificationOptionsButton(object sender, EventArgs e)
        {
            // The package URI selects this app's own page in the system application details
            // settings, where notifications can be switched.
            Android.Net.Uri uri = Android.Net.Uri.Parse("package:" + Android.App.Application.Context.PackageName);
            using (Intent intent = new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings, uri))
            {
                intent.AddCategory(Intent.CategoryDefault);
                StartActivity(intent);
            }
        }

        private void AboutOptionsButton(object sender, EventArgs e)
        {
            using (Intent tmpActivity = new Intent(this, typeof(AboutActivity)))
            {
                // NewTask starts the screen with the new-task flag set.
                tmpActivity.AddFlags(ActivityFlags.NewTask);
                StartActivity(tmpActivity);
            }
        }

        private void TermsOptionsButton(object sender, EventArgs e)
        {
            using (Intent tmpActivity = new Intent(this, typeof(TermsActivity)))
            {
                tmpActivity.AddFlags(ActivityFlags.NewTask);
                StartActivity(tmpActivity);
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The home arrow finishes directly instead of going through OnBackPressed, so
            // InSubMenu has to be cleared here as well.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                StaticUtilities.InSubMenu = false;
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
        
        protected override void OnResume()
        {
            base.OnResume();

            var tmpNotificationStatusView = this.FindViewById<TextView>(Resource.Id.NotificationStatus);
            // FindViewById returns null when the settings layout is not the current content view,
            // and the refresh is skipped in that case.
            if (tmpNotificationStatusView != null)
            {
                if (IsNotificationEnabled())
                {
                    tmpNotificationStatusView.Text = "ON";
                }
                else
                {
                    tmpNotificationStatusView.Text = "OFF";
                }
                tmpNotificationStatusView.Invalidate();
            }
        }

        /// <summary>
        /// Reads the system-level per-app notification switch rather than any setting stored by the
        /// app.
        /// </summary>
        private bool IsNotificationEnabled()
        {
            return NotificationManagerCompat.From(Android.App.Application.Context).AreNotificationsEnabled();
        }
    }

}
