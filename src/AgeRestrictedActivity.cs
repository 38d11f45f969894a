/*
 * Builds a portrait screen of full-width image buttons for tobacco promotions and sends each tap
 * either into an age-verification flow or out to an external promotion page. LoadActivityContent
 * first fetches the RDC record into the talrizoOdaRdc field, and that record decides which buttons
 * exist: an age-verify button when its flag is "Y", and one button per configured brand only when
 * a base URL and production token are present. Every button uses this activity as its touch
 * listener. OnTouch swaps active and inactive images by view Id and, on release, passes a brand
 * string to SubmitUrlClick, which reuses the same record to build the URL and the reporting
 * payload.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;

using TemplateApp.Utilities;
using TemplateApp.Models;
using TemplateApp.SqliteRepositories;
using TemplateApp.WebClients;
using Newtonsoft.Json;

using PatronPoints.Net;

namespace TemplateApp
{
    /// <summary>
    /// Portrait-only and parented to MainActivity; because it implements the touch-listener
    /// interface, each button generated below can register this activity and have its events drive
    /// OnTouch.
    /// </summary>
    [Activity(Label = "AgeRestrictedActivity", Theme = "@style/AppTheme", ParentActivity = typeof(MainActivity), ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class AgeRestrictedActivity : NeedsInternetActivity, View.IOnTouchListener
    {
        /// <summary>
        /// Record read for the enabled flag, production token, token expiry and subscription key.
        /// LoadActivityContent assigns it before any button is created, and SubmitUrlClick fetches
        /// it again when it is null or close to expiry.
        /// </summary>
        private TalrizoOdaRdc talrizoOdaRdc;
        protected override String PageTitle { get => "TOBACCO PROMOTIONS"; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        protected override void OnStart()
        {
            base.OnStart();
        }
        protected override void LoadActivityContent()
        {
            SetContentView(Resource.Layout.activity_age_restriced);
            StaticUtilities.SetUpSubActivity(this, NavigateUpEventHandler);
            // The shared title bar set up above is made Invisible, which keeps its space in the
            // layout, unlike Gone.
            FindViewById(Resource.Id.app_title_bar).Visibility = ViewStates.Invisible;
            LinearLayout brandButtonLayout = FindViewById<LinearLayout>(Resource.Id.brandButtonLayout);
            // SetPadding takes raw pixels, not dp, so the gap around the buttons looks smaller on
            // denser screens.
            brandButtonLayout.SetPadding(20, 30, 35, 20);
            //load odaRdc
            GetTalrizoOdaRdc();
            // The brand list is pipe-delimited, so "a|b|other" gives three entries; each entry
            // name is also the prefix of its "_inactive" and "_active" drawable names.
            String[] brandsInApp = LoadedData.TobaccoPromotionBrands.Split('|');
            // The blocking fetch above must finish before the flag is read here; only the exact
            // string "Y" adds the age-verify button.
            if (talrizoOdaRdc.eaiv_enabled_flag == "Y")
            {
                ImageButton newTobProButton = new ImageButton(this);
                // The drawable id is found by reflection on the generated Resource.Drawable class,
                // so the name must exactly match a bundled drawable field.
                var drawableResourceId = (int)typeof(Resource.Drawable).GetField("ageverified_inactive").GetValue(null);
                newTobProButton.SetBackgroundResource(drawableResourceId);
                Drawable drawableIn = GetDrawable(drawableResourceId);
                //Scaling factor
                int imgHeight = drawableIn.IntrinsicHeight;
                float imgWidth = (float)drawableIn.IntrinsicWidth;
                // Scaling keeps the image's aspect ratio at full screen width: a 1000x300 drawable
                // on a 1080-pixel-wide screen gives a ratio of 1.08 and a button height of 324
                // pixels. WidthPixels is divided by a float, so the ratio is not truncated.
                float ratio = Resources.DisplayMetrics.WidthPixels / imgWidth;
                float scaledHeighth = imgHeight * ratio;
                newTobProButton.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)scaledHeighth);
                newTobProButton.SetOnTouchListener(this);
                // Id 99 is the value OnTouch switches on to treat this view as the age-verify
                // button and to send "ageverified" to SubmitUrlClick.
                newTobProButton.Id = 99;
                brandButtonLayout.AddView(newTobProButton);
            }
            // Brand buttons need a usable promotion URL and token. A missing or empty base URL, a
            // base URL shorter than six characters, or an empty production token skips them all.
            // In that case the placeholder text appears only when the flag is exactly "N"; any
            // other flag leaves only the age-verify button or an empty layout.
            if (string.IsNullOrEmpty(LoadedData.TalrizoOdaBaseUrl) || LoadedData.TalrizoOdaBaseUrl.Length < 6 || string.IsNullOrEmpty(talrizoOdaRdc.oauth_token_prod))
            {
                if (talrizoOdaRdc.eaiv_enabled_flag == "N")
                {
                    TextView noPromotionsTextView = new TextView(this);
                    // Converts the default pixel text size to dip and enlarges it: a 42-pixel
                    // default at density 3 with an adjustment ratio of 1 gives 42 × 1.7 / 3 = 23.8
                    // dip.
                    noPromotionsTextView.SetTextSize(ComplexUnitType.Dip, (float)(noPromotionsTextView.TextSize * 1.7 * LoadedData.ScaleAdjustmentRatio / Android.App.Application.Context.Resources.DisplayMetrics.Density));
                    // The height is half the screen in pixels. ScreenHeightDp/2 is integer
                    // division, so 731 dp becomes 365, and times density 3 that gives 1095 pixels.
                    // Bottom gravity then puts the text near the middle of the screen.
                    noPromotionsTextView.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)(Android.App.Application.Context.Resources.Configuration.ScreenHeightDp/2 * Android.App.Application.Context.Resources.DisplayMetrics.Density));
                    noPromotionsTextView.Gravity = GravityFlags.AxisSpecified | GravityFlags.Bottom;
                    noPromotionsTextView.SetTextColor(LoadedData.TextColorOverBackground);
                    noPromotionsTextView.Text = "no promotions available";
                    brandButtonLayout.AddView(noPromotionsTextView);
                }
            }
            else
            {
                foreach (String brand in brandsInApp)
                {
                    // The "other" entry never gets a button.
                    if (brand == "other")
                    {
                        continue;
                    }
                    ImageButton newTobProButton = new ImageButton(this);
                    // Same reflection lookup as above, with the name built from the brand entry,
                    // so every listed brand needs a matching "_inactive" drawable.
                    var drawableResourceId = (int)typeof(Resource.Drawable).GetField(brand + "_inactive").GetValue(null);
                    newTobProButton.SetBackgroundResource(drawableResourceId);
                    Drawable drawableIn = GetDrawable(drawableResourceId);
                    //Scaling factor
                    int imgHeight = drawableIn.IntrinsicHeight;
                    float imgWidth = (float)drawableIn.IntrinsicWidth;
                    float ratio = Resources.DisplayMetrics.WidthPixels / imgWidth;
                    float scaledHeighth = imgHeight * ratio;
                    newTobProButton.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)scaledHeighth);
                    newTobProButton.SetOnTouchListener(this);
                    // Ids 1 to 5 tie each brand to its drawable pair in OnTouch. A brand missing
                    // from this switch keeps the default view Id, which matches none of OnTouch's
                    // cases.
                    switch (brand)
                    {
                        case "marlboro":
                            newTobProButton.Id = 1;
                            break;
                        case "lm":
                            newTobProButton.Id = 2;
                            break;
                        case "copenhagen":
                            newTobProButton.Id = 3;
                            break;
                        case "skoal":
                            newTobProButton.Id = 4;
                            break;
                        case "blackandmild":
                            newTobProButton.Id = 5;
                            break;
                    }
                    brandButtonLayout.AddView(newTobProButton);
                }
            }
        }

        private void ShowEAIVAgeVerify(object sender, EventArgs e)
        {
            using (Intent intent = new Intent(this, typeof(AgeVerifyActivity)))
            {
                intent.AddFlags(ActivityFlags.NoHistory);
                StartActivity(intent);
            }
        }

        public override void OnBackPressed()
        {
            // Clears the shared sub-menu flag before the normal back navigation closes this
            // screen.
            StaticUtilities.InSubMenu = false;
            base.OnBackPressed();
        }
        private void GetTalrizoOdaRdc()
        {
            // Waits synchronously on the async fetch, so the calling thread is held until the
            // record arrives; callers in this class read the field right after this returns.
            talrizoOdaRdc = SharedClient.SelectTalrizoRdcById().GetAwaiter().GetResult();
        }

        private void SubmitUrlClick(String buttonBrand)
        {
            // For the age-verify button, the user's stored status picks the next screen: a missing
            // record or status 0 opens AgeVerifyActivity, 1 opens CertifyConsent, 2 opens
            // IdentityQuiz and 3 opens AgeIdentityVerified. Any other status does nothing.
            // NoHistory keeps each of these screens out of the back stack once the user leaves it.
            if (buttonBrand == "ageverified")
            {
                TalrizoEAIVCust eaivCustomer = StaticUtilities.GetUserEAIVInformation();
                if (eaivCustomer == null || eaivCustomer.eaiv_status == 0)
                {
                    using (Intent intentVerify = new Intent(this, typeof(AgeVerifyActivity)))
                    {
                        intentVerify.AddFlags(ActivityFlags.NoHistory);
                        StartActivity(intentVerify);
                    }
                }
                else if (eaivCustomer.eaiv_status == 1)
                {
                    using (Intent intentVerify = new Intent(this, typeof(CertifyConsent)))
                    {
                        intentVerify.AddFlags(ActivityFlags.NoHistory);
                        StartActivity(intentVerify);
                    }
                }
                else if (eaivCustomer.eaiv_status == 2)
                {
                    using (Intent intentVerify = new Intent(this, typeof(IdentityQuiz)))
                    {
                        intentVerify.AddFlags(ActivityFlags.NoHistory);
                        StartActivity(intentVerify);
                    }
                }
                else if (eaivCustomer.eaiv_status == 3)
                {
                    using (Intent intentVerify = new Intent(this, typeof(AgeIdentityVerified)))
                    {
                        intentVerify.AddFlags(ActivityFlags.NoHistory);
                        StartActivity(intentVerify);
                    }
                }
            }
            else
            {
                // Fetches the record again if it was never loaded or its production token expires
                // in under a minute. An expiry 30 seconds away gives 0.5 minutes and triggers a
                // fetch; an expiry already passed gives a negative value and also triggers one.
                if (talrizoOdaRdc == null)
                {
                    GetTalrizoOdaRdc();
                }
                else if ((talrizoOdaRdc.oauth_token_prod_expiration - DateTime.UtcNow).TotalMinutes < 1)
                {
                    GetTalrizoOdaRdc();
                }
                // The stored card number is encrypted. When no card number is stored,
                // decryptedCard stays empty and loyalty_id is sent blank.
                DeviceSpecRepository.TryGetDeviceSpecValue("UserCardNumber", out string cardNumber);
                string decryptedCard = "";
                if (!string.IsNullOrEmpty(cardNumber))
                {
                    decryptedCard = Encryption.Decrypt(cardNumber);
                }
                //build and launch url
                var uri = new StringBuilder(LoadedData.TalrizoOdaBaseUrl);
                // A base URL without a trailing "?" gets one, and each parameter is then appended
                // with a leading "&". A base of ".../promo" therefore gives
                // ".../promo?&brand=<brand>&lat=&lon=&color=&loyalty_id=<card>&subscription-key=<key>&access-token=<token>".
                if (!uri.ToString().EndsWith("?"))
                {
                    uri.Append("?");
                }
                uri.Append($"&brand={buttonBrand}");
                uri.Append($"&lat=&lon=&color=&loyalty_id={decryptedCard}");
                uri.Append($"&subscription-key={talrizoOdaRdc.oda_key}");
                uri.Append($"&access-token={talrizoOdaRdc.oauth_token_prod}");
                //Call API to Send Data
                DigitalDataReportingInfo digitalDataReportingInfo = new DigitalDataReportingInfo();
                string device_id = "";
                DeviceSpecRepository.TryGetDeviceSpecValue("device_id", out device_id);
                digitalDataReportingInfo.SessionId = device_id;
                digitalDataReportingInfo.Event = "Clicked Promotion Link";
                // By default rdcId is "1" and odaId is the account id. When a sole id is
                // configured, it replaces rdcId and odaId becomes "0".
                digitalDataReportingInfo.rdcId = "1"; // numeric
                digitalDataReportingInfo.odaId = StaticUtilities.StaticAccountIdString; // numeric
                if (!string.IsNullOrEmpty(LoadedData.TalrizoSoleOdaId))
                {
                    digitalDataReportingInfo.rdcId = LoadedData.TalrizoSoleOdaId; // numeric
                    digitalDataReportingInfo.odaId = "0"; // numeric
                }
                digitalDataReportingInfo.crmAccountId = StaticUtilities.StaticAccountIdString; // numeric
                digitalDataReportingInfo.PatronPointsLoyaltyId = decryptedCard; //string value
                digitalDataReportingInfo.UserLoyaltyId = "";
                // UserLoyaltyId carries the stored phone number when one exists and an empty
                // string otherwise.
                if (DeviceSpecRepository.TryGetDeviceSpecValue("UserPhoneNumber", out String cellPhone))
                {
                    digitalDataReportingInfo.UserLoyaltyId = cellPhone;
                }
                digitalDataReportingInfo.BrandName = buttonBrand.ToUpper();
                digitalDataReportingInfo.ProgramId = StaticUtilities.StaticProgramIdString; //numeric
                digitalDataReportingInfo.Referrer = "";
                digitalDataReportingInfo.Channel = "MOBILE APP ANDROID";
                digitalDataReportingInfo.CreationDateTime = DateTime.Now;
                // The returned task is not awaited, so the browser launch below goes ahead without
                // waiting for the report or seeing its result.
                SharedClient.UpdateDigitalDataReportingInformation(digitalDataReportingInfo).ConfigureAwait(false);
                //launch for external browser opening since we have an outside unauthenticated redirect
                Android.Net.Uri uriBuilt = Android.Net.Uri.Parse(uri.ToString());
                using (Intent intent = new Intent(Intent.ActionView, uriBuilt))
                {
                    intent.AddFlags(ActivityFlags.ClearTop);
                    intent.AddFlags(ActivityFlags.NewTask);
                    StartActivity(intent);
                }
            }
        }

        /// <summary>
        /// Drives the look and action of each generated button: Down swaps in the "_active" image,
        /// Up restores "_inactive" and calls SubmitUrlClick with the brand for the view Id, and
        /// Cancel only restores "_inactive". Returning true consumes every event, which is what
        /// makes Android deliver the Up that follows a Down.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            string brand = "";
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    switch (v.Id)
                    {
                        case 1:
                            v.SetBackgroundResource(Resource.Drawable.marlboro_active);
                            break;
                        case 2:
                            v.SetBackgroundResource(Resource.Drawable.lm_active);
                            break;
                        case 3:
                            v.SetBackgroundResource(Resource.Drawable.copenhagen_active);
                            break;
                        case 4:
                            v.SetBackgroundResource(Resource.Drawable.skoal_active);
                            break;
                        case 5:
                            v.SetBackgroundResource(Resource.Drawable.blackandmild_active);
                            break;
                        case 99:
                            v.SetBackgroundResource(Resource.Drawable.ageverified_active);
                            break;
                    }
                    break;
                case MotionEventActions.Up:
                    switch (v.Id)
                    {
                        case 1:
                            v.SetBackgroundResource(Resource.Drawable.marlboro_inactive);
                            brand = "marlboro";
                            break;
                        case 2:
                            v.SetBackgroundResource(Resource.Drawable.lm_inactive);
                            brand = "lm";
                            break;
                        case 3:
                            v.SetBackgroundResource(Resource.Drawable.copenhagen_inactive);
                            brand = "copenhagen";
                            break;
                        case 4:
                            v.SetBackgroundResource(Resource.Drawable.skoal_inactive);
                            brand = "skoal";
                            break;
                        case 5:
                            v.SetBackgroundResource(Resource.Drawable.blackandmild_inactive);
                            brand = "blackandmild";
                            break;
                        case 99:
                            v.SetBackgroundResource(Resource.Drawable.ageverified_inactive);
                            brand = "ageverified";
                            break;
                    }
                    // The submit runs after the image is restored, so the button already shows its
                    // inactive look before any new screen or browser opens. An unmatched Id
                    // reaches here with an empty brand.
                    SubmitUrlClick(brand);
                    break;
                // Cancel arrives when the gesture is taken away, for example by a scrolling
                // parent. Only the image is reset and nothing is submitted.
                case MotionEventActions.Cancel:
                    switch (v.Id)
                    {
                        case 1:
                            v.SetBackgroundResource(Resource.Drawable.marlboro_inactive);
                            break;
                        case 2:
                            v.SetBackgroundResource(Resource.Drawable.lm_inactive);
                            break;
                        case 3:
                            v.SetBackgroundResource(Resource.Drawable.copenhagen_inactive);
                            break;
                        case 4:
                            v.SetBackgroundResource(Resource.Drawable.skoal_inactive);
                            break;
                        case 5:
                            v.SetBackgroundResource(Resource.Drawable.blackandmild_inactive);
                            break;
                        case 99:
                            v.SetBackgroundResource(Resource.Drawable.ageverified_inactive);
                            break;
                    }
                    break;
            }
            return true;
        }
    }
}
