// Stand-in for Xamarin.Essentials: MainThread.
using System;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Runs actions on the app's UI thread (Android.OS.UiThread).
    /// </summary>
    public static class MainThread
    {
        public static bool IsMainThread
        {
            get { return Android.OS.UiThread.IsCurrent; }
        }

        /// <summary>
        /// Runs the action now when called on the UI thread, else posts it there.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
            {
                action();
            }
            else
            {
                Android.OS.UiThread.Post(action);
            }
        }
    }
}
