using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using PatronPoints.Net;
using TemplateApp.Models;
using TemplateApp.SqliteRepositories;
using TemplateApp.WebClients;

using ZXing;

using Bitmap = Android.Graphics.Bitmap;
using Color = Android.Graphics.Color;
using Typeface = Android.Graphics.Typeface;

namespace TemplateApp.Utilities
{
    /// <summary>
    /// Process-wide settings and helpers: the account and program this build serves, the state of
    /// the session, the stored member and verification records, and the coupon and card checks.
    /// </summary>
    public static class StaticUtilities
    {
        /// <summary>
        /// The account this build of the app serves. Program 164 would select other endpoints in
        /// SharedClient, so the program is a plain one.
        /// </summary>
        public const int StaticAccountIdInt = 1;
        public const string StaticAccountIdString = "1";
        public const int StaticProgramIdInt = 1;
        public const string StaticProgramIdString = "1";
        public const string StaticAccountRetailerName = "Template Stores";

        /// <summary>
        /// The SQLite file under the personal folder that every repository shares, named after the
        /// application package.
        /// </summary>
        public const string StaticSharedStorageName = "com.example.templateapp";

        /// <summary>
        /// Set from the "Second Program ID" config attribute; 0 means the account has no second
        /// program.
        /// </summary>
        public static int StaticProgramIdSecondInt { get; set; } = 0;
        public static string StaticProgramIdSecondString { get; set; } = "0";

        public static bool UserSignedIn { get; set; }
        public static bool InSubMenu { get; set; }
        public static Activity CurrentActivity { get; set; }
        public static Activity MainActivityContext { get; set; }

        /// <summary>
        /// Used for the primary and secondary colours until the config attributes give one.
        /// </summary>
        public static Color PlaceholderColor => Color.Gray;

        /// <summary>
        /// The version name of the installed package.
        /// </summary>
        public static string AppVersion => Xamarin.Essentials.AppInfo.VersionString;

        /// <summary>
        /// Uses the same cipher and key as PatronPoints.Net.Encryption, so either can read what the
        /// other stored. Null and "" pass through unchanged.
        /// </summary>
        public static string Encrypt(string plainText)
        {
            return Encryption.Encrypt(plainText);
        }

        public static string Decrypt(string cipherText)
        {
            return Encryption.Decrypt(cipherText);
        }

        /// <summary>
        /// True only for a non-empty string of digits.
        /// </summary>
        public static bool IsNumeric(string s)
        {
            return ExtensionMethods.IsNumeric(s);
        }

        /// <summary>
        /// GS1 mod-10 check digit (UPC/EAN): from the rightmost digit leftwards the weights are 3
        /// and 1 in turn, and the check digit brings the sum up to a multiple of ten. For example
        /// "03600029145" gives 2.
        /// </summary>
        public static int GetCheckDigit(string digits)
        {
            int sum = 0;
            for (int i = 0; i < digits.Length; i++)
            {
                int digit = digits[digits.Length - 1 - i] - '0';
                sum += (i % 2 == 0) ? digit * 3 : digit;
            }
            return (10 - sum % 10) % 10;
        }

        /// <summary>
        /// A coupon is usable while it is active, between its start and end, and, when MaxUsage is
        /// above zero, while this device has used it fewer than MaxUsage times (counting only
        /// today's uses when it resets daily). The uses come from the server, which blocks the
        /// caller. errorMessage says why a coupon is not usable and is "" otherwise.
        /// </summary>
        public static bool IsCouponUsable(Coupon coupon, out string errorMessage)
        {
            errorMessage = "";
            DateTime now = DateTime.Now;
            if (!coupon.Active)
            {
                errorMessage = "This coupon is no longer available";
                return false;
            }
            if (now < coupon.StartDateTime)
            {
                errorMessage = "This coupon is not available yet";
                return false;
            }
            if (now > coupon.EndDateTime)
            {
                errorMessage = "This coupon has expired";
                return false;
            }
            if (coupon.MaxUsage > 0)
            {
                List<PromotionInteraction> uses = SharedClient.GetCouponUsageByPromotion(coupon.PromoId).GetAwaiter().GetResult();
                int useCount = coupon.ResetsDaily ? uses.Count(u => u.interaction_date.Date == now.Date) : uses.Count;
                if (useCount >= coupon.MaxUsage)
                {
                    errorMessage = coupon.ResetsDaily ? "This coupon has already been used today" : "This coupon has already been used";
                    return false;
                }
            }
            return true;
        }

