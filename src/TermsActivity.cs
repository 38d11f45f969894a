/*
 * Shows the terms page in a WebView, built in the LoadActivityContent override of
 * NeedsInternetActivity and reusing the privacy-policy layout.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Webkit;
using TemplateApp.Utilities;

namespace TemplateApp
{
    [Activity(Label = "TermsActivity", Theme = "@style/AppTheme", ParentActivity = typeof(MainActivity), ScreenOrientation = ScreenOrientation.Portrait)]
    public class TermsActivity : NeedsInternetActivity
    {

        protected override string PageTitle => "Terms";


        protected override void OnCreate(Bundle savedInstanceState)
        {
            // IMPORTANT !!!!!!
            base.OnCreate(savedInstanceState);
        }

        protected override void LoadActivityContent()
        {
            SetContentView(Resource.Layout.privacy_policy);
            Title = "Terms";

            // Set up the menu drawer
            StaticUtilities.SetUpSubActivity(this, NavigateUpEventHandler, null);

            var client = FindViewById<WebView>(Resource.Id.PrivacyPolicy_WebView);
            // With a plain WebViewClient, links load inside this WebView instead of being handed
            // to another app.
            client.SetWebViewClient(new WebViewClient());
            client.LoadUrl(LoadedData.TermsUrl);
        }

        public override void OnBackPressed()
        {
            StaticUtilities.InSubMenu = false;
            base.OnBackPressed();
        }

        protected override void OnStart()
        {
            // Important!!
            base.OnStart();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Takes care of nav pane button if hit from sub nested activity
            if (item.ItemId == Android.Resource.Id.Home)
            {
                // Up closes the screen and, like a back press, clears the shared sub-menu flag.
                Finish();
                StaticUtilities.InSubMenu = false;
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

    }
}
