/*
 * These xUnit tests drive the app's home screen and its first screens on a simulated device
 * (DeviceHost) against in-process server data (ServerHost.Data). They check home's planet menus,
 * moons, drawer, version popup and offline dialog. Helpers read the current home's PlanetMenu
 * views on the UI thread and touch the bitmaps and texts those views last drew. Tests share one
 * AppFixture, the server data, the network switch and the app's statics. For that reason each test
 * that changes them puts them back in a finally block or through WithServer, so the next test
 * again starts from the seed after calling app.Home().
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using SQLite;
using TemplateApp.Activities;
using TemplateApp.Controls;
using TemplateApp.Server;
using TemplateApp.SqliteRepositories;
using TemplateApp.Utilities;
using Xunit;

namespace TemplateApp.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time and hands each the same AppFixture,
    /// which these tests need because they all change one running app.
    /// </summary>
    [Collection("App")]
    public class HomeTests
    {
        /// <summary>
        /// The fixture xUnit injects, shared by every test in the "App" collection.
        /// </summary>
        readonly AppFixture app;

        public HomeTests(AppFixture app)
        {
            this.app = app;
        }

        /// <summary>
        /// Closes the app with back and opens it again from the launcher, as a user does; the
        /// process and its statics stay, as on Android.
        /// </summary>
        internal static void Relaunch(AppFixture app)
        {
            // The first Home makes sure Back is pressed on the home screen, so Back leaves the app
            // instead of closing some other screen; the second Home opens it again.
            app.Home();
            DeviceHost.Back();
            app.Home();
        }

        /// <summary>
        /// Changes the server's data, runs the test and puts the layout, stores and config back;
        /// with relaunch, opens the app again so home shows the seed's planets again.
        /// </summary>
        internal static void WithServer(AppFixture app, Action<ServerData> change, Action test, bool relaunch = true)
        {
            // Every read and write of the server data here locks the data object itself.
            ServerData data = ServerHost.Data;
            List<PlanetMoonRecord> layout;
            List<StoreRecord> stores;
            Dictionary<string, string> config;
            lock (data)
            {
                // Only the list references are kept, not copies, so the restore is right only when
                // change assigns new lists (as the callers here do with ToList) rather than
                // editing these lists in place.
                layout = data.PlanetLayout;
                stores = data.Stores;
                // Config is copied because callers change it by setting keys in place.
                config = new Dictionary<string, string>(data.Config);
                // change runs inside the lock, so no other code locking the data sees a half-made
                // edit.
                change(data);
            }
            try
            {
                // The test runs after the lock is released; the restore below runs even when an
                // assertion throws.
                test();
            }
            finally
            {
                lock (data)
                {
                    data.PlanetLayout = layout;
                    data.Stores = stores;
                    // Clearing and refilling keeps the same Config dictionary and drops keys that
                    // change added, such as "Moons Static".
                    data.Config.Clear();
                    foreach (var pair in config)
                    {
                        data.Config[pair.Key] = pair.Value;
                    }
                }
                // Turns the network back on in case the test switched it off.
                DeviceHost.SetNetwork(true);
                if (relaunch)
                {
                    Relaunch(app);
                }
            }
        }

        /// <summary>
        /// Reads the children of button_layout on the UI thread, in on-screen order, which the
        /// tests compare as type names; a child that is not a PlanetMenu would make the cast throw.
        /// </summary>
        static List<PlanetMenu> Planets()
        {
            return UiThread.Invoke(() =>
            {
                var layout = (ViewGroup)DeviceHost.FindViewByIdName("button_layout");
                return Enumerable.Range(0, layout.ChildCount).Select(i => (PlanetMenu)layout.GetChildAt(i)).ToList();
            });
        }

        /// <summary>
        /// Matches the exact runtime type, not subclasses; Single throws when home has none or more
        /// than one.
        /// </summary>
        static PlanetMenu Planet(Type type)
        {
            return Planets().Single(p => p.GetType() == type);
        }

        /// <summary>
        /// Returns the trimmed texts of the planet's last drawing; an empty list means it drew no
        /// moon titles, which the tests read as moons hidden.
        /// </summary>
        static List<string> DrawnTexts(View view)
        {
            return UiThread.Invoke(() => view.LastDrawing.Drawn.Where(d => d.Kind == "text").Select(d => d.Text.Trim()).ToList());
        }

        /// <summary>
        /// Touches the middle of a bitmap the planet drew: the planet itself (null), or the moon with that title.
        /// </summary>
        static void TouchPlanet(PlanetMenu planet, string moonTitle = null)
        {
            RectF box = UiThread.Invoke(() =>
            {
                // The planet's own bitmap is drawn first and moon i's bitmap at 1 + i. For
                // example, a moon found at index 3 touches bitmap 4. A title that is not found
                // gives FindIndex -1, so it touches the planet.
                int index = moonTitle == null ? 0 : 1 + Array.FindIndex(planet.moonButtons, m => m.Title == moonTitle);
                return planet.LastDrawing.Drawn.Where(d => d.Kind == "bitmap").ElementAt(index).Bounds;
            });
            // Touches the centre of the box; a box from 10 to 50 across is touched at 30.
            DeviceHost.Touch(planet, (box.Left + box.Right) / 2, (box.Top + box.Bottom) / 2);
        }

        static void ShowMoons(PlanetMenu planet, bool shown)
        {
            // Touches only when the first moon's hidden flag shows the opposite of the wanted
            // state; a planet without moons is never touched.
            if (planet.moonButtons.Length > 0 && planet.moonButtons[0].hidden == shown)
            {
                TouchPlanet(planet);
            }
        }

        static List<string> DrawerItems()
        {
            // Each view whose id name is "TextView" is a drawer item; the list is empty while the
            // drawer is closed.
            return DeviceHost.FindViewsByIdName("TextView").Select(v => ((TextView)v).Text).ToList();
        }

        [Fact]
        public void StartLoadsInTheBackgroundAndRegistersTheDevice()
        {
            app.Home();
            // A fresh install: the phone holds no device id, push token or install-message flag.
            string file = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), StaticUtilities.StaticSharedStorageName);
            // Without the Create flag, the database file must already exist.
            using (var db = new SQLiteConnection(file, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.SharedCache))
            {
                // Deleting these three keys makes the relaunch act as a first start on a new
                // install.
                db.Execute("DELETE FROM DeviceSpecs WHERE KeyName IN ('device_id', 'fcm_token', 'RegisteredForInstallMessages')");
            }
            PromotionRecord deal = null;
            try
            {
                Relaunch(app);

                Assert.IsType<MainActivity>(DeviceHost.FrontActivity);
                // Each of these values must have been written back by the start in the background.
                Assert.True(DeviceSpecRepository.TryGetDeviceSpecValue("device_id", out string deviceId));
                Assert.True(DeviceSpecRepository.TryGetDeviceSpecValue("fcm_token", out string token));
                Assert.Equal("TRUE", DeviceSpecRepository.ReadDeviceSpecByKeyName("RegisteredForInstallMessages").KeyValue);
                lock (ServerHost.Data)
                {
                    // The server keeps DeviceId as a non-string value, so it is compared as text;
                    // Single requires exactly one matching device.
                    DeviceRecord device = ServerHost.Data.Devices.Single(d => d.DeviceId.ToString() == deviceId);
                    Assert.Equal(DeviceHost.AndroidId, device.InternalId);
                    Assert.Equal(token, device.FcmToken);
                    Assert.Contains("templatestores_1", device.InstallTopics);
                    Assert.Contains(ServerHost.Data.Reports, r => r.SessionId == deviceId && r.Event == "Launched Mobile App" && r.Channel == "MOBILE APP ANDROID");
                }

                // Deals are loaded only by the refresh, which runs every 30 seconds.
                deal = ServerHost.Data.AddPromotion(new PromotionRecord { PromotionName = "Home test deal", PromoTitle = "Home test deal", StartDateTime = DateTime.Today.AddDays(-1), EndDateTime = DateTime.Today.AddDays(9) });
                // Waiting 31 seconds, longer than the 30-second period, lets at least one refresh
                // run.
                DeviceHost.Wait(31000);
                Assert.Contains(LoadedData.deals, d => d.PromoId == deal.PromoId);
            }
            finally
            {
                lock (ServerHost.Data)
                {
                    // Runs even when an assertion fails, so the deal does not stay on the server
                    // for later tests.
                    ServerHost.Data.Deals.Remove(deal);
                }
            }
        }

        [Fact]
        public void StartShowsHomeWithThePlanetMenus()
        {
            app.Home();

            Assert.IsType<MainActivity>(DeviceHost.FrontActivity);
            Assert.NotNull(DeviceHost.FindViewByIdName("button_layout"));
            // Clubs is left out because Points is there; the three link planets without a URL are left out.
            Assert.Equal(new[] { "LoyaltyPlanetMenu", "PointsPlanetMenu", "LocationsPlanetMenu", "PromotionsPlanetMenu", "CouponsPlanetMenu", "DeliPlanetMenu", "FeedbackPlanetMenu", "AgeRestrictedPlanetMenu", "DeliveryPlanetMenu", "CareersPlanetMenu" },
                Planets().Select(p => p.GetType().Name));
            // EndsWith allows text before the welcome line.
            Assert.EndsWith("Welcome to Template Stores rewards!", ((TextView)DeviceHost.FindViewByIdName("announcement_text")).Text);
        }

        [Fact]
        public void HomeFollowsTheLayoutsFlagsAndTheConfiguredLinks()
        {
            WithServer(app, data =>
            {
                // Drops the Points row and the feedback rows, gives promotions an unknown moon,
                // excludes deli from home and includes every other planet, then adds back a single
                // deleted feedback row.
                data.PlanetLayout = data.PlanetLayout
                    .Where(r => r.PlanetName != "Points" && r.PlanetName != "feedback")
                    .Select(r => new PlanetMoonRecord
                    {
                        PlanetName = r.PlanetName,
                        MoonName = r.PlanetName == "promotions" ? "Nothing known" : r.MoonName,
                        ExcludeFromHomeFlag = r.PlanetName == "deli" ? "Y" : "N",
                        DeletedFlag = r.DeletedFlag
                    })
                    .Append(new PlanetMoonRecord { PlanetName = "feedback", MoonName = "", DeletedFlag = "Y" })
                    .ToList();
                // With a URL set, the external link planet appears.
                data.Config["ExternalLink URL"] = "https://link.templatestores.example/";
                data.Config["Careers URL"] = "http:";
            }, () =>
            {
                // Home reads the layout when it starts, so the app is opened again after the
                // change.
                Relaunch(app);

                // Excluded (deli), no moon known (promotions) and a URL of 5 characters (careers) hide a
                // planet; Clubs shows without Points; feedback shows without moons.
                Assert.Equal(new[] { "LoyaltyPlanetMenu", "ClubsPlanetMenu", "LocationsPlanetMenu", "CouponsPlanetMenu", "AgeRestrictedPlanetMenu", "DeliveryPlanetMenu", "ExternalLinkPlanetMenu", "FeedbackPlanetMenu" },
                    Planets().Select(p => p.GetType().Name));
            });
        }

        [Fact]
        public void TouchingAPlanetTogglesItsMoonsAndAMoonOpensItsScreen()
        {
            app.Home();
            PlanetMenu loyalty = Planet(typeof(LoyaltyPlanetMenu));
            // Hides the moons whatever earlier tests left, so the first touch below shows them.
            ShowMoons(loyalty, false);
            Assert.Empty(DrawnTexts(loyalty));

            TouchPlanet(loyalty);
            Assert.Equal(new[] { "My Rewards Card", "Profile", "Transaction History", "Notifications" }, DrawnTexts(loyalty));
            // Notifications is the fourth moon, so this touches bitmap 4.
            TouchPlanet(loyalty, "Notifications");
            Assert.IsType<NotificationsActivity>(DeviceHost.FrontActivity);

            app.Home();
            // The moons were still shown on returning home, so this touch hides them again.
            TouchPlanet(loyalty);
            Assert.Empty(DrawnTexts(loyalty));
        }

        [Theory]
        [InlineData(typeof(LoyaltyPlanetMenu), "My Rewards Card", typeof(MyRewardsActivity), null)]
        [InlineData(typeof(LoyaltyPlanetMenu), "Profile", typeof(MyRewardsActivity), null)]
        [InlineData(typeof(PointsPlanetMenu), "Redeem", typeof(DealsCouponsActivity), "Daily Deals")]
        [InlineData(typeof(PointsPlanetMenu), "Transaction History", typeof(MyRewardsActivity), null)]
        [InlineData(typeof(PointsPlanetMenu), "Clubs", typeof(MyRewardsActivity), null)]
        [InlineData(typeof(LocationsPlanetMenu), "Locations", typeof(NearMeActivity), "list")]
        [InlineData(typeof(LocationsPlanetMenu), "Map", typeof(NearMeActivity), "map")]
        [InlineData(typeof(LocationsPlanetMenu), "Favorites", typeof(NearMeActivity), "favorites")]
        [InlineData(typeof(PromotionsPlanetMenu), "Daily Deals", typeof(DealsCouponsActivity), "Daily Deals")]
        [InlineData(typeof(PromotionsPlanetMenu), "In-Store Promos", typeof(DealsCouponsActivity), "In-Store Promos")]
        [InlineData(typeof(PromotionsPlanetMenu), "Coupons", typeof(DealsCouponsActivity), "Coupons")]
        [InlineData(typeof(CouponsPlanetMenu), "Car Wash Coupons", null, "https://carwash.templatestores.example/coupons")]
        [InlineData(typeof(CouponsPlanetMenu), "Fuel Rewards", null, "https://fuel.templatestores.example/rewards")]
        [InlineData(typeof(DeliPlanetMenu), "Hot", typeof(DeliHotColdCouponsActivity), "Deli Hot")]
        [InlineData(typeof(DeliPlanetMenu), "Cold", typeof(DeliHotColdCouponsActivity), "Deli Cold")]
        [InlineData(typeof(DeliPlanetMenu), "Deli Coupons", typeof(DeliHotColdCouponsActivity), "Deli Coupons")]
        [InlineData(typeof(FeedbackPlanetMenu), "Send Feedback", typeof(FeedbackActivity), null)]
        [InlineData(typeof(FeedbackPlanetMenu), null, typeof(FeedbackActivity), null)]
        [InlineData(typeof(DeliveryPlanetMenu), null, null, "https://delivery.templatestores.example/order")]
        [InlineData(typeof(CareersPlanetMenu), null, null, "https://careers.templatestores.example/jobs")]
        public void EachMoonAndPlanetActionOfTheSeedOpensItsScreen(Type planetType, string moonTitle, Type screen, string titleBodyOrUrl)
        {
            app.Home();
            PlanetMenu planet = Planet(planetType);
            // Counting the external intents first lets Skip pass over the ones earlier tests sent.
            int intents = DeviceHost.ExternalIntents.Count;
            // Moons are shown only for a moon touch; a planet action needs them hidden so the
            // touch hits the planet.
            ShowMoons(planet, moonTitle != null);

            TouchPlanet(planet, moonTitle);

            // A null screen means the touch opens a link outside the app, and home stays in front.
            if (screen == null)
            {
                Assert.IsType<MainActivity>(DeviceHost.FrontActivity);
                Assert.Equal(titleBodyOrUrl, DeviceHost.ExternalIntents.Skip(intents).Single().DataString);
            }
            else
            {
                Assert.IsType(screen, DeviceHost.FrontActivity);
                if (screen == typeof(NearMeActivity))
                {
                    // The map, list and favorites views share one activity, so the case checks its
                    // initialBody instead of its title.
                    Assert.Equal(titleBodyOrUrl, NearMeActivity.initialBody);
                }
                else if (titleBodyOrUrl != null)
                {
                    Assert.Equal(titleBodyOrUrl, DeviceHost.FrontActivity.Title);
                }
            }
            // Leaves home with this planet's moons hidden for the next case.
            app.Home();
            ShowMoons(planet, false);
            app.Home();
        }

        /// <summary>
        /// Touches a moon's drawn title in its middle, just above the baseline, on the letters.
        /// </summary>
        [Theory]
        [InlineData("Notifications", typeof(NotificationsActivity))]
        [InlineData("Profile", typeof(MyRewardsActivity))]
        public void TouchingAMoonsTitleOpensItsScreen(string moonTitle, Type screen)
        {
            app.Home();
            PlanetMenu planet = Planet(typeof(LoyaltyPlanetMenu));
            ShowMoons(planet, true);
            // Takes the first drawn text with the moon's title; its Y is the text baseline.
            Canvas.DrawnItem title = UiThread.Invoke(() => planet.LastDrawing.Drawn.First(d => d.Kind == "text" && d.Text.Trim() == moonTitle));

            DeviceHost.Touch(planet, (title.Bounds.Left + title.Bounds.Right) / 2, title.Y - 3);

            Assert.IsType(screen, DeviceHost.FrontActivity);
            app.Home();
            ShowMoons(planet, false);
        }

        [Fact]
        public void ClosingHomeTakesItsPointsMenuOffTheRefresh()
        {
            app.Home();
            PlanetMenu points = Planet(typeof(PointsPlanetMenu));
            // OnRefresh is a private static delegate of AutoRefresh, read by reflection.
            var handlers = typeof(AutoRefresh).GetField("OnRefresh", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            // Lists the objects that own each handler, or an empty list when no handler is
            // attached and the field is null.
            Func<List<object>> targets = () => ((Delegate)handlers.GetValue(null))?.GetInvocationList().Select(h => h.Target).ToList() ?? new List<object>();
            Assert.Contains(points, targets());

            Relaunch(app);

            // The old home's points menu must have been detached, and the new home's points menu
            // attached.
            Assert.DoesNotContain(points, targets());
            Assert.Contains(Planet(typeof(PointsPlanetMenu)), targets());
        }

        [Fact]
        public void StaticMoonsShowFromTheStartAndStayWhenThePlanetIsTouched()
        {
            // "Moons Static" set to "Y" makes moons part of the planet's normal drawing.
            WithServer(app, data => data.Config["Moons Static"] = "Y", () =>
            {
                Relaunch(app);
                PlanetMenu deli = Planet(typeof(DeliPlanetMenu));
                Assert.Equal(new[] { "Hot", "Cold", "Deli Coupons" }, DrawnTexts(deli));

                // Touching the planet must leave the static moons drawn.
                TouchPlanet(deli);

                Assert.Equal(new[] { "Hot", "Cold", "Deli Coupons" }, DrawnTexts(deli));
            });
        }

        [Theory]
        [InlineData("ivBtnDrawerMenu", 0, typeof(MyRewardsActivity))]
        [InlineData("ivBtnDrawerMenu", 1, typeof(NotificationsActivity))]
        [InlineData("ivBtnDrawerMenu", 2, typeof(NearMeActivity))]
        [InlineData("ivBtnDrawerMenu", 3, typeof(DealsCouponsActivity))]
        [InlineData("up", 4, typeof(SettingsActivity))]
        public void TheDrawerOpensFromTheMenuButtonOrUpAndItsItemsOpenTheirScreens(string opener, int item, Type screen)
        {
            app.Home();
            // "up" uses up navigation; any other opener is a view tapped by its id name.
            if (opener == "up")
            {
                DeviceHost.Up();
            }
            else
            {
                DeviceHost.Tap(opener);
            }
            // The five items and their order are the same whichever way the drawer opened.
            Assert.Equal(new[] { "MY REWARDS CARD", "NOTIFICATIONS", "LOCATIONS", "PROMOTIONS", "SETTINGS" }, DrawerItems());

            // item picks by its index in this list, for example 4 for SETTINGS.
            DeviceHost.Pick(DeviceHost.FindViewByIdName("left_navigation_drawer"), item);

            Assert.IsType(screen, DeviceHost.FrontActivity);
            app.Home();
            // Back on home, the drawer is closed and shows no items.
            Assert.Empty(DrawerItems());
        }

        [Theory]
        [InlineData("coupons", true, typeof(DealsCouponsActivity), "Coupons")]
        [InlineData("location", true, typeof(NearMeActivity), "Locations")]
        [InlineData("Coupons", true, typeof(MainActivity), "Home")]
        [InlineData("coupons", false, typeof(MainActivity), "Home")]
        public void AConfiguredFirstScreenOpensOnStartWhenAMenuListsIt(string firstLayout, bool couponsMoon, Type screen, string title)
        {
            // A lowercase "coupons" with a Coupons moon opens Coupons. The capitalised "Coupons"
            // and a layout without that moon both stay on home.
            WithServer(app, data =>
            {
                data.Config["First Layout"] = firstLayout;
                // A newer version would show the popup if the first layout did not prevent it.
                data.Config["Latest Version"] = "9.9";
                if (!couponsMoon)
                {
                    // Builds a new list without any Coupons moon, so WithServer's restore still
                    // works.
                    data.PlanetLayout = data.PlanetLayout.Where(r => r.MoonName != "Coupons").ToList();
                }
            }, () =>
            {
                // Clearing the flag lets the popup show on this start.
                SetVersionPopupShown(false);
                Relaunch(app);

                Assert.IsType(screen, DeviceHost.FrontActivity);
                Assert.Equal(title, DeviceHost.FrontActivity.Title);
                // A first layout, even one that opens nothing, keeps the version popup away.
                Assert.Null(DeviceHost.OpenDialog);
            }, relaunch: !couponsMoon);
        }

        /// <summary>
        /// The popup shows once per process; clearing its flag stands for a new process.
        /// </summary>
        static void SetVersionPopupShown(bool shown)
        {
            // Sets a private static field by reflection; the value holds for the whole process
            // until set again.
            typeof(MainActivity).GetField("hasShownVersionPopup", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, shown);
        }

        [Theory]
        [InlineData("versionPopupOk", "market://details?id=com.example.templateapp")]
        [InlineData("versionPopupDismiss", null)]
        public void ANewerVersionShowsThePopupOnceAndOkOpensTheStorePage(string button, string storeUrl)
        {
            // A latest version of 2.0 makes the app show the update popup.
            WithServer(app, data => data.Config["Latest Version"] = "2.0", () =>
            {
                SetVersionPopupShown(false);
                int intents = DeviceHost.ExternalIntents.Count;
                Relaunch(app);
                // The popup shows the latest version with "Version" before it.
                Assert.Equal("Version 2.0", ((TextView)DeviceHost.FindViewByIdName("versionPopupVersionText")).Text);

                DeviceHost.Tap(button);

                Assert.Null(DeviceHost.OpenDialog);
                Assert.IsType<MainActivity>(DeviceHost.FrontActivity);
                // Dismissing sends no intent, so SingleOrDefault gives null and matches the null
                // storeUrl.
                Assert.Equal(storeUrl, DeviceHost.ExternalIntents.Skip(intents).SingleOrDefault()?.DataString);
                if (storeUrl != null)
                {
                    // The flag is not cleared here, so this relaunch counts as the same process
                    // and must not show the popup again.
                    Relaunch(app);
                    Assert.Null(DeviceHost.OpenDialog);
                }
            }, relaunch: false);
        }

        [Fact]
        public void PoweredByOpensThePlatformsWebsite()
        {
            app.Home();
            int intents = DeviceHost.ExternalIntents.Count;

            // Tapping the link must leave home in front and send only the platform's website as an
            // external intent.
            DeviceHost.Tap("poweredByPatronPoints");

            Assert.IsType<MainActivity>(DeviceHost.FrontActivity);
            Assert.Equal("https://loyalty-platform.example/", DeviceHost.ExternalIntents.Skip(intents).Single().DataString);
        }

        [Fact]
        public void WithoutNetworkTheStartShowsTheNoInternetDialogAndLoadsOnceItIsBackAndClosed()
        {
            app.Home();
            // Leaves the app, so the next Home starts it without network.
            DeviceHost.Back();
            DeviceHost.SetNetwork(false);
            try
            {
                app.Home();
                Assert.IsType<MainActivity>(DeviceHost.FrontActivity);
                // The splash layout stays behind the dialog.
                Assert.Contains("\"Loading...\"", DeviceHost.DescribeScreen());
                // The dialog's confirm button is present while home's menus are not built yet.
                Assert.NotNull(DeviceHost.FindViewByIdName("Btn_Confirm_Button"));
                Assert.Null(DeviceHost.FindViewByIdName("button_layout"));

                // The network must be back before the confirm, or closing the dialog would not
                // load.
                DeviceHost.SetNetwork(true);
                DeviceHost.Tap("Btn_Confirm_Button");

                Assert.Null(DeviceHost.OpenDialog);
                // Ten is the seed's count of home planets.
                Assert.Equal(10, Planets().Count);
            }
            finally
            {
                // Puts the network back even when an assertion fails.
                DeviceHost.SetNetwork(true);
            }
        }

        [Fact]
        public void AScreenShowsItsContentAfterItsDataAndRefreshRunsTheCycleAgain()
        {
            app.Home();
            // The message is added before the drawer opens, so the first load of the screen must
            // show it.
            MessageRecord first = ServerHost.Data.AddMessage("Home test inbox one", "First");
            MessageRecord second = null;
            try
            {
                DeviceHost.Tap("ivBtnDrawerMenu");
                // Item 1 of the drawer is NOTIFICATIONS.
                DeviceHost.Pick(DeviceHost.FindViewByIdName("left_navigation_drawer"), 1);
                Assert.IsType<NotificationsActivity>(DeviceHost.FrontActivity);
                Assert.Equal("Notifications", ((TextView)DeviceHost.FindViewByIdName("header_title")).Text);
                Assert.Contains(MessageTexts(), t => t.StartsWith("Home test inbox one"));

                second = ServerHost.Data.AddMessage("Home test inbox two", "Second");
                // The next check starts a second after the newest message it saw.
                lock (ServerHost.Data)
                {
                    // Under the lock, the second message gets a sent time one second after the
                    // first.
                    second.SentDate = first.SentDate.AddSeconds(1);
                }
                // The header's refresh button runs the load again.
                DeviceHost.Tap("header_refresh_button");

                Assert.Contains(MessageTexts(), t => t.StartsWith("Home test inbox two"));
            }
            finally
            {
                lock (ServerHost.Data)
                {
                    // Runs even on failure; second is still null if the test failed before adding
                    // it.
                    ServerHost.Data.Messages.Remove(first);
                    ServerHost.Data.Messages.Remove(second);
                }
            }
        }

        static List<string> MessageTexts()
        {
            return DeviceHost.FindViewsByIdName("messageText").Select(v => ((TextView)v).Text).ToList();
        }

        [Fact]
        public void WithoutNetworkAScreenWaitsBehindTheDialogAndRetriesEachTimeItCloses()
        {
            app.Home();
            DeviceHost.SetNetwork(false);
            try
            {
                DeviceHost.Tap("ivBtnDrawerMenu");
                DeviceHost.Pick(DeviceHost.FindViewByIdName("left_navigation_drawer"), 1);
                Assert.IsType<NotificationsActivity>(DeviceHost.FrontActivity);
                // While offline, the screen shows no header, because its content waits for its
                // data.
                Assert.Null(DeviceHost.FindViewByIdName("header_title"));

                // Confirming while still offline shows the dialog again.
                DeviceHost.Tap("Btn_Confirm_Button");
                Assert.NotNull(DeviceHost.FindViewByIdName("Btn_Confirm_Button"));

                DeviceHost.SetNetwork(true);
                // With the network back, closing the dialog loads the data and shows the screen.
                DeviceHost.Tap("Btn_Confirm_Button");

                Assert.Null(DeviceHost.OpenDialog);
                Assert.Equal("Notifications", ((TextView)DeviceHost.FindViewByIdName("header_title")).Text);
            }
            finally
            {
                // Puts the network back even when an assertion fails.
                DeviceHost.SetNetwork(true);
            }
        }
    }
}