        #region Stored member

        /// <summary>
        /// The profile of the signed-in member, from the device's storage. A value never stored
        /// comes back as "".
        /// </summary>
        public static CardMemberUser GetUserAccountInformation()
        {
            return new CardMemberUser
            {
                Email = ReadDeviceSpecValue("UserEmailAddress"),
                FirstName = ReadDeviceSpecValue("UserFirstName"),
                LastName = ReadDeviceSpecValue("UserLastName"),
                Gender = ReadDeviceSpecValue("UserGender"),
                Address1 = ReadDeviceSpecValue("UserAddress"),
                City = ReadDeviceSpecValue("UserCity"),
                State = ReadDeviceSpecValue("UserState"),
                Zip = ReadDeviceSpecValue("UserZipCode"),
                PhoneNumber = ReadDeviceSpecValue("UserPhoneNumber"),
                Birthdate = ReadDeviceSpecValue("UserBirthDate")
            };
        }

        /// <summary>
        /// Stores the member's profile. The card keys are left alone, as callers store them
        /// encrypted themselves. A null user (a failed look-up) changes nothing.
        /// </summary>
        public static void UpdateUserAccountInformation(CardMemberUser user)
        {
            if (user == null)
            {
                return;
            }
            DeviceSpecRepository.UpSertDeviceSpec("UserEmailAddress", user.Email);
            DeviceSpecRepository.UpSertDeviceSpec("UserFirstName", user.FirstName);
            DeviceSpecRepository.UpSertDeviceSpec("UserLastName", user.LastName);
            DeviceSpecRepository.UpSertDeviceSpec("UserGender", user.Gender);
            DeviceSpecRepository.UpSertDeviceSpec("UserAddress", user.Address1);
            DeviceSpecRepository.UpSertDeviceSpec("UserCity", user.City);
            DeviceSpecRepository.UpSertDeviceSpec("UserState", user.State);
            DeviceSpecRepository.UpSertDeviceSpec("UserZipCode", user.Zip);
            DeviceSpecRepository.UpSertDeviceSpec("UserPhoneNumber", user.PhoneNumber);
            DeviceSpecRepository.UpSertDeviceSpec("UserBirthDate", user.Birthdate);
        }

        /// <summary>
        /// Blanks the profile keys written by UpdateUserAccountInformation.
        /// </summary>
        public static void ClearUserAccountInformation()
        {
            foreach (string key in new[] { "UserEmailAddress", "UserFirstName", "UserLastName", "UserGender", "UserAddress", "UserCity", "UserState", "UserZipCode", "UserPhoneNumber", "UserBirthDate" })
            {
                DeviceSpecRepository.UpSertDeviceSpec(key, "");
            }
        }

        /// <summary>
        /// The verification record kept on the device, or null when none has been stored. The
        /// status is read from "UserEAIVStatus", which the consent and quiz screens also write.
        /// dob comes back as yyyyMMdd.
        /// </summary>
        public static TalrizoEAIVCust GetUserEAIVInformation()
        {
            if (string.IsNullOrEmpty(ReadDeviceSpecValue("UserEAIVStatus")))
            {
                return null;
            }
            int.TryParse(ReadDeviceSpecValue("UserEAIVId"), out int eaivId);
            int.TryParse(ReadDeviceSpecValue("UserEAIVCardId"), out int cardId);
            int.TryParse(ReadDeviceSpecValue("UserEAIVCustId"), out int custId);
            int.TryParse(ReadDeviceSpecValue("UserEAIVStatus"), out int status);
            return new TalrizoEAIVCust
            {
                talrizo_eaiv_cust_id = eaivId,
                card_id = cardId,
                cust_id = custId,
                card_num = ReadDeviceSpecValue("UserEAIVCardNum"),
                lex_id = ReadDeviceSpecValue("UserEAIVLexId"),
                eaiv_status = status,
                tobaccoResponses = ReadDeviceSpecValue("UserEAIVTobaccoResponses"),
                first_name = ReadDeviceSpecValue("UserEAIVFirstName"),
                last_name = ReadDeviceSpecValue("UserEAIVLastName"),
                address = ReadDeviceSpecValue("UserEAIVAddress"),
                city = ReadDeviceSpecValue("UserEAIVCity"),
                state = ReadDeviceSpecValue("UserEAIVState"),
                zip = ReadDeviceSpecValue("UserEAIVZip"),
                email = ReadDeviceSpecValue("UserEAIVEmail"),
                dob = ReadDeviceSpecValue("UserEAIVDob"),
                phone = ReadDeviceSpecValue("UserEAIVPhone")
            };
        }

