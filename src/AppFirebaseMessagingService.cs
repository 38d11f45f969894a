using Android.App;
using Firebase.Messaging;
using System;
using System.Diagnostics;
using TemplateApp.Utilities;

namespace TemplateApp
{
    /// <summary>
    /// Push messaging service of the app. The device is subscribed to the account's topic, the
    /// same topic the device registration sends to the server.
    /// </summary>
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class AppFirebaseMessagingService : FirebaseMessagingService
    {
        /// <summary>
        /// Runs after every config load. Without a topic nothing is subscribed, and a failure is
        /// only logged, so the next config load tries again.
        /// </summary>
        public static void TrySubscribeToTopic()
        {
            try
            {
                if (!string.IsNullOrEmpty(LoadedData.TopicBase))
                {
                    FirebaseMessaging.Instance.SubscribeToTopic(LoadedData.TopicBase);
                }
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached)
                {
                    Console.WriteLine(ex);
                }
            }
        }
    }
}
