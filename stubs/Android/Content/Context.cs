// Stand-in for the Android platform: Android.Content.Context and ContextWrapper.
using System;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    /// <summary>
    /// Access to the app's resources, package and services, and the way to start activities.
    /// </summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string NotificationService = "notification";
        public const string LocationService = "location";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";

        public virtual Resources Resources
        {
            get { return AppResources.Resources; }
        }

        public virtual Context ApplicationContext
        {
            get { return Application.Context; }
        }

        public virtual string PackageName
        {
            get { return AppResources.PackageName; }
        }

        public virtual ContentResolver ContentResolver
        {
            get { return ContentResolver.Instance; }
        }

        public virtual AssetManager Assets
        {
            get { return AssetManager.Instance; }
        }

        public virtual PackageManager PackageManager
        {
            get { return PackageManager.Instance; }
        }


        public virtual void StartActivity(Intent intent)
        {
            ActivityStack.Start(intent, this as Activity);
        }

        public virtual Android.Graphics.Drawables.Drawable GetDrawable(int id)
        {
            // No theme is passed, where Android's Context.getDrawable applies the context's own
            // theme.
            return AndroidX.Core.Content.Resources.ResourcesCompat.GetDrawable(Resources, id, null);
        }

        /// <summary>
        /// Any other name, LocationService included, gives null in this stub, unlike Android, which
        /// returns a LocationManager for "location".
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case ConnectivityService:
                    return new Android.Net.ConnectivityManager();
                case NotificationService:
                    return new NotificationManager();
                case LayoutInflaterService:
                    return Android.Views.LayoutInflater.From(this);
                case InputMethodService:
                    return new Android.Views.InputMethods.InputMethodManager();
                default:
                    return null;
            }
        }

        public virtual Permission CheckSelfPermission(string permission)
        {
            return DeviceHost.IsPermissionGranted(permission) ? Permission.Granted : Permission.Denied;
        }

        public virtual string GetString(int resId)
        {
            return AppResources.GetString(resId);
        }

    }

    /// <summary>
    /// A Context that hands everything to another (here: to the defaults).
    /// </summary>
    public class ContextWrapper : Context
    {
    }

    /// <summary>
    /// The content resolver; only passed on to Settings.Secure.
    /// </summary>
    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();
    }
}
