// Stand-in for the Android platform: the activity stack (one task) and the intents handed to other apps.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Android.App
{
    /// <summary>
    /// The app's one task: starting, resuming, pausing, stopping and destroying activities as
    /// Android does, with the flags ClearTop, SingleTop, NewTask (+ClearTask) and NoHistory.
    /// Starting and finishing are posted to the UI thread, as on Android.
    /// </summary>
    internal static class ActivityStack
    {
        private static readonly List<Activity> stack = new List<Activity>();

        /// <summary>The activities, bottom first.</summary>
        public static IReadOnlyList<Activity> Activities
        {
            get
            {
                lock (stack)
                {
                    return stack.ToList();
                }
            }
        }

        /// <summary>The activity in front (not finishing), or null.</summary>
        public static Activity Top
        {
            get
            {
                lock (stack)
                {
                    return stack.LastOrDefault(a => !a.IsFinishing);
                }
            }
        }

        public static void Start(Intent intent, Activity from)
        {
            if (intent == null)
            {
                throw new ArgumentNullException(nameof(intent));
            }
            if (intent.Component == null)
            {
                // An action for another app (browser, dialer, maps, market, settings): recorded.
                DeviceHost.RecordExternalIntent(intent);
                return;
            }
            if (!typeof(Activity).IsAssignableFrom(intent.Component))
            {
                throw new ActivityNotFoundException("Unable to find explicit activity class " + intent.Component.FullName);
            }
            UiThread.Post(() => Launch(new Intent(intent)));
        }

        private static void Launch(Intent intent)
        {
            Type type = intent.Component;
            // Only the intent flags choose the launch behaviour; a launchMode declared for the
            // activity is not applied, as it would be on Android.
            ActivityFlags flags = intent.Flags;
            Activity top = Top;
            var removed = new List<Activity>();

            if ((flags & ActivityFlags.NewTask) != 0 && (flags & ActivityFlags.ClearTask) != 0)
            {
                lock (stack)
                {
                    removed.AddRange(stack);
                }
            }
            else if ((flags & ActivityFlags.ClearTop) != 0)
            {
                Activity existing;
                lock (stack)
                {
                    existing = stack.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
                }
                if (existing != null)
                {
                    lock (stack)
                    {
                        removed.AddRange(stack.Skip(stack.IndexOf(existing) + 1));
                    }
                    if ((flags & ActivityFlags.SingleTop) != 0)
                    {
                        // The existing instance stays, gets the intent and comes back to the front;
                        // the activities above it are then stopped and destroyed.
                        Pause(top);
                        existing.PerformNewIntent(intent);
                        Destroy(removed, existing);
                        return;
                    }
                    removed.Add(existing);
                }
            }
            else if ((flags & ActivityFlags.SingleTop) != 0 && top != null && top.GetType() == type)
            {
                Pause(top);
                top.PerformNewIntent(intent);
                Resume(top);
                return;
            }

            if (top != null)
            {
                Pause(top);
            }
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            activity.Title = System.Reflection.CustomAttributeExtensions.GetCustomAttribute<ActivityAttribute>(type)?.Label;
            activity.NoHistory = (flags & ActivityFlags.NoHistory) != 0;
            lock (stack)
            {
                foreach (Activity old in removed)
                {
                    stack.Remove(old);
                }
                stack.Add(activity);
            }
            activity.State = ActivityState.Created;
            // Saved state is always null in this stub, whereas Android passes the bundle saved
            // before the activity was recreated.
            activity.PerformCreate(null);
            if (!activity.IsFinishing)
            {
                activity.State = ActivityState.Started;
                activity.PerformStart();
                Resume(activity);
            }
            if (top != null && !removed.Contains(top))
            {
                Stop(top);
                if (top.NoHistory && !top.IsFinishing)
                {
                    top.IsFinishing = true;
                    lock (stack)
                    {
                        stack.Remove(top);
                    }
                    DestroyOne(top);
                }
            }
            foreach (Activity old in Enumerable.Reverse(removed))
            {
                old.IsFinishing = true;
                if (old.State == ActivityState.Resumed)
                {
                    Pause(old);
                }
                Stop(old);
                DestroyOne(old);
            }
            if (activity.IsFinishing)
            {
                Finish(activity);
            }
        }

        /// <summary>Takes the activities off the stack, brings newTop back, then stops and destroys them (the top one first).</summary>
        private static void Destroy(List<Activity> activities, Activity newTop)
        {
            lock (stack)
            {
                foreach (Activity old in activities)
                {
                    stack.Remove(old);
                }
            }
            BringBack(newTop);
            foreach (Activity old in Enumerable.Reverse(activities))
            {
                old.IsFinishing = true;
                if (old.State == ActivityState.Resumed)
                {
                    Pause(old);
                }
                Stop(old);
                DestroyOne(old);
            }
        }

        public static void Finish(Activity activity)
        {
            UiThread.Post(() => FinishNow(activity));
        }

        public static void FinishAll()
        {
            foreach (Activity activity in Activities)
            {
                activity.IsFinishing = true;
                Finish(activity);
            }
        }

        private static void FinishNow(Activity activity)
        {
            if (activity.State == ActivityState.Destroyed)
            {
                return;
            }
            activity.IsFinishing = true;
            bool wasTop;
            lock (stack)
            {
                wasTop = stack.LastOrDefault() == activity;
                stack.Remove(activity);
            }
            if (activity.State == ActivityState.Resumed)
            {
                Pause(activity);
            }
            if (wasTop)
            {
                Activity below = Top;
                if (below != null)
                {
                    BringBack(below);
                }
            }
            Stop(activity);
            DestroyOne(activity);
            DeviceHost.DismissDialogsOf(activity);
        }

        private static void BringBack(Activity activity)
        {
            if (activity.State == ActivityState.Stopped)
            {
                activity.PerformRestart();
                activity.State = ActivityState.Started;
                activity.PerformStart();
                RedrawAll(activity.Window.DecorView);
            }
            Resume(activity);
        }

        private static void RedrawAll(Android.Views.View view)
        {
            view.DrawRequested = true;
            if (view is Android.Views.ViewGroup group)
            {
                foreach (Android.Views.View child in group.Children)
                {
                    RedrawAll(child);
                }
            }
        }

        private static void Resume(Activity activity)
        {
            activity.State = ActivityState.Resumed;
            activity.PerformResume();
        }

        private static void Pause(Activity activity)
        {
            if (activity != null && activity.State == ActivityState.Resumed)
            {
                activity.State = ActivityState.Paused;
                activity.PerformPause();
            }
        }

        private static void Stop(Activity activity)
        {
            if (activity.State == ActivityState.Paused || activity.State == ActivityState.Started)
            {
                activity.State = ActivityState.Stopped;
                activity.PerformStop();
            }
        }

        private static void DestroyOne(Activity activity)
        {
            if (activity.State == ActivityState.Destroyed)
            {
                return;
            }
            activity.State = ActivityState.Destroyed;
            activity.IsDestroyed = true;
            activity.PerformDestroy();
        }

        /// <summary>Destroys every activity at once (a new app start).</summary>
        public static void Reset()
        {
            List<Activity> all;
            lock (stack)
            {
                all = stack.ToList();
                stack.Clear();
            }
            foreach (Activity activity in Enumerable.Reverse(all))
            {
                activity.IsFinishing = true;
                Pause(activity);
                Stop(activity);
                DestroyOne(activity);
            }
        }
    }
}

namespace Android.Content
{
    /// <summary>
    /// No activity can handle the intent.
    /// </summary>
    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message)
            : base(message)
        {
        }
    }
}
