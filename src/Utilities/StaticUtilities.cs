using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using PatronPoints.Net;
using TemplateApp.Models;
using TemplateApp.SqliteRepositories;
using TemplateApp.WebClients;

using Color = Android.Graphics.Color;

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
    }
}
