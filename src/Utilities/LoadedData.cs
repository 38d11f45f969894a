/*
 * Holds the app's shared state as static members: raw and unpacked config settings, fetched lists
 * such as locations, deals and coupons, screen-derived text sizes and drawable ids. DataLoader
 * fills most of it, the settings through UnpackConfigAttributes and the lists through its async
 * loaders, and other code reads the members directly. A value is therefore only meaningful after
 * the matching loader has run. HasMoon answers one query over the planet menu settings.
 */
using System.Collections.Generic;
using TemplateApp.Models;
using TemplateApp.SqliteEntities;

using Color = Android.Graphics.Color;

namespace TemplateApp.Utilities
{
    public static class LoadedData
    {
        /// <summary>
        ///  Client.BackgroundId is the key, and the string[] contains
        ///  the filename at index 0, and the readable Moon ButtonText
        ///  at index 1.  Available Moons are defined within MoonButton.cs
        /// </summary>
        public static Dictionary<string, string[]> PlanetMenuSettings;

        /// <summary>
        /// Pixel text sizes set by DataLoader.LoadScreenSizeData; they stay 0 until it runs.
        /// </summary>
        public static float PointPlanetTextSize { get; set; }
        public static float MoonTextSize { get; set; }

        /// <summary>
        /// Screen width divided by 411 dp, also set by LoadScreenSizeData.
        /// </summary>
        public static float ScaleAdjustmentRatio { get; set; }
        /// <summary>
        /// True when the fetched location list has two or more entries; DataLoader sets it together
        /// with locations.
        /// </summary>
        public static bool MultipleLocations { get; set; }
        /// <summary>
        /// Null until a location loader runs, and LoadLocations fetches only while it is null. The
        /// favorites moon reads its Count, so it must be loaded before moon buttons are built.
        /// </summary>
        public static List<Location> locations = null;
        public static List<Deal> deals = null;
        /// <summary>
        /// Holds only the coupons that passed StaticUtilities.IsCouponUsable when LoadCoupons ran.
        /// </summary>
        public static List<Coupon> coupons = null;
        public static List<Redemption> redemptions = null;
        /// <summary>
        /// Keyed by FavoriteLocation.locationId and rebuilt from the repository on each
        /// LoadLocations call.
        /// </summary>
        public static Dictionary<int, FavoriteLocation> favoriteLocations = null;
        /// <summary>
        /// Raw setting text keyed by attribute name, such as "Primary Color".
        /// UnpackConfigAttributes reads the typed settings below from it, and while it is null
        /// every lookup returns its default.
        /// </summary>
        public static Dictionary<string, string> configAttributes = null;
        /// <summary>
        /// Empty until LoadCompanyWebsiteUrl stores the fetched value.
        /// </summary>
        public static string CompanyWebsiteUrl = "";
        public static string UserCarWashPromoLevel = "0";
        /// <summary>
        /// PlanetShowsOnMainPage calls Contains on this, so it must be assigned before that call or
        /// Enumerable.Contains throws ArgumentNullException.
        /// </summary>
        public static string[] excludedPlanets = null;
        /// <summary>
        /// The color properties are filled by UnpackConfigAttributes. Primary and Secondary can
        /// fall back to the Sqlite backup, and several other colors default to them.
        /// </summary>
        public static Color PrimaryColor { get; set; }
        public static Color SecondaryColor { get; set; }
        public static Color GradientStartColor { get; set; }
        public static Color GradientEndColor { get; set; }
        public static Color GradientTextColor { get; set; }
        public static Color CancelButtonColor { get; set; }
        public static Color ProgressCircleColorComplete { get; set; }
        public static Color ProgressBarColorComplete { get; set; }
        public static Color ProgressColorNotComplete { get; set; }
        public static Color ProgressBackgroundColor { get; set; }
        public static Color SubmitButtonColor { get; set; }
        public static Color SubmitButtonDisabledColor { get; set; }
        public static Color SimpleBackgroundHeaderColor { get; set; }
        public static Color SimpleBackgroundPrimaryColor { get; set; }
        public static Color PlanetTextColor { get; set; }
        public static Color TextColorOverBackground { get; set; }
        public static Color LocationListTextColor { get; set; }
        public static Color LocationListBackgroundColor { get; set; }
        public static Color LocationDetailsTitleColor { get; set; }
        public static Color MoonTextColor { get; set; }
        public static Color RedemptionsTextColor { get; set; }
        public static Color ClubsTextColor { get; set; }
        public static Color DealsCouponsActiveColor { get; set; }
        public static Color DealsCouponsInactiveColor { get; set; }
        /// <summary>
        /// Parsed with the invariant culture; 0.8 when the key is missing.
        /// </summary>
        public static float ClubCircleImageScale { get; set; }
        public static string LatestVersion { get; set; }
        public static string AnnouncementText { get; set; }
        public static string TopicBase { get; set; }
        public static string FeedbackEmail { get; set; }
        public static bool ShowNewVersionPopup { get; set; }
        public static string ExternalMobileUrl { get; set; }
        public static float MapMinimumZoomLevel { get; set; }
        public static float MapMaximumZoomLevel { get; set; }
        /// <summary>
        /// One or more card prefixes separated by newlines; LoadCustomerInformation splits them.
        /// </summary>
        public static string CardPrefix { get; set; }
        /// <summary>
        /// Allowed card number lengths, one integer per line of the Valid Card Lengths setting.
        /// </summary>
        public static int[] ValidCardLengths { get; set; }
        public static string TermsUrl { get; set; }
        /// <summary>
        /// Unlike most settings here, FaqUrl, SkipUrl, ClubsUrl and CyrotorDppSso are not assigned
        /// in UnpackConfigAttributes.
        /// </summary>
        public static string FaqUrl { get; set; }
        public static string FeedbackInstructions { get; set; }
        public static string RewardsLoginText { get; set; }
        public static bool SimpleBackground { get; set; }
        /// <summary>
        /// The URL settings default to an empty string. LoadPlanetMenuByName builds the matching
        /// planet only when its URL is longer than five characters.
        /// </summary>
        public static string DeliveryUrl { get; set; }
        /// <summary>
        /// Must be longer than one character for the age-restricted planet to be built.
        /// </summary>
        public static string TobaccoPromotionBrands { get; set; }
        public static string FirstLayout { get; set; }
        public static string TalrizoOdaBaseUrl { get; set; }
        public static bool ShowBorderAroundGradient { get; set; }
        public static bool ShowPoints { get; set; }
        public static bool AccountHasCards { get; set; }
        public static bool AlternateLocationListStyle { get; set; }
        public static bool LocationListElementGradient { get; set; }
        public static bool LocationListUseDividers { get; set; }
        public static bool MoonTextShadow { get; set; }
        public static bool AlwaysShowClubImage { get; set; }
        public static string CareersUrl { get; set; }
        public static string SkipUrl { get; set; }
        public static string AccountWebsiteUrl { get; set; }
        public static string WashClubUrl { get; set; }
        public static string POTGUrl { get; set; }
        public static string ClubsUrl { get; set; }
        /// <summary>
        /// When true, LoadMoonButtonByName sets each moon button it creates to not hidden.
        /// </summary>
        public static bool MoonsStatic { get; set; }
        /// <summary>
        /// Numeric text; UnpackConfigAttributes also copies it into StaticUtilities as both string
        /// and int.
        /// </summary>
        public static string SecondProgramId { get; set; }
        public static string OneStopBucksDivider { get; set; }
        public static string ExternalLinkUrl { get; set; }
        public static string TalrizoSoleOdaId { get; set; }
        /// <summary>
        /// A coupon moon is created only when both its text and its URL are non-empty.
        /// </summary>
        public static string CouponMoonOneText { get; set; }
        public static string CouponMoonTwoText { get; set; }
        public static string CouponMoonThreeText { get; set; }
        public static string CouponMoonOneUrl { get; set; }
        public static string CouponMoonTwoUrl { get; set; }
        public static string CouponMoonThreeUrl { get; set; }
        public static string RegistrationEmail { get; set; }
        public static string RegistrationBccEmail { get; set; }
        /// <summary>
        /// Kept as text, such as the default "0.70", and not parsed here; AnnouncementTextScalar is
        /// kept the same way.
        /// </summary>
        public static string EaivImageWidthPercent { get; set; }
        public static string CyrotorDppLevel { get; set; }
        public static bool CyrotorDppSso { get; set; }
        public static string CyrotorDppRbdsCode { get; set; }
        /// <summary>
        /// Raw text with default "NO"; it is not run through the y/yes rule used for the bool
        /// settings.
        /// </summary>
        public static string ShowClubsInsteadOfPoints { get; set; }
        public static Color SignOutTextColor { get; set; }
        public static Color NotificationNumberColor { get; set; }
        public static string CarWashCardImage { get; set; }
        public static string AnnouncementTextScalar { get; set; }
        /// <summary>
        /// Drawable ids of the locations screen's tab images and of the images for a store
        /// without a photo or brand logo.
        /// </summary>
        public static int ImageNearMeMapBodyTag { get; set; } = Resource.Drawable.nearme_map;
        public static int ImageNearMeDetailsBodyTag { get; set; } = Resource.Drawable.nearme_details;
        public static int ImageNearMeFavoritesBodyTag { get; set; } = Resource.Drawable.nearme_favorites;
        public static int ImageNearMeLocationNoImageTag { get; set; } = Resource.Drawable.no_image_icon_6;
        public static int ImageNearMeLocationBrandLogoTag { get; set; } = Resource.Drawable.nearme_brand_logo;

        /// <summary>
        /// Convenience Method to Tell if a Specified Moon has been
        /// added to the background
        /// </summary>
        /// <param name="moonName">The name of the moon</param>
        public static bool HasMoon(string moonName)
        {
            // Searches every string of every array, filename and button text alike, after
            // lowercasing and trimming each. moonName is compared as given, so it must already be
            // lowercase and trimmed: "coupons" can match but "Coupons " never does. Throws
            // NullReferenceException if PlanetMenuSettings has not been loaded.
            bool hasMoon = false;

            foreach (var moons in PlanetMenuSettings.Values)
            {
                foreach (var moon in moons)
                {
                    if (moon.ToLower().Trim() == moonName)
                    {
                        hasMoon = true;
                        // break leaves only the inner loop; the outer loop keeps scanning, which
                        // cannot change the result once hasMoon is true.
                        break;
                    }
                }
            }

            return hasMoon;
        }
    }
}
