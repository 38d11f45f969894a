// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): a push token for this install and
// topic subscriptions. No messages arrive.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Android.Gms.Tasks;

namespace Firebase.Messaging
{
    /// <summary>
    /// The app's messaging client. GetToken gives the same generated token for the life of the
    /// process; SubscribeToTopic records the topic.
    /// </summary>
    public class FirebaseMessaging : Java.Lang.Object
    {
        private static readonly Regex TopicName = new Regex("^[a-zA-Z0-9-_.~%]{1,900}$");
        private readonly HashSet<string> topics = new HashSet<string>();
        private string token;

        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        public bool AutoInitEnabled { get; set; } = true;

        /// <summary>
        /// Stand-in only: the topics this install is subscribed to.
        /// </summary>
        public IReadOnlyCollection<string> Topics
        {
            get
            {
                lock (topics)
                {
                    return new List<string>(topics);
                }
            }
        }

        /// <summary>
        /// A task whose result is the token (its string form, and its getToken method). The
        /// first token needs the network (offline the task fails with SERVICE_NOT_AVAILABLE);
        /// after that it is kept.
        /// </summary>
        public Task GetToken()
        {
            lock (topics)
            {
                if (token == null && !Android.App.DeviceHost.NetworkAvailable)
                {
                    return Task.FromException(new System.IO.IOException("SERVICE_NOT_AVAILABLE"));
                }
                token ??= NewToken();
                return Task.FromResult(new TokenResult(token));
            }
        }

        public Task DeleteToken()
        {
            lock (topics)
            {
                token = null;
            }
            return Task.FromResult(null);
        }

        /// <summary>
        /// Subscribes to a topic ("/topics/" prefix allowed); a name outside
        /// [a-zA-Z0-9-_.~%]{1,900} fails the task.
        /// </summary>
        public Task SubscribeToTopic(string topic)
        {
            string name = Normalize(topic);
            if (name == null)
            {
                return Task.FromException(new ArgumentException($"Invalid topic name: {topic} does not match the allowed format [a-zA-Z0-9-_.~%]{{1,900}}."));
            }
            lock (topics)
            {
                topics.Add(name);
            }
            return Task.FromResult(null);
        }

        public Task UnsubscribeFromTopic(string topic)
        {
            string name = Normalize(topic);
            if (name == null)
            {
                return Task.FromException(new ArgumentException($"Invalid topic name: {topic} does not match the allowed format [a-zA-Z0-9-_.~%]{{1,900}}."));
            }
            lock (topics)
            {
                topics.Remove(name);
            }
            return Task.FromResult(null);
        }

        private static string Normalize(string topic)
        {
            if (topic != null && topic.StartsWith("/topics/", StringComparison.Ordinal))
            {
                topic = topic.Substring("/topics/".Length);
            }
            return topic != null && TopicName.IsMatch(topic) ? topic : null;
        }

        /// <summary>
        /// A token shaped like FCM's: an install id, ":APA91b" and a random tail.
        /// </summary>
        private static string NewToken()
        {
            return Random(22) + ":APA91b" + Random(134);
        }

        private static string Random(int length)
        {
            const string alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-_";
            char[] chars = new char[length];
            for (int i = 0; i < length; i++)
            {
                chars[i] = alphabet[RandomNumberGenerator.GetInt32(alphabet.Length)];
            }
            return new string(chars);
        }

        /// <summary>
        /// The token as the task's result: its string form is the token, and GetToken returns it.
        /// </summary>
        private sealed class TokenResult : Java.Lang.Object
        {
            private readonly string token;

            internal TokenResult(string token)
            {
                this.token = token;
            }

            public string GetToken()
            {
                return token;
            }

            public override string ToString()
            {
                return token;
            }
        }
    }
}
