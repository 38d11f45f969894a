/*
 * Shows the About screen as a portrait sub-activity under MainActivity, fills its layout with the
 * app version in the shared text color, and clears the shared StaticUtilities.InSubMenu flag when
 * the user leaves by Back or by the Up button.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using TemplateApp.Utilities;

namespace TemplateApp
{
    [Activity(Label = "AboutActivity", Theme = "@style/AppTheme", ParentActivity = typeof(MainActivity), ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class AboutActivity : NeedsInternetActivity
    {
        protected override string PageTitle { get { return "About"; } }


        /// <summary>
        /// Override of the base class's content hook. The layout must be set first, because the
        /// FindViewById lookups below search the view tree that SetContentView creates.
        /// </summary>
        protected override void LoadActivityContent()
        {
            SetContentView(Resource.Layout.about_activity);

            StaticUtilities.SetUpSubActivity(this, NavigateUpEventHandler, null);

            // The color is read from LoadedData at this point, so it reflects whatever LoadedData
            // holds when the content loads.
            this.FindViewById<TextView>(Resource.Id.activity_about_version).SetTextColor(LoadedData.TextColorOverBackground);
            this.FindViewById<TextView>(Resource.Id.activity_about_version).Text = "App Version: " + StaticUtilities.AppVersion;
        }

        public override void OnBackPressed()
        {
            StaticUtilities.InSubMenu = false;
            base.OnBackPressed();
        }
        protected override void OnStart()
        {
            
            base.OnStart();
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    // Up finishes the activity directly rather than navigating to the parent, and
                    // it clears InSubMenu just as OnBackPressed does, so both exit paths leave the
                    // flag reset.
                    Finish();
                    StaticUtilities.InSubMenu = false;
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

    }
}
