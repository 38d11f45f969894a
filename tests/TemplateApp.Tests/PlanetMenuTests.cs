/*
 * Checks how PlanetMenuUtilities turns names into moon and planet classes, which of them appear
 * only when the server has the matching data, how a planet draws with no moons, its refresh
 * subscription, and that the age-restricted planet keeps the UI thread responsive. View work runs
 * on the UI thread through UiThread.Invoke or Post. Tests that depend on server data go through
 * WithLoadedServerData, which changes the data, reloads config and locations, and reloads them
 * again once the data is put back.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using TemplateApp.Controls;
using TemplateApp.Server;
using TemplateApp.Utilities;
using Xunit;

namespace TemplateApp.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection share AppFixture and never run in parallel with one
    /// another.
    /// </summary>
    [Collection("App")]
    public class PlanetMenuTests
    {
        readonly AppFixture app;

        public PlanetMenuTests(AppFixture app)
        {
            this.app = app;
        }

        static string MoonClass(string name)
        {
            Activity home = DeviceHost.FrontActivity;
            // Builds the moon with a throwaway View as its parent and returns its runtime type
            // name, or null when the lookup returns no moon.
            return UiThread.Invoke(() => PlanetMenuUtilities.LoadMoonButtonByName(name, home.Resources, new View(home))?.GetType().Name);
        }

        static string PlanetClass(string name)
        {
            Activity home = DeviceHost.FrontActivity;
            // Returns the planet menu's runtime type name, or null when the lookup returns none.
            return UiThread.Invoke(() => PlanetMenuUtilities.LoadPlanetMenuByName(name, home)?.GetType().Name);
        }

        /// <summary>
        /// Changes the server's data, loads it as the app does at start, runs the test, then puts the data back and loads it again.
        /// </summary>
        void WithLoadedServerData(Action<ServerData> change, Action test)
        {
            app.Home();
            // relaunch: false keeps the running app; the loads inside stand in for a fresh start.
            HomeTests.WithServer(app, change, () =>
            {
                // Waits on each load synchronously so the test sees the changed data.
                DataLoader.LoadConfigAttributes().Wait();
                DataLoader.LoadLocationsAndMultipleLocationsValue().Wait();
                test();
            }, relaunch: false);
            // Reloads after WithServer has put the data back, so later tests see the original
            // config and stores.
            DataLoader.LoadConfigAttributes().Wait();
            DataLoader.LoadLocationsAndMultipleLocationsValue().Wait();
        }

        /// <summary>
        /// The cases show lookup ignoring letter case and surrounding spaces, accepting several
        /// names for one moon, and giving null for unknown names and for an empty name.
        /// </summary>
        [Theory]
        [InlineData("send feedback", "SendFeedbackMoon")]
        [InlineData(" Location Favorites ", "Locations_Favorites")]
        [InlineData("locations favorites", "Locations_Favorites")]
        [InlineData("Location List", "Locations_List")]
        [InlineData("locations list", "Locations_List")]
        [InlineData("MAP", "Locations_Map")]
        [InlineData("my rewards card", "MyRewardsCard")]
        [InlineData("notifications", "Notifications")]
        [InlineData("profile", "Profile")]
        [InlineData("clubs", "Clubs")]
        [InlineData("redemptions", "Redeem")]
        [InlineData("redeem", "Redeem")]
        [InlineData("transaction history", "TransactionHistory")]
        [InlineData("transactions", "TransactionHistory")]
        [InlineData("coupons", "Coupons")]
        [InlineData("daily", "Daily_Deals")]
        [InlineData("in-store", "In_Store_Promos")]
        [InlineData("hot", "Hot")]
        [InlineData("cold", "Cold")]
        [InlineData("deli coupons", "Deli_Coupons")]
        [InlineData("coupon moon one", "CouponMoonOne")]
        [InlineData("coupon moon two", "CouponMoonTwo")]
        [InlineData("coupon moon three", null)]
        [InlineData("deals", null)]
        [InlineData("stores", null)]
        [InlineData("", null)]
        public void EachMoonNameGivesItsMoonClass(string name, string moonClass)
        {
            app.Home();

            Assert.Equal(moonClass, MoonClass(name));
        }

        [Theory]
        [InlineData("location favorites", "Stores", null)]
        [InlineData("coupon moon one", "Coupon Moon One Text", "")]
        [InlineData("coupon moon two", "Coupon Moon Two URL", "")]
        public void ConditionalMoonsAreNullWithoutTheirData(string name, string setting, string value)
        {
            WithLoadedServerData(data =>
            {
                if (setting == "Stores")
                {
                    // With only one store left, the location favorites moon is expected to be
                    // null.
                    data.Stores = data.Stores.Take(1).ToList();
                }
                else
                {
                    // An empty config value must remove the coupon moon just as missing data
                    // would.
                    data.Config[setting] = value;
                }
            }, () => Assert.Null(MoonClass(name)));
        }

        /// <summary>
        /// The last five names give null with the default data; each needs its link setting,
        /// checked in the next theory.
        /// </summary>
        [Theory]
        [InlineData("loyalty", "LoyaltyPlanetMenu")]
        [InlineData(" Locations ", "LocationsPlanetMenu")]
        [InlineData("location", "LocationsPlanetMenu")]
        [InlineData("Points", "PointsPlanetMenu")]
        [InlineData("promotions", "PromotionsPlanetMenu")]
        [InlineData("feedback", "FeedbackPlanetMenu")]
        [InlineData("delivery", "DeliveryPlanetMenu")]
        [InlineData("careers", "CareersPlanetMenu")]
        [InlineData("Clubs", "ClubsPlanetMenu")]
        [InlineData("deli", "DeliPlanetMenu")]
        [InlineData("agerestricted", "AgeRestrictedPlanetMenu")]
        [InlineData("couponsplanet", "CouponsPlanetMenu")]
        [InlineData("patrononthego", null)]
        [InlineData("accountwebsite", null)]
        [InlineData("washclub", null)]
        [InlineData("externallink", null)]
        [InlineData("pointdisplay", null)]
        public void EachPlanetNameGivesItsMenuClassOrNullWithoutItsLink(string name, string menuClass)
        {
            app.Home();

            Assert.Equal(menuClass, PlanetClass(name));
        }

        /// <summary>
        /// A proper URL makes the link planets appear; "http:", an empty value and "x" for the
        /// brands setting each still give null.
        /// </summary>
        [Theory]
        [InlineData("patrononthego", "POTG Url", "https://go.templatestores.example/", "PatronOnTheGoPlanetMenu")]
        [InlineData("accountwebsite", "Account Website Url", "https://account.templatestores.example/", "AccountWebsitePlanetMenu")]
        [InlineData("washclub", "Wash Club Url", "https://wash.templatestores.example/", "WashClubPlanetMenu")]
        [InlineData("externallink", "ExternalLink URL", "https://link.templatestores.example/", "ExternalLinkPlanetMenu")]
        [InlineData("delivery", "Delivery Url", "http:", null)]
        [InlineData("careers", "Careers URL", "", null)]
        [InlineData("agerestricted", "Tobacco Promotion Brands", "x", null)]
        public void LinkPlanetsNeedTheirConfiguredValue(string name, string setting, string value, string menuClass)
        {
            WithLoadedServerData(data => data.Config[setting] = value, () => Assert.Equal(menuClass, PlanetClass(name)));
        }

        [Theory]
        [InlineData("feedback")]
        [InlineData("locations")]
        [InlineData("loyalty")]
        public void APlanetWhoseMoonsAreNotSetDrawsItsPlanet(string name)
        {
            app.Home();
            Activity home = DeviceHost.FrontActivity;

            List<string> drawn = UiThread.Invoke(() =>
            {
                PlanetMenu menu = PlanetMenuUtilities.LoadPlanetMenuByName(name, home);
                // A 400×208 canvas records the kind of each draw call, and those kinds are
                // compared below.
                var canvas = new Canvas(Bitmap.CreateBitmap(400, 208, Bitmap.Config.Argb8888));
                menu.Draw(canvas);
                return canvas.Drawn.Select(d => d.Kind).ToList();
            });

            // Only a single bitmap is drawn, with no moon text.
            Assert.Equal(new[] { "bitmap" }, drawn);
        }

        static List<object> RefreshTargets()
        {
            // Reads the private static OnRefresh delegate by reflection; it is null when nothing
            // is subscribed.
            var handlers = (Delegate)typeof(AutoRefresh).GetField("OnRefresh", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
            // Gives the target of each subscribed handler, or an empty list when there are none.
            return handlers?.GetInvocationList().Select(h => h.Target).ToList() ?? new List<object>();
        }

        [Fact]
        public void APointDisplayRedrawsOnRefreshOnlyWhileItIsShown()
        {
            app.Home();
            Activity home = DeviceHost.FrontActivity;
            var layout = (ViewGroup)DeviceHost.FindViewByIdName("button_layout");
            PointDisplayPlanetMenu display = UiThread.Invoke(() => new PointDisplayPlanetMenu(home, null));

            // Adding the view to the layout must subscribe it to AutoRefresh, and removing it must
            // unsubscribe it.
            UiThread.Invoke(() => layout.AddView(display));
            Assert.Contains(display, RefreshTargets());

            UiThread.Invoke(() => layout.RemoveView(display));
            Assert.DoesNotContain(display, RefreshTargets());
        }

        [Fact]
        public void TheAgeRestrictedPlanetKeepsTheScreenAnsweringWhileItLooksUpTheAccount()
        {
            app.Home();
            var layout = (ViewGroup)DeviceHost.FindViewByIdName("button_layout");
            PlanetMenu menu = UiThread.Invoke(() => Enumerable.Range(0, layout.ChildCount).Select(layout.GetChildAt).OfType<PlanetMenu>().Single(p => p.GetType().Name == "AgeRestrictedPlanetMenu"));
            // Touches at 65% of the width when the gravity is RIGHT, otherwise at 35%, at half the
            // height.
            float x = menu.gravity == PlanetMenu.PlanetMenuGravity.RIGHT ? 0.65f : 0.35f;
            bool answered;
            // The server answers under this lock, so the account lookup waits until it is released.
            lock (ServerHost.Data)
            {
                // The down and up touches are posted, so they run on the UI thread while this
                // thread still holds the lock.
                UiThread.Post(() =>
                {
                    menu.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, menu.Width * x, menu.Height / 2f, MetaKeyStates.None));
                    menu.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Up, menu.Width * x, menu.Height / 2f, MetaKeyStates.None));
                });
                using (var ran = new ManualResetEventSlim(false))
                {
                    // If the account lookup blocked the UI thread, this posted item could not run
                    // within 3 s and answered would be false.
                    UiThread.Post(() => ran.Set());
                    answered = ran.Wait(3000);
                }
            }
            // Once the lock is released the lookup can finish; Settle lets the resulting activity
            // open.
            DeviceHost.Settle();

            Assert.True(answered);
            Assert.IsType<AgeRestrictedActivity>(DeviceHost.FrontActivity);
            // Returns home so that later tests start from the home screen.
            app.Home();
        }
    }
}
