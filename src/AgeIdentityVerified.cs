/*
 * Shows a portrait sub-screen of promotional images and hides its sign-in section. Each of seven
 * ImageViews gets its picture by file name through ApplyLoyaltyPromoImage. All seven are then
 * given one shared pixel size, computed from the screen width, a width fraction held in LoadedData
 * and the display density. Pressing Back clears the shared StaticUtilities.InSubMenu flag.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using System;
using TemplateApp.Utilities;

namespace TemplateApp
{
    [Activity(Label = "AgeIdentityVerifiedActivity", Theme = "@style/AppTheme", ParentActivity = typeof(MainActivity), ScreenOrientation = ScreenOrientation.Portrait)]
    public class AgeIdentityVerified : NeedsInternetActivity
    {
        
        protected override string PageTitle { get { return "AGE & IDENTITY VERIFIED"; } }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        /// <summary>
        /// Override of the base class's content hook. SetContentView has to run first, because
        /// every FindViewById call below searches the tree it creates.
        /// </summary>
        protected override void LoadActivityContent()
        {
            SetContentView(Resource.Layout.age_identity_verified);

            StaticUtilities.SetUpSubActivity(this, NavigateUpEventHandler, null);

            // Invisible hides the section but keeps its space in the layout, unlike Gone.
            this.FindViewById(Resource.Id.subactivity_login_signin_section).Visibility = Android.Views.ViewStates.Invisible;

            // SetPadding takes raw pixels, so this padding looks smaller on denser screens.
            FindViewById<LinearLayout>(Resource.Id.eaiv_image_linear_layout).SetPadding(20, 30, 20, 20);

            // ScreenWidthDp is in density-independent units, which is why the density factor is
            // applied below.
            int displayWidth = ApplicationContext.Resources.Configuration.ScreenWidthDp;

            // InvariantCulture makes a '.' decimal separator parse the same way on every device
            // locale. The value is used as a fraction, because it is multiplied in directly: 0.4
            // means 40 percent, and 40 would make the images forty times the screen width.
            double eaivWidthPercent = System.Convert.ToDouble(LoadedData.EaivImageWidthPercent, System.Globalization.CultureInfo.InvariantCulture);

            // Converts dp to pixels. Example: 360 dp × 0.4 × density 3.0 gives 432 px.
            double width = displayWidth * eaivWidthPercent * Android.App.Application.Context.Resources.DisplayMetrics.Density;
            // This factor is 5/6, so every image keeps a 6:5 width-to-height ratio. A width of 432
            // px gives a height of 360 px.
            double height = width * 0.8333333333333333333;

            // Convert.ToInt32 rounds to the nearest integer (ties go to even) instead of
            // truncating, so 432.5 becomes 432 and 433.5 becomes 434.
            int intWidth = Convert.ToInt32(width);
            int intHeight = Convert.ToInt32(height);


            this.FindViewById<ImageView>(Resource.Id.eaiv_image_marlboro).ApplyLoyaltyPromoImage("eaiv_marlboro.png");
            this.FindViewById<ImageView>(Resource.Id.eaiv_image_lm).ApplyLoyaltyPromoImage("eaiv_lm.png");
            this.FindViewById<ImageView>(Resource.Id.eaiv_image_lm2).ApplyLoyaltyPromoImage("eaiv_lm2.png");
            this.FindViewById<ImageView>(Resource.Id.eaiv_image_copeskoalred).ApplyLoyaltyPromoImage("eaiv_copeskoalred.png");
            this.FindViewById<ImageView>(Resource.Id.eaiv_image_copenhagen).ApplyLoyaltyPromoImage("eaiv_copenhagen.png");
            this.FindViewById<ImageView>(Resource.Id.eaiv_image_skoaldryblack).ApplyLoyaltyPromoImage("eaiv_skoal.png");
            this.FindViewById<ImageView>(Resource.Id.eaiv_image_blackandmild).ApplyLoyaltyPromoImage("eaiv_blackandmild.png");

            // Each block edits the view's existing LayoutParams and then assigns them back. The
            // assignment is what makes the view request a new layout; changing the fields alone
            // would not resize it until the next layout pass.
            ViewGroup.LayoutParams imageParams = this.FindViewById<ImageView>(Resource.Id.eaiv_image_marlboro).LayoutParameters;
            imageParams.Width = intWidth;
            imageParams.Height = intHeight;
            this.FindViewById<ImageView>(Resource.Id.eaiv_image_marlboro).LayoutParameters = imageParams;

            imageParams = this.FindViewById<ImageView>(Resource.Id.eaiv_image_lm).LayoutParameters;
            imageParams.Width = intWidth;
            imageParams.Height = intHeight;
            this.FindViewById<ImageView>(Resource.Id.eaiv_image_lm).LayoutParameters = imageParams;

            imageParams = this.FindViewById<ImageView>(Resource.Id.eaiv_image_lm2).LayoutParameters;
            imageParams.Width = intWidth;
            imageParams.Height = intHeight;
            this.FindViewById<ImageView>(Resource.Id.eaiv_image_lm2).LayoutParameters = imageParams;

            imageParams = this.FindViewById<ImageView>(Resource.Id.eaiv_image_copeskoalred).LayoutParameters;
            imageParams.Width = intWidth;
            imageParams.Height = intHeight;
            this.FindViewById<ImageView>(Resource.Id.eaiv_image_copeskoalred).LayoutParameters = imageParams;

            imageParams = this.FindViewById<ImageView>(Resource.Id.eaiv_image_copenhagen).LayoutParameters;
            imageParams.Width = intWidth;
            imageParams.Height = intHeight;
            this.FindViewById<ImageView>(Resource.Id.eaiv_image_copenhagen).LayoutParameters = imageParams;

            imageParams = this.FindViewById<ImageView>(Resource.Id.eaiv_image_skoaldryblack).LayoutParameters;
            imageParams.Width = intWidth;
            imageParams.Height = intHeight;
            this.FindViewById<ImageView>(Resource.Id.eaiv_image_skoaldryblack).LayoutParameters = imageParams;

            imageParams = this.FindViewById<ImageView>(Resource.Id.eaiv_image_blackandmild).LayoutParameters;
            imageParams.Width = intWidth;
            imageParams.Height = intHeight;
            this.FindViewById<ImageView>(Resource.Id.eaiv_image_blackandmild).LayoutParameters = imageParams;
        }
        /// <summary>
        /// Clears InSubMenu before the default Back handling closes the activity.
        /// </summary>
        public override void OnBackPressed()
        {
            StaticUtilities.InSubMenu = false;
            base.OnBackPressed();
        }

        
    }
}
