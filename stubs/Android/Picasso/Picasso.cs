// Stand-in for Square.Picasso: loads an image URL over HTTP into an ImageView, showing the
// placeholder while loading and the error drawable on failure. Every load is recorded.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using Android.Graphics;
using Android.Widget;
using Android.OS;

namespace Square.Picasso
{
    /// <summary>
    /// Java enum NetworkPolicy: NoCache skips the disk cache on read, NoStore on write, Offline
    /// reads only from it.
    /// </summary>
    public sealed class NetworkPolicy : Java.Lang.Object
    {
        public static readonly NetworkPolicy NoCache = new NetworkPolicy("NO_CACHE");
        public static readonly NetworkPolicy NoStore = new NetworkPolicy("NO_STORE");
        public static readonly NetworkPolicy Offline = new NetworkPolicy("OFFLINE");

        private readonly string name;

        private NetworkPolicy(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }

    /// <summary>
    /// Java enum MemoryPolicy: NoCache skips the memory cache on read, NoStore on write.
    /// </summary>
    public sealed class MemoryPolicy : Java.Lang.Object
    {
        public static readonly MemoryPolicy NoCache = new MemoryPolicy("NO_CACHE");
        public static readonly MemoryPolicy NoStore = new MemoryPolicy("NO_STORE");

        private readonly string name;

        private MemoryPolicy(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }

    /// <summary>
    /// The image loader. Results are applied on the UI thread; a newer request for the same
    /// ImageView cancels the older one. Decoded bitmaps are kept in a memory cache by URL and size.
    /// </summary>
    public class Picasso : Java.Lang.Object
    {
        /// <summary>
        /// Stand-in only: one request made with Into.
        /// </summary>
        public sealed class ImageLoad
        {
            public string Url { get; internal set; }
            public ImageView Target { get; internal set; }
            /// <summary>"loading", "loaded", "failed" or "cancelled".</summary>
            public string State { get; internal set; }
            public int PlaceholderResId { get; internal set; }
            public int ErrorResId { get; internal set; }
            public Bitmap Bitmap { get; internal set; }
            public bool FromMemoryCache { get; internal set; }
            public Exception Error { get; internal set; }

            public override string ToString()
            {
                switch (State)
                {
                    case "loaded":
                        return $"{Url} loaded {Bitmap.Width}x{Bitmap.Height}{(FromMemoryCache ? " (memory)" : "")}";
                    case "failed":
                        return $"{Url} failed ({Error?.Message}), error drawable 0x{ErrorResId:x}";
                    case "loading":
                        return $"{Url} loading, placeholder 0x{PlaceholderResId:x}";
                    default:
                        return $"{Url} {State}";
                }
            }
        }

        private static readonly Picasso Singleton = new Picasso();
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        private static readonly List<ImageLoad> LoadList = new List<ImageLoad>();
        private static readonly ConditionalWeakTable<ImageView, ImageLoad> Current = new ConditionalWeakTable<ImageView, ImageLoad>();
        /// <summary>
        /// This cache has no size limit and never evicts an entry, unlike Picasso's memory cache,
        /// which is a size-bounded LRU cache.
        /// </summary>
        private static readonly Dictionary<string, Bitmap> MemoryCache = new Dictionary<string, Bitmap>();
        private static int pending;

        public static Picasso Get()
        {
            return Singleton;
        }

        /// <summary>
        /// Stand-in only: every request so far, oldest first.
        /// </summary>
        public static IReadOnlyList<ImageLoad> Loads
        {
            get
            {
                lock (LoadList)
                {
                    return LoadList.ToList();
                }
            }
        }

        /// <summary>
        /// Stand-in only: requests whose download has not finished.
        /// </summary>
        public static int PendingCount
        {
            get { return System.Threading.Volatile.Read(ref pending); }
        }

        /// <summary>
        /// An empty or blank path throws; null loads nothing (Into shows the placeholder).
        /// </summary>
        public RequestCreator Load(string path)
        {
            if (path != null && path.Trim().Length == 0)
            {
                throw new ArgumentException("Path must not be empty.");
            }
            return new RequestCreator(path);
        }

        public void CancelRequest(ImageView view)
        {
            lock (LoadList)
            {
                if (Current.TryGetValue(view, out ImageLoad load))
                {
                    Current.Remove(view);
                    if (load.State == "loading")
                    {
                        load.State = "cancelled";
                    }
                }
            }
        }

