using Android.OS;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using TemplateApp.Classes;
using TemplateApp.Utilities;

namespace TemplateApp
{
    /// <summary>
    /// Base screen for content that needs the web API. It shows the loading layout, awaits
    /// GetDataForActivity and then builds the screen with LoadActivityContent on the UI thread.
    /// Without a connection, or when the data cannot be fetched, it shows the no-internet dialog
    /// and runs the same cycle again once that dialog closes.
    /// </summary>
    public abstract class NeedsInternetActivity : PatronPointsActivity
    {
        /// <summary>
        /// Title the screen shows until its content sets another.
        /// </summary>
        protected abstract string PageTitle { get; }

        /// <summary>
        /// Layout shown while the data loads.
        /// </summary>
        protected virtual int LoadingLayoutResource => Resource.Layout.activity_loading;

        /// <summary>
        /// Fetches what the screen needs. It may continue off the UI thread, so it must not touch
        /// views.
        /// </summary>
        protected virtual Task GetDataForActivity()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Builds the screen. Always called on the UI thread, after GetDataForActivity.
        /// </summary>
        protected abstract void LoadActivityContent();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Title = PageTitle;

            LoadActivity();
        }

        /// <summary>
        /// Runs the whole cycle again: loading layout, data, content.
        /// </summary>
        protected virtual void RefreshButtonPressed(object sender, EventArgs e)
        {
            LoadActivity();
        }

        private async void LoadActivity()
        {
            SetContentView(LoadingLayoutResource);

            if (!StaticUtilities.CheckConnection(this))
            {
                ShowNoInternetDialog(RetryLoadActivity);
                return;
            }

            try
            {
                await GetDataForActivity();
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached)
                {
                    Console.WriteLine(ex);
                }

                // The data could not be fetched, so the screen is treated as offline and tries
                // again once the dialog closes.
                ShowNoInternetDialog(RetryLoadActivity);
                return;
            }

            RunOnUiThread(LoadActivityContent);
        }

        private void RetryLoadActivity(object sender, EventArgs e)
        {
            LoadActivity();
        }
    }
}
