// Stand-in for the Android platform: Android.Content.Res.Resources, Configuration and ColorStateList.
using System;
using Android.Util;

namespace Android.Content.Res
{
    /// <summary>
    /// The app's resources: the screen's metrics and configuration.
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public Configuration Configuration { get; } = new Configuration();

        public string GetString(int id)
        {
            return AppResources.GetString(id);
        }

        public string[] GetStringArray(int id)
        {
            return AppResources.GetStringArray(AppResources.NameOf(id));
        }

        public string GetResourceEntryName(int resid)
        {
            return AppResources.NameOf(resid);
        }

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            return AppResources.IdOf(defType, name);
        }

        /// <summary>
        /// A theme; only passed around as null.
        /// </summary>
        public class Theme : Java.Lang.Object
        {
        }
    }

    /// <summary>
    /// The device configuration: 360x640 dp in portrait.
    /// </summary>
    public class Configuration : Java.Lang.Object
    {
        public int ScreenWidthDp { get; set; } = 360;

        public int ScreenHeightDp { get; set; } = 640;

        public int SmallestScreenWidthDp { get; set; } = 360;

        public int DensityDpi { get; set; } = 480;

        public float FontScale { get; set; } = 1f;
    }
}