        internal void Start(RequestCreator request, ImageView target)
        {
            CancelRequest(target);
            ImageLoad load = new ImageLoad
            {
                Url = request.Path,
                Target = target,
                State = "loading",
                PlaceholderResId = request.PlaceholderResId,
                ErrorResId = request.ErrorResId
            };
            if (request.Path == null)
            {
                load.State = "cancelled";
                Record(load, false);
                ShowPlaceholder(request, target);
                return;
            }
            string key = request.Path + (request.TargetWidth > 0 || request.TargetHeight > 0 ? $"\nresize:{request.TargetWidth}x{request.TargetHeight}" : "");
            Bitmap cached = null;
            if (!request.MemoryPolicies.Contains(MemoryPolicy.NoCache))
            {
                lock (MemoryCache)
                {
                    MemoryCache.TryGetValue(key, out cached);
                }
            }
            if (cached != null)
            {
                load.State = "loaded";
                load.Bitmap = cached;
                load.FromMemoryCache = true;
                Record(load, false);
                target.SetImageBitmap(cached);
                return;
            }
            Record(load, true);
            ShowPlaceholder(request, target);
            System.Threading.Interlocked.Increment(ref pending);
            System.Threading.Tasks.Task.Run(async () =>
            {
                Bitmap bitmap = null;
                Exception error = null;
                try
                {
                    using (HttpResponseMessage response = await Http.GetAsync(request.Path).ConfigureAwait(false))
                    {
                        response.EnsureSuccessStatusCode();
                        byte[] data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        bitmap = BitmapFactory.DecodeByteArray(data, 0, data.Length);
                        if (bitmap == null)
                        {
                            throw new InvalidOperationException("Failed to decode stream.");
                        }
                        bitmap.Source = request.Path;
                        if (request.TargetWidth > 0 || request.TargetHeight > 0)
                        {
                            // A zero side keeps the aspect ratio.
                            int width = request.TargetWidth > 0 ? request.TargetWidth : Math.Max(1, bitmap.Width * request.TargetHeight / bitmap.Height);
                            int height = request.TargetHeight > 0 ? request.TargetHeight : Math.Max(1, bitmap.Height * request.TargetWidth / bitmap.Width);
                            bitmap = Bitmap.CreateScaledBitmap(bitmap, width, height, true);
                        }
                    }
                    if (!request.MemoryPolicies.Contains(MemoryPolicy.NoStore))
                    {
                        lock (MemoryCache)
                        {
                            MemoryCache[key] = bitmap;
                        }
                    }
                }
                catch (Exception e)
                {
                    error = e;
                }
                UiThread.Post(() =>
                {
                    try
                    {
                        Complete(load, bitmap, error);
                    }
                    finally
                    {
                        System.Threading.Interlocked.Decrement(ref pending);
                    }
                });
            });
        }

        /// <summary>
        /// Applies a finished download unless a newer request took the ImageView meanwhile.
        /// </summary>
        private static void Complete(ImageLoad load, Bitmap bitmap, Exception error)
        {
            lock (LoadList)
            {
                if (!Current.TryGetValue(load.Target, out ImageLoad current) || current != load)
                {
                    return;
                }
                Current.Remove(load.Target);
                load.State = error == null ? "loaded" : "failed";
                load.Bitmap = bitmap;
                load.Error = error;
            }
            if (error == null)
            {
                load.Target.SetImageBitmap(bitmap);
            }
            else if (load.ErrorResId != 0)
            {
                load.Target.SetImageResource(load.ErrorResId);
            }
        }

        private static void Record(ImageLoad load, bool inFlight)
        {
            lock (LoadList)
            {
                LoadList.Add(load);
                if (inFlight)
                {
                    Current.AddOrUpdate(load.Target, load);
                }
            }
        }

        private static void ShowPlaceholder(RequestCreator request, ImageView target)
        {
            if (request.PlaceholderResId != 0)
            {
                target.SetImageResource(request.PlaceholderResId);
            }
        }
    }

    /// <summary>
    /// One image request, configured fluently and started with Into.
    /// </summary>
    public class RequestCreator : Java.Lang.Object
    {
        internal RequestCreator(string path)
        {
            Path = path;
        }

        internal string Path { get; }
        internal int PlaceholderResId { get; private set; }
        internal int ErrorResId { get; private set; }
        internal int TargetWidth { get; private set; }
        internal int TargetHeight { get; private set; }
        internal List<NetworkPolicy> NetworkPolicies { get; } = new List<NetworkPolicy>();
        internal List<MemoryPolicy> MemoryPolicies { get; } = new List<MemoryPolicy>();

        public RequestCreator Placeholder(int placeholderResId)
        {
            if (placeholderResId == 0)
            {
                throw new ArgumentException("Placeholder image resource invalid.");
            }
            PlaceholderResId = placeholderResId;
            return this;
        }

        public RequestCreator Error(int errorResId)
        {
            if (errorResId == 0)
            {
                throw new ArgumentException("Error image resource invalid.");
            }
            ErrorResId = errorResId;
            return this;
        }

        /// <summary>
        /// These policies are only recorded and Start never reads them, and there is no disk cache,
        /// so Offline still downloads over HTTP; real Picasso serves an Offline request only from
        /// its disk cache.
        /// </summary>
        public RequestCreator NetworkPolicy(NetworkPolicy policy, params NetworkPolicy[] additional)
        {
            NetworkPolicies.Add(policy);
            NetworkPolicies.AddRange(additional);
            return this;
        }

        public RequestCreator MemoryPolicy(MemoryPolicy policy, params MemoryPolicy[] additional)
        {
            MemoryPolicies.Add(policy);
            MemoryPolicies.AddRange(additional);
            return this;
        }

        public RequestCreator Resize(int targetWidth, int targetHeight)
        {
            if (targetWidth < 0 || targetHeight < 0 || (targetWidth == 0 && targetHeight == 0))
            {
                throw new ArgumentException("Width and height must be positive number.");
            }
            TargetWidth = targetWidth;
            TargetHeight = targetHeight;
            return this;
        }

        /// <summary>
        /// This stub does not check the calling thread; Picasso's into throws IllegalStateException
        /// when it is called off the main thread.
        /// </summary>
        public void Into(ImageView target)
        {
            if (target == null)
            {
                throw new ArgumentException("Target must not be null.");
            }
            Picasso.Get().Start(this, target);
        }
    }
}
