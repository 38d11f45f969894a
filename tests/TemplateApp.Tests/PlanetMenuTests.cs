using Android.App;
using Android.OS;
using Android.Views;
using TemplateApp.Server;
using TemplateApp.Utilities;
using Xunit;

namespace TemplateApp.Tests
{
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
            return UiThread.Invoke(() => PlanetMenuUtilities.LoadMoonButtonByName(name, home.Resources, new View(home))?.GetType().Name);
        }

        static string PlanetClass(string name)
        {
            Activity home = DeviceHost.FrontActivity;
            return UiThread.Invoke(() => PlanetMenuUtilities.LoadPlanetMenuByName(name, home)?.GetType().Name);
        }

        /// <summary>
        /// Changes the server's data, loads it as the app does at start, runs the test, then puts the data back and loads it again.
        /// </summary>
        void WithLoadedServerData(Action<ServerData> change, Action test)
        {
            app.Home();
            HomeTests.WithServer(app, change, () =>
            {
                DataLoader.LoadConfigAttributes().Wait();
                DataLoader.LoadLocationsAndMultipleLocationsValue().Wait();
                test();
            }, relaunch: false);
            DataLoader.LoadConfigAttributes().Wait();
            DataLoader.LoadLocationsAndMultipleLocationsValue().Wait();
        }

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
                    data.Stores = data.Stores.Take(1).ToList();
                }
                else
                {
                    data.Config[setting] = value;
                }
            }, () => Assert.Null(MoonClass(name)));
        }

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
    }
}
