// Stand-in for the Android platform: the attributes that declare activities and services in the manifest.
using System;
using Android.Content.PM;

namespace Android.App
{
    /// <summary>
    /// Declares an activity; MainLauncher marks the one the launcher starts.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Theme { get; set; }

        public string Icon { get; set; }

        public string Name { get; set; }

        public bool MainLauncher { get; set; }

        public bool NoHistory { get; set; }

        public bool Exported { get; set; }

        public Type ParentActivity { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }

        public LaunchMode LaunchMode { get; set; }

        public Android.Views.SoftInput WindowSoftInputMode { get; set; }
    }

    /// <summary>
    /// Declares a service.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }

        public bool Exported { get; set; }
    }

    /// <summary>
    /// Declares the intents a component answers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }

        public string[] Categories { get; set; }

        public string DataScheme { get; set; }
    }

    /// <summary>
    /// Launch modes of an activity.
    /// </summary>
    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3
    }

    /// <summary>
    /// A background service of the app.
    /// </summary>
    public class Service : Android.Content.ContextWrapper
    {
        public virtual void OnCreate()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual Android.OS.IBinder OnBind(Android.Content.Intent intent)
        {
            return null;
        }
    }

    /// <summary>
    /// The notification service: whether the user allows the app's notifications (a device setting),
    /// and the app's channels.
    /// </summary>
    public class NotificationManager : Java.Lang.Object
    {
        public bool AreNotificationsEnabled()
        {
            return DeviceHost.NotificationsEnabled;
        }

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            DeviceHost.NotificationChannels[channel.Id] = channel;
        }

        public NotificationChannel GetNotificationChannel(string channelId)
        {
            return DeviceHost.NotificationChannels.TryGetValue(channelId, out NotificationChannel channel) ? channel : null;
        }
    }

    /// <summary>
    /// A notification channel of the app.
    /// </summary>
    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }

        public string Name { get; }

        public NotificationImportance Importance { get; }

        public string Description { get; set; }
    }

    /// <summary>
    /// Importance of a notification channel.
    /// </summary>
    public enum NotificationImportance
    {
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
        Max = 5
    }
}
