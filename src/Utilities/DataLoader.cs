/*
 * Fetches app data through SharedClient and stores it in the static members of LoadedData, where
 * the rest of the app reads it. LoadConfigAttributes stores the raw key/value map in
 * LoadedData.configAttributes and then calls UnpackConfigAttributes. UnpackConfigAttributes turns
 * each entry into a typed setting (bool, color, float, int list or string) through the private
 * helpers, with a default per key. Every color that parses is also saved in the device spec
 * repository, so colors loaded with the Sqlite backup can be restored when a later map lacks them.
 * Of the other loaders, only the planet menu, location-count and config loaders catch and log
 * exceptions; the rest let them reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using TemplateApp.Models;
using TemplateApp.SqliteEntities;
using TemplateApp.SqliteRepositories;
using TemplateApp.WebClients;
using Xamarin.Essentials;
using static PatronPoints.Net.Encryption;
using Debugger = System.Diagnostics.Debugger;

using Application = Android.App.Application;
using Color = Android.Graphics.Color;
using Console = System.Console;

namespace TemplateApp.Utilities
{
    /// <summary>
    /// Keeps no state of its own: every result goes into LoadedData, StaticUtilities,
    /// InputValidator or a Sqlite repository, so callers read those after awaiting a loader.
    /// </summary>
    public static class DataLoader
    {
        /// <summary>
        /// Reads every setting from LoadedData.configAttributes, so it must run after that map is
        /// set; LoadConfigAttributes calls it right after replacing the map. A missing key or a
        /// null map gives a setting its default. The float, card-length and program-id conversions
        /// can still throw on unreadable text, and an exception leaves every later setting with its
        /// previous value.
        /// </summary>
        public static void UnpackConfigAttributes()
        {
            LoadedData.AccountHasCards = LoadConfigAttributeBool("Account Has Cards");
            LoadedData.AlternateLocationListStyle = LoadConfigAttributeBool("Alternate Location List Style");
            LoadedData.AlwaysShowClubImage = LoadConfigAttributeBool("Always Show Club Image");
            LoadedData.AnnouncementText = LoadConfigAttribute("Announcement Text", defaultValue: "");
            LoadedData.CancelButtonColor = LoadConfigAttributeColor("Cancel Button Color", DefaultColor: Color.Gray);
            // Only the primary and secondary colors use the Sqlite backup, so for them a missing
            // or bad value falls back to the last stored hex before the placeholder color.
            LoadedData.PrimaryColor = LoadConfigAttributeColor("Primary Color", DefaultColor: StaticUtilities.PlaceholderColor, useSqliteBackup: true);
            LoadedData.SecondaryColor = LoadConfigAttributeColor("Secondary Color", DefaultColor: StaticUtilities.PlaceholderColor, useSqliteBackup: true);
            // Order matters here: the gradient, submit-button and simple-background defaults reuse
            // PrimaryColor and SecondaryColor, so those two must be assigned first. Likewise,
            // LocationDetailsTitleColor needs GradientTextColor, and the redemptions and clubs
            // colors need TextColorOverBackground.
            LoadedData.GradientStartColor = LoadConfigAttributeColor("Gradient Start Color", DefaultColor: LoadedData.PrimaryColor);
            LoadedData.GradientEndColor = LoadConfigAttributeColor("Gradient End Color", DefaultColor: LoadedData.SecondaryColor);
            LoadedData.GradientTextColor = LoadConfigAttributeColor("Gradient Text Color", DefaultColor: Color.White);
            LoadedData.SubmitButtonColor = LoadConfigAttributeColor("Submit Button Color", DefaultColor: LoadedData.PrimaryColor);
            LoadedData.SubmitButtonDisabledColor = LoadConfigAttributeColor("Submit Button Disabled Color", DefaultColor: Color.DarkGray);
            LoadedData.ProgressCircleColorComplete = LoadConfigAttributeColor("Progress Circle Color Complete", DefaultColor: Color.LightGray);
            LoadedData.ProgressBarColorComplete = LoadConfigAttributeColor("Progress Bar Color Complete", DefaultColor: Color.Green);
            LoadedData.ProgressColorNotComplete = LoadConfigAttributeColor("Progress Color Not Complete", DefaultColor: Color.Red);
            LoadedData.ProgressBackgroundColor = LoadConfigAttributeColor("Progress Background Color", DefaultColor: Color.Black);
            LoadedData.SimpleBackgroundHeaderColor = LoadConfigAttributeColor("Simple Background Header Color", DefaultColor: Color.White);
            LoadedData.SimpleBackgroundPrimaryColor = LoadConfigAttributeColor("Simple Background Primary Color", DefaultColor: LoadedData.PrimaryColor);
            LoadedData.PlanetTextColor = LoadConfigAttributeColor("Planet Text Color", DefaultColor: Color.White);
            LoadedData.TextColorOverBackground = LoadConfigAttributeColor("Text Color Over Background", DefaultColor: Color.White);
            LoadedData.LocationListTextColor = LoadConfigAttributeColor("Location List Text Color", DefaultColor: Color.Black);
            LoadedData.LocationListBackgroundColor = LoadConfigAttributeColor("Location List Background Color", DefaultColor: Color.White);
            LoadedData.LocationDetailsTitleColor = LoadConfigAttributeColor("Location Details Title Color", DefaultColor: LoadedData.GradientTextColor);
            LoadedData.MoonTextColor = LoadConfigAttributeColor("Moon Text Color", DefaultColor: Color.White);
            LoadedData.RedemptionsTextColor = LoadConfigAttributeColor("Redemptions Text Color", DefaultColor: LoadedData.TextColorOverBackground);
            LoadedData.ClubsTextColor = LoadConfigAttributeColor("Clubs Text Color", DefaultColor: LoadedData.TextColorOverBackground);
            LoadedData.DealsCouponsActiveColor = LoadConfigAttributeColor("Deals Coupons Active Color", DefaultColor: Color.White);
            LoadedData.DealsCouponsInactiveColor = LoadConfigAttributeColor("Deals Coupons Inactive Color", DefaultColor: Color.Black);
            LoadedData.LatestVersion = LoadConfigAttribute("Latest Version", defaultValue: StaticUtilities.AppVersion);
            LoadedData.TopicBase = LoadConfigAttribute("Topic Base", defaultValue: "");
            LoadedData.FeedbackEmail = LoadConfigAttribute("Feedback Email", defaultValue: "support@loyalty-app.example");
            // Defaults to true. A stored value other than y or yes (any case) turns it off, while
            // a stored empty string keeps it true.
            LoadedData.ShowNewVersionPopup = LoadConfigAttributeBool("Show New Version Popup", defaultValue: true);
            // Convert.ToSingle parses with the invariant culture, as the values are written with a
            // dot, and throws on text it can't read. An exception here stops unpacking partway.
            LoadedData.ClubCircleImageScale = Convert.ToSingle(LoadConfigAttribute("Club Image Scale", defaultValue: "0.8"), CultureInfo.InvariantCulture);
            LoadedData.ExternalLinkUrl = LoadConfigAttribute("ExternalLink URL", defaultValue: "");
            LoadedData.MapMinimumZoomLevel = Convert.ToSingle(LoadConfigAttribute("Map Minimum Zoom Level", defaultValue: "2.0"), CultureInfo.InvariantCulture);
            LoadedData.MapMaximumZoomLevel = Convert.ToSingle(LoadConfigAttribute("Map Maximum Zoom Level", defaultValue: "18.0"), CultureInfo.InvariantCulture);
            // May hold several prefixes, one per line; LoadCustomerInformation splits it on
            // newlines.
            LoadedData.CardPrefix = LoadConfigAttribute("Card Prefix", defaultValue: "63632602999");

            // Valid Card Lengths holds one integer per line, so "16\n18" gives [16, 18]. Each line
            // is trimmed, so CRLF endings also parse. A blank line, for example one left by a
            // trailing newline, makes Convert.ToInt32 throw FormatException and stops unpacking.
            var validCardLengths = new List<int>();
            foreach (var lengthString in LoadConfigAttribute("Valid Card Lengths", defaultValue: "18").Split('\n'))
            {
                validCardLengths.Add(Convert.ToInt32(lengthString.Trim()));
            }
            LoadedData.ValidCardLengths = validCardLengths.ToArray();

            LoadedData.TermsUrl = LoadConfigAttribute("Terms Url", defaultValue: "https://portal.loyalty-app.example/terms_conditions.htm");
            LoadedData.FeedbackInstructions = LoadConfigAttribute("Feedback Instructions", defaultValue: "Phone or email is required for reply");
            LoadedData.RewardsLoginText = LoadConfigAttribute("Rewards Login Text", defaultValue: "Enter last name and phone number or the 18 digit account number.\n\nCan't sign-in or don't have an account?  No problem, click register to get started.");
            LoadedData.SimpleBackground = LoadConfigAttributeBool("Simple Background", defaultValue: false);
            LoadedData.DeliveryUrl = LoadConfigAttribute("Delivery Url", defaultValue: "");
            LoadedData.AccountWebsiteUrl = LoadConfigAttribute("Account Website Url", defaultValue: "");
            LoadedData.POTGUrl = LoadConfigAttribute("POTG Url", defaultValue: "");
            LoadedData.WashClubUrl = LoadConfigAttribute("Wash Club Url", defaultValue: "");
            LoadedData.TalrizoOdaBaseUrl = LoadConfigAttribute("Talrizo ODA Base Url", defaultValue: "https://api.insightsc3m.com/rdcapp/index.html?");
            LoadedData.TalrizoSoleOdaId = LoadConfigAttribute("Talrizo Sole ODA ID", defaultValue: "");
            LoadedData.FirstLayout = LoadConfigAttribute("First Layout", defaultValue: "");
            LoadedData.ShowBorderAroundGradient = LoadConfigAttributeBool("Show Border Around Gradient", defaultValue: false);
            LoadedData.ShowPoints = LoadConfigAttributeBool("Show Points", defaultValue: true);
            LoadedData.LocationListElementGradient = LoadConfigAttributeBool("Location List Element Gradient", defaultValue: false);
            LoadedData.LocationListUseDividers = LoadConfigAttributeBool("Location List Use Dividers", defaultValue: true);
            LoadedData.MoonTextShadow = LoadConfigAttributeBool("Moon Text Shadow", defaultValue: false);
            LoadedData.CareersUrl = LoadConfigAttribute("Careers URL", defaultValue: "");
            LoadedData.MoonsStatic = LoadConfigAttributeBool("Moons Static");
            LoadedData.SecondProgramId = LoadConfigAttribute("Second Program ID", defaultValue: "0");
            LoadedData.OneStopBucksDivider = LoadConfigAttribute("One Stop Bucks Divider", defaultValue: "0");
            LoadedData.TobaccoPromotionBrands = LoadConfigAttribute("Tobacco Promotion Brands", defaultValue: "");
            LoadedData.ExternalMobileUrl = LoadConfigAttribute("External Mobile URL", defaultValue: "");
            LoadedData.CouponMoonOneText = LoadConfigAttribute("Coupon Moon One Text", defaultValue: "");
            LoadedData.CouponMoonTwoText = LoadConfigAttribute("Coupon Moon Two Text", defaultValue: "");
            LoadedData.CouponMoonThreeText = LoadConfigAttribute("Coupon Moon Three Text", defaultValue: "");
            LoadedData.CouponMoonOneUrl = LoadConfigAttribute("Coupon Moon One URL", defaultValue: "");
            LoadedData.CouponMoonTwoUrl = LoadConfigAttribute("Coupon Moon Two URL", defaultValue: "");
            LoadedData.CouponMoonThreeUrl = LoadConfigAttribute("Coupon Moon Three URL", defaultValue: "");
            LoadedData.RegistrationEmail = LoadConfigAttribute("Registration Email", defaultValue: "");
            LoadedData.RegistrationBccEmail = LoadConfigAttribute("Registration Bcc Email", defaultValue: "");
            LoadedData.EaivImageWidthPercent = LoadConfigAttribute("EAIV Image Width Percent", defaultValue: "0.70");
            LoadedData.CyrotorDppLevel = LoadConfigAttribute("CYROTOR DPP Level", defaultValue: "0");
            LoadedData.CyrotorDppRbdsCode = LoadConfigAttribute("CYROTOR DPP RBDS Code", defaultValue: "");
            LoadedData.ShowClubsInsteadOfPoints = LoadConfigAttribute("Show Clubs Instead of Points", defaultValue: "NO");
            LoadedData.SignOutTextColor = LoadConfigAttributeColor("Sign Out Text Color", DefaultColor: Color.White);
            LoadedData.NotificationNumberColor = LoadConfigAttributeColor("Notification Number Color", DefaultColor: Color.White);
            LoadedData.CarWashCardImage = LoadConfigAttribute("Car Wash Card Image", defaultValue: "");
            LoadedData.AnnouncementTextScalar = LoadConfigAttribute("Announcement Text Scalar", defaultValue: "1.0");
            // Last step: the second program id is copied into StaticUtilities as both string and
            // int. Convert.ToInt32 throws on non-numeric text, while the default "0" gives 0.
            StaticUtilities.StaticProgramIdSecondString = LoadedData.SecondProgramId;
            StaticUtilities.StaticProgramIdSecondInt = Convert.ToInt32(StaticUtilities.StaticProgramIdSecondString);
        }

        #region ConfigAttribute Loading Helpers

        /// <summary>
        /// Tries to load data from config attributes
        /// </summary>
        private static string LoadConfigAttribute(string key, string defaultValue)
        {
            // The catch covers a null map: ContainsKey on null throws NullReferenceException,
            // which falls through to the default. Before any attributes are loaded, every setting
            // therefore gets its default.
            try
            {
                if (LoadedData.configAttributes.ContainsKey(key))
                {
                    // A present key wins even when its value is empty; LoadConfigAttributeBool
                    // treats that empty case itself.
                    return LoadedData.configAttributes[key];
                }
                else
                {
                    return defaultValue;
                }
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Tries to load color information for the specified key from the 
        /// config attributes.
        /// </summary>
        /// <param name="key">The lookup key for the color value</param>
        /// <param name="DefaultColor">The color to use if the key is not found</param>
        /// <param name="useSqliteBackup">Whether to also try to load from the Device Spec repository</param>
        private static Color LoadConfigAttributeColor(string key, Color DefaultColor, bool useSqliteBackup = false)
        {
            // Reads the hex text straight from the map. Whatever throws, whether the lookup on a
            // missing key or null map, the conversion or the backup write, is handled in the
            // catch.
            Color loadedColor;
            try
            {
                // Attempt to load color
                var colorHex = LoadedData.configAttributes[key];
                // The backup write comes after the conversion, so it is skipped when the
                // conversion throws.
                loadedColor = Xamarin.Essentials.ColorConverters.FromHex(colorHex).ToPlatformColor();
                // Store backup of colors in Sqlite as a failsafe
                DeviceSpecRepository.UpSertDeviceSpec(key: "COLOR_HEX_" + key, value: colorHex);
            }
            catch
            {
                // Messages are printed only while a debugger is attached, so failed loads are
                // silent in normal runs.
                if (Debugger.IsAttached)
                {
                    Console.WriteLine($"Warning: Failed to Load Color '{key}' from ConfigAttributes");
                
                }
                // The backup is consulted only when the caller passed useSqliteBackup. The key
                // carries the same COLOR_HEX_ prefix as the write above, so "Primary Color" is
                // read from "COLOR_HEX_Primary Color".
                if (useSqliteBackup && DeviceSpecRepository.TryGetDeviceSpecValue("COLOR_HEX_" + key, out var colorHex))
                {
                    if (Debugger.IsAttached)
                    {
                        Console.WriteLine($"Color '{key}' Loaded from DeviceSpec repository backup");
                    }
                    loadedColor = Xamarin.Essentials.ColorConverters.FromHex(colorHex).ToPlatformColor();
                }
                else
                {
                    if (Debugger.IsAttached)
                    {
                        Console.WriteLine($"Error: Failed to Load Color '{key}' from Config Attributes");
                    }
                    // With no usable backup, the caller's default is used. That default may itself
                    // be another loaded color, such as PrimaryColor for the gradient start.
                    loadedColor = DefaultColor;
                }
            }
            return loadedColor;
        }

        private static bool LoadConfigAttributeBool(string key, bool defaultValue = false)
        {
            bool returnBool = defaultValue;
            // The default becomes "y" or "n" so that a missing key runs through the same
            // comparison below and yields defaultValue again.
            var defaultString = defaultValue ? "y" : "n";
            var loadedString = LoadConfigAttribute(key, defaultString).ToLower();

            if (!string.IsNullOrEmpty(loadedString))
            {
                // Only y or yes, in any case, count as true: "Yes" lowercases to "yes" and gives
                // true, while "true" or "1" give false. An empty stored value skips this and
                // leaves defaultValue.
                returnBool = loadedString == "y" || loadedString == "yes";
            }

            return returnBool;
        }

        #endregion

        /// <summary>
        /// Loads the Planet Menu Settings
        /// </summary>
        public static async Task LoadPlanetMenuSettings()
        {
            // Failures are printed and swallowed, leaving PlanetMenuSettings as it was;
            // LoadConfigAttributes fetches the same settings too.
            try
            {
                // ConfigureAwait(false) lets the method resume off the calling thread, so nothing
                // after an await in these loaders may touch Android views.
                LoadedData.PlanetMenuSettings = await SharedClient.GetPlanetMenuSettings().ConfigureAwait(false);
                // Forces a full garbage collection after the fetch, as each loader here does.
                GC.Collect();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        public static async Task LoadLocationsAndMultipleLocationsValue()
        {
            try
            {
                LoadedData.locations = await SharedClient.GetLocations().ConfigureAwait(false);
                // True only for two or more locations. If GetLocations returns null, Count throws,
                // locations is left null and MultipleLocations keeps its old value.
                LoadedData.MultipleLocations = LoadedData.locations.Count > 1;
                GC.Collect();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        public static async Task LoadLocations()
        {
            // Fetches only when no list is cached, so an earlier list is kept. This method has no
            // try, so network errors reach the caller.
            if (LoadedData.locations == null)
            {
                LoadedData.locations = await SharedClient.GetLocations().ConfigureAwait(false);
                LoadedData.MultipleLocations = LoadedData.locations.Count > 1;
            }

            // Load the database favorite locations back into favoriteLocations
            var favorites = FavoriteLocationRepository.GetFavoriteLocations();
            // The favorites map is rebuilt from the repository on every call, keyed by locationId.
            // Dictionary.Add throws ArgumentException if two stored favorites share a location id.
            LoadedData.favoriteLocations = new Dictionary<int, FavoriteLocation>();
            foreach (FavoriteLocation fav in favorites)
            {
                LoadedData.favoriteLocations.Add(fav.locationId, fav);
            }
            GC.Collect();
        }

        public static async Task LoadDeals()
        {
            // Replaces the cached deals with the fetched list; exceptions reach the caller.
            LoadedData.deals = await SharedClient.GetDeals().ConfigureAwait(false);
            GC.Collect();
        }

        public static async Task LoadCoupons()
        {
            var coupons = await SharedClient.GetCoupons().ConfigureAwait(false);
            var filteredCoupons = new List<Coupon>();

            // Keeps only coupons that StaticUtilities.IsCouponUsable accepts and discards its out
            // value. LoadedData.coupons is replaced only after filtering, so readers see either
            // the old list or the whole filtered one.
            foreach (var coupon in coupons)
            {
                if (StaticUtilities.IsCouponUsable(coupon, out _))
                {
                    filteredCoupons.Add(coupon);
                }

            }
            LoadedData.coupons = filteredCoupons;
            GC.Collect();
        }

        public static async Task LoadConfigAttributes()
        {
            try
            {
                // Planet menu settings are fetched first; if that call throws, the config
                // attributes are not fetched in this call.
                LoadedData.PlanetMenuSettings = await SharedClient.GetPlanetMenuSettings().ConfigureAwait(false);
                GC.Collect();

                var loadedAttributes = await SharedClient.GetConfigAttributes().ConfigureAwait(false);
                // Parses as (loadedAttributes != null && Count > 0) || configAttributes == null. A
                // non-empty result always replaces the map, while an empty or null one replaces it
                // only when nothing was loaded before, so a failed refresh keeps the earlier
                // settings. On that first load the map may become null or empty, and unpacking
                // then gives every setting its default.
                if (loadedAttributes != null && loadedAttributes.Count > 0 || LoadedData.configAttributes == null)
                {
                    LoadedData.configAttributes = loadedAttributes;
                    UnpackConfigAttributes();
                    // Runs only when the map was replaced, after the settings were unpacked.
                    AppFirebaseMessagingService.TrySubscribeToTopic();
                    GC.Collect();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        public static async Task LoadRegistrationFields()
        {
            // The fields go to InputValidator rather than LoadedData; errors reach the caller.
            InputValidator.InputField = await SharedClient.SelectRegistrationFields().ConfigureAwait(false);
            GC.Collect();
        }

        public static async Task LoadNewMessages()
        {
            var newMessages = await SharedClient.GetDeviceMessagesSinceDate().ConfigureAwait(false);
            foreach (var message in newMessages)
            {
                var isAlreadyStored = false;

                // An incoming message is inserted only when no stored message has the same
                // NotificationId. The stored messages are read again for each incoming one.
                foreach (var existingMessage in MessagesRepository.GetAllMessages())
                {
                    if (message.NotificationId == existingMessage.NotificationId)
                    {
                        isAlreadyStored = true;
                        // break leaves only this inner search; the outer loop moves on to the next
                        // new message.
                        break;
                    }
                }

                if (!isAlreadyStored)
                {
                    MessagesRepository.InsertMessage(message);
                }
            }

            GC.Collect();
        }

        public static async Task LoadCompanyWebsiteUrl()
        {
            LoadedData.CompanyWebsiteUrl = await SharedClient.GetCompanyWebsiteUrl().ConfigureAwait(false);
            GC.Collect();
        }

        public static async Task LoadPointsBalance()
        {
            var pointsTotal = await SharedClient.GetUpdatedPointsTotal().ConfigureAwait(false);
            // The balance is stored as text under UserCardPointBalance in the device spec
            // repository, not in LoadedData.
            DeviceSpecRepository.UpSertDeviceSpec(key: "UserCardPointBalance", value: pointsTotal.ToString());
            GC.Collect();
        }

        public static async Task LoadCustomerInformation()
        {
            // The boolean results of both lookups are not checked; the out values are used as they
            // come back.
            DeviceSpecRepository.TryGetDeviceSpecValue(key: "UserCardNumber", out var currentCardNumber);
            DeviceSpecRepository.TryGetDeviceSpecValue(key: "UserLastName", out var currentLastName);

            // The stored card number is passed through Decrypt before it is sent, and the last
            // name is sent as stored. CardNumberPrefixes is Card Prefix split on newline with
            // empty entries kept, so a trailing newline adds an empty prefix.
            var request = new ValidateCardRequest()
            {
                CardNumber = Decrypt(currentCardNumber),
                LastName = currentLastName,
                CardNumberPrefixes = LoadedData.CardPrefix.Split(new[] { "\n" }, StringSplitOptions.None).ToList()
            };
            // The validation response goes straight to
            // StaticUtilities.UpdateUserAccountInformation; nothing is stored here.
            StaticUtilities.UpdateUserAccountInformation(await SharedClient.ValidatePostGresCredentials(request).ConfigureAwait(false));
        }

        public static void LoadScreenSizeData()
        {
            // Density is the pixel-per-dp factor. With 411 dp and density 2.6, the
            // point text is 411 × 0.09 × 2.6 ≈ 96.2 px, the moon text is ≈ 64.1 px and the ratio
            // is 1.0.
            var density = Application.Context.Resources.DisplayMetrics.Density;  //density = 2.6
            var screenWidthDp = Application.Context.Resources.Configuration.ScreenWidthDp;  //width is 411
            // Sizes come out in pixels. At 360 dp and density 3.0, the point text is 360 × 0.09 ×
            // 3.0 = 97.2 px and the moon text is 360 × 0.06 × 3.0 = 64.8 px.
            LoadedData.PointPlanetTextSize = (float)(screenWidthDp * .09 * density);
            LoadedData.MoonTextSize = (float)(screenWidthDp * .06 * density);
            // Width relative to a 411 dp reference, independent of density: 360 / 411 ≈ 0.876 and
            // 600 / 411 ≈ 1.460.
            LoadedData.ScaleAdjustmentRatio = screenWidthDp / 411f;
        }
    }
}
