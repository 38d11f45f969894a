// Stand-in for the Android platform: Android.Provider.Settings (the Android id, settings actions).
using System;
using Android.App;
using Android.Content;

namespace Android.Provider
{
    /// <summary>
    /// System settings.
    /// </summary>
    public sealed class Settings : Java.Lang.Object
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
        public const string ActionSettings = "android.settings.SETTINGS";
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
        public const string ActionAppNotificationSettings = "android.settings.APP_NOTIFICATION_SETTINGS";

        /// <summary>
        /// Secure settings; the device's Android id.
        /// </summary>
        public sealed class Secure : Java.Lang.Object
        {
            public const string AndroidId = "android_id";

            public static string GetString(ContentResolver resolver, string name)
            {
                return name == AndroidId ? DeviceHost.AndroidId : null;
            }
        }
    }
}