        /// <summary>
        /// Stores the verification record. Callers pass dob as yyyy-MM-dd or yyyyMMdd; it is
        /// kept as yyyyMMdd.
        /// </summary>
        public static void UpdateUserEAIVInformation(TalrizoEAIVCust talrizoEAIVCust)
        {
            DeviceSpecRepository.UpSertDeviceSpec("UserEAIVId", talrizoEAIVCust.talrizo_eaiv_cust_id.ToString());
            DeviceSpecRepository.UpSertDeviceSpec("UserEAIVCardId", talrizoEAIVCust.card_id.ToString());
            DeviceSpecRepository.UpSertDeviceSpec("UserEAIVCustId", talrizoEAIVCust.cust_id.ToString());
            DeviceSpecRepository.UpSertDeviceSpec("UserEAIVCardNum", talrizoEAIVCust.card_num);
            DeviceSpecRepository.UpSertDeviceSpec("UserEAIVLexId", talrizoEAIVCust.lex_id);
            DeviceSpecRepository.UpSertDeviceSpec("UserEAIVStatus", talrizoEAIVCust.eaiv_status.ToString());
            DeviceSpecRepository.UpSertDeviceSpec("UserEAIVTobaccoResponses", talrizoEAIVCust.tobaccoResponses);
            DeviceSpecRepository.UpSertDeviceSpec("UserEAIVFirstName", talrizoEAIVCust.first_name);
            DeviceSpecRepository.UpSertDeviceSpec("UserEAIVLastName", talrizoEAIVCust.last_name);
            DeviceSpecRepository.UpSertDeviceSpec("UserEAIVAddress", talrizoEAIVCust.address);
            DeviceSpecRepository.UpSertDeviceSpec("UserEAIVCity", talrizoEAIVCust.city);
            DeviceSpecRepository.UpSertDeviceSpec("UserEAIVState", talrizoEAIVCust.state);
            DeviceSpecRepository.UpSertDeviceSpec("UserEAIVZip", talrizoEAIVCust.zip);
            DeviceSpecRepository.UpSertDeviceSpec("UserEAIVEmail", talrizoEAIVCust.email);
            DeviceSpecRepository.UpSertDeviceSpec("UserEAIVDob", talrizoEAIVCust.dob?.Replace("-", ""));
            DeviceSpecRepository.UpSertDeviceSpec("UserEAIVPhone", talrizoEAIVCust.phone);
        }

        /// <summary>
        /// The stored value of a key, or "" when the key was never stored.
        /// </summary>
        private static string ReadDeviceSpecValue(string key)
        {
            DeviceSpecRepository.TryGetDeviceSpecValue(key, out string value);
            return value ?? "";
        }

        #endregion

        #region Screens

        /// <summary>
        /// Typefaces of the drawer items and of the moon titles.
        /// </summary>
        public static Typeface StaticFontAwesome => Typeface.Default;
        public static Typeface TextFont => Typeface.DefaultBold;

        /// <summary>
        /// Sets up the home screen's header: its title and the menu button that opens the drawer.
        /// </summary>
        public static void SetUpHomeActivity(Activity activity, EventHandler hamburgerClicked)
        {
            TextView title = activity.FindViewById<TextView>(Resource.Id.header_title);
            if (title != null)
            {
                title.Text = activity.Title;
            }

            View menuButton = activity.FindViewById(Resource.Id.ivBtnDrawerMenu);
            if (menuButton != null)
            {
                menuButton.Click += hamburgerClicked;
            }
        }

