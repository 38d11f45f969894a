// Stand-in for the Android platform: Android.Manifest (permission names).
namespace Android
{
    /// <summary>
    /// Names from the manifest schema.
    /// </summary>
    public sealed class Manifest
    {
        /// <summary>Permission names.</summary>
        public sealed class Permission
        {
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string Internet = "android.permission.INTERNET";
            public const string AccessNetworkState = "android.permission.ACCESS_NETWORK_STATE";
            public const string CallPhone = "android.permission.CALL_PHONE";
            public const string Camera = "android.permission.CAMERA";
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
        }
    }
}
