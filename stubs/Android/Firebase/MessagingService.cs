// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): the service base class that
// receives pushes and new tokens. The stand-in delivers none.
using System.Collections.Generic;

namespace Firebase.Messaging
{
    /// <summary>
    /// Base of the app's messaging service.
    /// </summary>
    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        public virtual void OnNewToken(string token)
        {
        }
    }

    /// <summary>
    /// A push message: its sender, data and notification part.
    /// </summary>
    public sealed class RemoteMessage : Java.Lang.Object
    {
        /// <summary>
        /// The notification part of a message.
        /// </summary>
        public sealed class Notification : Java.Lang.Object
        {
            public string Title { get; internal set; }

            public string Body { get; internal set; }
        }

        private readonly Notification notification;

        internal RemoteMessage(string from, IDictionary<string, string> data, Notification notification)
        {
            From = from;
            Data = data ?? new Dictionary<string, string>();
            this.notification = notification;
        }

        public string From { get; }

        public IDictionary<string, string> Data { get; }

        public Notification GetNotification()
        {
            return notification;
        }
    }
}
