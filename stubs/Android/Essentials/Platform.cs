// Stand-in for Xamarin.Essentials: Platform, AppInfo and PhoneDialer on the Android stand-in.
using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Keeps the activity given to Init; the app context is Android.App.Application.Context.
    /// </summary>
    public static class Platform
    {
        private static WeakReference<Activity> currentActivity;

        public static Context AppContext
        {
            get { return Application.Context; }
        }

        public static Activity CurrentActivity
        {
            get { return currentActivity != null && currentActivity.TryGetTarget(out Activity activity) ? activity : null; }
        }

        public static void Init(Activity activity, Bundle bundle)
        {
            currentActivity = new WeakReference<Activity>(activity);
        }

        /// <summary>
        /// Essentials hands permission results to its pending permission requests; the app makes
        /// none through Essentials, so there is nothing to complete.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }
    }

    /// <summary>
    /// Facts about the app from the platform.
    /// </summary>
    public static class AppInfo
    {
        public static string PackageName
        {
            get { return Platform.AppContext.PackageName; }
        }

        /// <summary>
        /// The manifest's versionName, through the package manager.
        /// </summary>
        public static string VersionString
        {
            get { return Platform.AppContext.PackageManager.GetPackageInfo(PackageName, 0).VersionName; }
        }
    }

    /// <summary>
    /// Opens the dialer with a number: an ACTION_DIAL intent with a tel: URI, handed to another app.
    /// </summary>
    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                throw new ArgumentNullException(nameof(number));
            }
            Intent dialIntent = new Intent("android.intent.action.DIAL", Android.Net.Uri.Parse("tel:" + number));
            dialIntent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
            Platform.AppContext.StartActivity(dialIntent);
        }
    }
}
