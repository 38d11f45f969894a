// Stand-in for the Android platform: Android.OS.Bundle and Build.
using System;
using System.Collections.Generic;

namespace Android.OS
{
    /// <summary>
    /// A map of string keys to values, carried by intents.
    /// </summary>
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Bundle()
        {
        }

        public Bundle(Bundle other)
        {
            PutAll(other);
        }

        public int Size()
        {
            return values.Count;
        }

        public bool IsEmpty
        {
            get { return values.Count == 0; }
        }

        public bool ContainsKey(string key)
        {
            return values.ContainsKey(key);
        }

        public ICollection<string> KeySet()
        {
            return new List<string>(values.Keys);
        }

        public void PutAll(Bundle other)
        {
            if (other == null)
            {
                return;
            }
            foreach (var pair in other.values)
            {
                values[pair.Key] = pair.Value;
            }
        }

        public void PutString(string key, string value)
        {
            values[key] = value;
        }

        public void PutInt(string key, int value)
        {
            values[key] = value;
        }

        public void PutBoolean(string key, bool value)
        {
            values[key] = value;
        }

        public void PutLong(string key, long value)
        {
            values[key] = value;
        }

        public string GetString(string key)
        {
            // A value that is not a string gives its ToString here; Android's getString gives null
            // for it.
            return values.TryGetValue(key, out object value) ? value as string ?? value?.ToString() : null;
        }

        public string GetString(string key, string defaultValue)
        {
            return GetString(key) ?? defaultValue;
        }

        public int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out object value) && value is int i ? i : defaultValue;
        }

        public bool GetBoolean(string key, bool defaultValue = false)
        {
            return values.TryGetValue(key, out object value) && value is bool b ? b : defaultValue;
        }

        public long GetLong(string key, long defaultValue = 0)
        {
            return values.TryGetValue(key, out object value) && value is long l ? l : defaultValue;
        }

        public Java.Lang.Object Get(string key)
        {
            return values.TryGetValue(key, out object value) ? Java.Lang.Object.FromValue(value) : null;
        }

        public void Remove(string key)
        {
            values.Remove(key);
        }

        public override string ToString()
        {
            return "Bundle[" + string.Join(", ", values) + "]";
        }
    }

    /// <summary>
    /// Facts about the device build.
    /// </summary>
    public static class Build
    {
        public static string Serial { get; internal set; } = "unknown";

        /// <summary>
        /// Fixed values here, like VERSION below; on Android, Build reports the running device.
        /// </summary>
        public static string Model { get; } = "Stand-in Phone";

        public static string Manufacturer { get; } = "Stand-in";

        /// <summary>Version of the platform.</summary>
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get; } = BuildVersionCodes.Q;

            public static string Release { get; } = "10";
        }
    }

    /// <summary>
    /// Platform API levels.
    /// </summary>
    public enum BuildVersionCodes
    {
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26,
        P = 28,
        Q = 29,
        R = 30
    }
}

namespace Android.OS
{
    /// <summary>
    /// A handle to a window (only passed to the keyboard).
    /// </summary>
    public interface IBinder
    {
    }
}
