using System;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using TemplateApp.Utilities;
using TemplateApp.SqliteRepositories;
using TemplateApp.Models;




namespace TemplateApp
{
    /// <summary>
    /// Runs one endless refresh loop for the whole process; subscribers return Tasks so each
    /// refresh can be awaited before the next delay starts.
    /// </summary>
    public static class AutoRefresh
    {
        /// <summary>
        /// Thirty seconds, counted from the end of one refresh pass to the start of the next, so a
        /// slow pass pushes later ones back.
        /// </summary>
        static readonly int MILLISECONDS_BETWEEN_REFRESHES = 30000;
        private static Task RefreshTask;

        /// <summary>
        /// A multicast delegate returning Task gives only the last subscriber's Task, so each
        /// event is raised through its invocation list and every subscriber's Task is awaited.
        /// </summary>
        public delegate Task RefreshEventHandler();
        public static event RefreshEventHandler OnRefreshData;
        /// <summary>
        /// Raised after OnRefreshData in the same pass, so screens can redraw from data that was
        /// just loaded.
        /// </summary>
        public static event RefreshEventHandler OnRefresh;

        private static bool ShouldPerformRefresh()
        {
            return true;
        }

        /// <summary>
        /// Adds the five loaders and starts the loop once per process; a later call (home created
        /// again) finds the loop running and does nothing.
        /// </summary>
        public static void Start()
        {
            if (RefreshTask != null)
            {
                return;
            }

            // Set events
            OnRefreshData += DataLoader.LoadPointsBalance;
            OnRefreshData += DataLoader.LoadConfigAttributes;
            OnRefreshData += DataLoader.LoadNewMessages;
            OnRefreshData += DataLoader.LoadCoupons;
            OnRefreshData += DataLoader.LoadDeals;
            // The Task is kept but never awaited. Exceptions inside the loop are caught there
            // instead.
            RefreshTask = AutoRefreshTask();
        }

        private static async Task AutoRefreshTask()
        {
            while (true)
            {
                try
                {
                    if (ShouldPerformRefresh())
                    {
                        // A null check is needed because raising an event with no subscribers
                        // would throw.
                        if (OnRefreshData != null)
                        {
                            // A loader that fails is logged here, so OnRefresh still runs for the
                            // data the other loaders brought in.
                            try
                            {
                                await Task.WhenAll(OnRefreshData.GetInvocationList().Cast<RefreshEventHandler>().Select(handler => handler()));
                            } catch (Exception e)
                            {
                                if (System.Diagnostics.Debugger.IsAttached)
                                {
                                    System.Console.WriteLine(e);
                                }
                            }
                            GC.Collect();
                        }
                        if (OnRefresh != null)
                        {
                            await Task.WhenAll(OnRefresh.GetInvocationList().Cast<RefreshEventHandler>().Select(handler => handler()));
                            GC.Collect();
                        }
                    }
                } catch (Exception e)
                {
                    if (System.Diagnostics.Debugger.IsAttached)
                    {
                        System.Console.WriteLine(e);
                    }
                }
                // ConfigureAwait(false) lets later passes resume on a pool thread, so handlers
                // must not touch views directly.
                await Task.Delay(MILLISECONDS_BETWEEN_REFRESHES).ConfigureAwait(false);
            }
        }
        

    }
}