        /// <summary>
        /// Sets up a sub-screen's header after its content view is set: the screen's title, the Up
        /// button, and the refresh button, which shows only when the screen passes a refresh
        /// handler. A layout without one of these views simply goes without it.
        /// </summary>
        public static void SetUpSubActivity(Activity activity, EventHandler navigateUp, EventHandler refresh = null)
        {
            InSubMenu = true;

            TextView title = activity.FindViewById<TextView>(Resource.Id.header_title);
            if (title != null)
            {
                title.Text = activity.Title;
            }

            View upButton = activity.FindViewById(Resource.Id.header_up_button);
            if (upButton != null)
            {
                upButton.Click += navigateUp;
            }

            View refreshButton = activity.FindViewById(Resource.Id.header_refresh_button);
            if (refreshButton != null)
            {
                refreshButton.Visibility = refresh != null ? ViewStates.Visible : ViewStates.Gone;
                refreshButton.Click += refresh;
            }
        }

        /// <summary>
        /// Opens a sub-screen. Planets and moons pass their view's context, which might not be an
        /// Activity, so the intent then gets NewTask.
        /// </summary>
        public static void LoadSubMenu(Context context, Type activityType)
        {
            InSubMenu = true;

            using (Intent intent = new Intent(context, activityType))
            {
                if (!(context is Activity))
                {
                    intent.AddFlags(ActivityFlags.NewTask);
                }
                context.StartActivity(intent);
            }
        }

        /// <summary>
        /// True while the device has a connected network.
        /// </summary>
        public static bool CheckConnection(Context context)
        {
            ConnectivityManager connectivityManager = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
            NetworkInfo activeNetwork = connectivityManager.ActiveNetworkInfo;
            return activeNetwork != null && activeNetwork.IsConnected;
        }

        /// <summary>
        /// Renders the code as a Code 128 barcode into the image view. The caller owns the bitmap
        /// and disposes it.
        /// </summary>
        public static void ApplyBarcodeToImageView(ref ImageView imageView, string code, out Bitmap bitmap)
        {
            BarcodeWriter barcodeWriter = new BarcodeWriter { Format = BarcodeFormat.CODE_128 };
            bitmap = barcodeWriter.Write(code);
            imageView.SetImageBitmap(bitmap);
        }

        /// <summary>
        /// Exactly count colours, evenly spaced from GradientStartColor to GradientEndColor, both
        /// included. One colour is the start colour; three give start, middle and end.
        /// </summary>
        public static List<Color> GenerateGradientList(int count)
        {
            Color start = LoadedData.GradientStartColor;
            Color end = LoadedData.GradientEndColor;
            List<Color> colors = new List<Color>();

            for (int i = 0; i < count; i++)
            {
                float fraction = count > 1 ? (float)i / (count - 1) : 0f;
                colors.Add(new Color(
                    (int)Math.Round(start.R + (end.R - start.R) * fraction),
                    (int)Math.Round(start.G + (end.G - start.G) * fraction),
                    (int)Math.Round(start.B + (end.B - start.B) * fraction),
                    (int)Math.Round(start.A + (end.A - start.A) * fraction)));
            }

            return colors;
        }

        public static bool LocationAccessPermissionGranted(Context context)
        {
            return context.CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) == Android.Content.PM.Permission.Granted;
        }

        public static bool IsPlayServicesAvailable(Context context)
        {
            return GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(context) == ConnectionResult.Success;
        }

        /// <summary>
        /// Creates the channel that push notifications are shown in. Channels exist from Android
        /// 8.0 on; creating one that exists changes nothing.
        /// </summary>
        public static void CreateNotificationChannel(Context context, string channelId)
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            using (NotificationChannel channel = new NotificationChannel(channelId, "Notifications", NotificationImportance.Default))
            {
                NotificationManager notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
                notificationManager.CreateNotificationChannel(channel);
            }
        }

        #endregion
    }
}
