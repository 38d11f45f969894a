// Stand-in for AndroidX Core: ResourcesCompat (AndroidX.Core.Content.Resources) and
// NotificationManagerCompat (AndroidX.Core.App).
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace AndroidX.Core.Content.Resources
{
    /// <summary>
    /// Resource helpers that work on every API level.
    /// </summary>
    public sealed class ResourcesCompat : Java.Lang.Object
    {
        /// <summary>
        /// The drawable with this id: a BitmapDrawable of the image file's size.
        /// </summary>
        public static Drawable GetDrawable(Android.Content.Res.Resources res, int id, Android.Content.Res.Resources.Theme theme)
        {
            return new BitmapDrawable(res, BitmapFactory.DecodeResource(res, id));
        }
    }
}

namespace AndroidX.Core.App
{
    /// <summary>
    /// Notification facts of the app, read from the platform's NotificationManager.
    /// </summary>
    public sealed class NotificationManagerCompat : Java.Lang.Object
    {
        private readonly Context context;

        private NotificationManagerCompat(Context context)
        {
            this.context = context;
        }

        public static NotificationManagerCompat From(Context context)
        {
            return new NotificationManagerCompat(context);
        }

        public bool AreNotificationsEnabled()
        {
            Android.App.NotificationManager manager = context.GetSystemService(Context.NotificationService) as Android.App.NotificationManager;
            return manager == null || manager.AreNotificationsEnabled();
        }
    }
}
