/*
 * UI tests for the settings screen, each starting from the home screen and reaching settings
 * through the drawer. They check the notification status label, the system-settings intent sent by
 * its row, the about screen's version and the terms page's URL. Every test shares one AppFixture
 * and device through the "App" collection. The notification test changes device state, so it
 * restores it in a finally block.
 */
using Android.App;
using Android.Content;
using Android.Webkit;
using Android.Widget;
using Xunit;

namespace TemplateApp.Tests
{
    /// <summary>
    /// xUnit runs test classes in the same collection one after another, so these tests never race
    /// other classes on the shared device.
    /// </summary>
    [Collection("App")]
    public class SettingsTests
    {
        readonly AppFixture app;

        public SettingsTests(AppFixture app)
        {
            this.app = app;
        }

        /// <summary>
        /// Works only from the home screen, which is why every test calls app.Home() first; picks
        /// entry 4 of the navigation drawer and fails at once unless SettingsActivity comes to the
        /// front.
        /// </summary>
        static void OpenSettings()
        {
            DeviceHost.Tap("ivBtnDrawerMenu");
            DeviceHost.Pick(DeviceHost.FindViewByIdName("left_navigation_drawer"), 4);
            Assert.IsType<SettingsActivity>(DeviceHost.FrontActivity);
        }

        static string NotificationStatus()
        {
            return ((TextView)DeviceHost.FindViewByIdName("NotificationStatus")).Text;
        }

        [Fact]
        public void SettingsShowsTheNotificationStateChangeOpensTheAppsSystemSettingsAndReturnRefreshes()
        {
            app.Home();
            try
            {
                OpenSettings();
                Assert.Equal("ON", NotificationStatus());
                // Recording the count first lets Skip(intents).Single() look only at intents
                // raised by the tap; it fails if the tap sent none or more than one.
                int intents = DeviceHost.ExternalIntents.Count;

                DeviceHost.Tap("NotificationSettings");
                // Switching notifications off after the tap stands for the user turning them off
                // in the system screen before coming back.
                DeviceHost.NotificationsEnabled = false;

                Intent intent = DeviceHost.ExternalIntents.Skip(intents).Single();
                Assert.Equal(("android.settings.APPLICATION_DETAILS_SETTINGS", "package:com.example.templateapp"), (intent.Action, intent.DataString));
                // Leaving for About and coming back makes SettingsActivity read the notification
                // state again, so the label must now show OFF.
                DeviceHost.Tap("AboutSettings");
                DeviceHost.Back();
                Assert.IsType<SettingsActivity>(DeviceHost.FrontActivity);
                Assert.Equal("OFF", NotificationStatus());
            }
            finally
            {
                // Restored even on failure, because the opening assertion of the next run expects
                // ON.
                DeviceHost.NotificationsEnabled = true;
            }
        }

        [Fact]
        public void AboutShowsTheAppVersionFromTheManifest()
        {
            app.Home();
            OpenSettings();

            DeviceHost.Tap("AboutSettings");

            Assert.IsType<AboutActivity>(DeviceHost.FrontActivity);
            Assert.Equal("App Version: 1.0", ((TextView)DeviceHost.FindViewByIdName("activity_about_version")).Text);
        }

        [Fact]
        public void TermsLoadsTheConfiguredTermsUrl()
        {
            app.Home();
            OpenSettings();

            DeviceHost.Tap("TermsSettings");

            Assert.IsType<TermsActivity>(DeviceHost.FrontActivity);
            Assert.Equal("https://www.templatestores.example/terms.htm", ((WebView)DeviceHost.FindViewByIdName("PrivacyPolicy_WebView")).Url);
        }
    }
}
