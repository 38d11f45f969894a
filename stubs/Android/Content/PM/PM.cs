// Stand-in for the Android platform: Android.Content.PM (package manager, permissions, orientation).
using System;
using Android.Content.Res;

namespace Android.Content.PM
{
    /// <summary>
    /// Answers for the app's own package, from its manifest.
    /// </summary>
    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            if (packageName != AppResources.PackageName)
            {
                throw new NameNotFoundException(packageName);
            }
            return new PackageInfo
            {
                PackageName = packageName,
                VersionName = AppResources.VersionName,
                VersionCode = AppResources.VersionCode,
                LongVersionCode = AppResources.VersionCode
            };
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            return GetPackageInfo(packageName, (int)flags);
        }

        /// <summary>Thrown for a package that is not installed.</summary>
        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name)
                : base(name)
            {
            }
        }
    }

    /// <summary>
    /// A package's name and version.
    /// </summary>
    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }

        public string VersionName { get; set; }

        public int VersionCode { get; set; }

        public long LongVersionCode { get; set; }
    }

    /// <summary>
    /// Flags of GetPackageInfo.
    /// </summary>
    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
        MetaData = 128
    }

    /// <summary>
    /// Result of a permission check.
    /// </summary>
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    /// <summary>
    /// Screen orientation of an activity.
    /// </summary>
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        User = 2,
        Behind = 3,
        Sensor = 4,
        Nosensor = 5,
        SensorLandscape = 6,
        SensorPortrait = 7,
        FullSensor = 10,
        Locked = 14
    }

    /// <summary>
    /// Configuration changes an activity handles itself.
    /// </summary>
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        Keyboard = 16,
        KeyboardHidden = 32,
        ScreenSize = 1024
    }
}
