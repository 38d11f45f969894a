/*
 * Drives the app as a user would, opening moons of the home-screen planets through DeviceHost,
 * tapping rows and buttons, and checking both the screens and the views and uses the test server
 * records in ServerHost.Data. Every test that needs device-specific state switches to a fresh
 * device id with NewDevice and restores the previous id in its finally block. Tests that add
 * promotions take them out again with Remove in finally. Reads of the server's lists, and the uses
 * added directly to it, happen under a lock on ServerHost.Data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using Android.Widget;
using TemplateApp.Server;
using TemplateApp.SqliteRepositories;
using TemplateApp.Utilities;
using Xunit;

namespace TemplateApp.Tests
{
    /// <summary>
    /// Deals, coupons and in-store promotions, a coupon in use, the deli and one store's offers,
    /// opened from the home screen's planets and moons as a user does.
    /// </summary>
    [Collection("App")]
    public class OffersTests
    {
        /// <summary>
        /// Shared fixture of the "App" collection; each test calls app.Home() first so that it
        /// starts from the home screen.
        /// </summary>
        readonly AppFixture app;

        public OffersTests(AppFixture app)
        {
            this.app = app;
        }

        /// <summary>
        /// Touches a planet of the home screen (unless its moons show already), then the moon
        /// drawn with that title.
        /// </summary>
        internal static void OpenMoon(string planetMenu, string moonTitle)
        {
            var buttons = (ViewGroup)DeviceHost.FindViewByIdName("button_layout");
            // Picks the first child of button_layout whose runtime type name equals planetMenu;
            // First throws if no child matches.
            View planet = Enumerable.Range(0, buttons.ChildCount).Select(buttons.GetChildAt).First(v => v.GetType().Name == planetMenu);
            // The lambda reads LastDrawing on every call, so calling it again after the touch sees
            // the new drawing. It returns -1 while no trimmed text draw equals the title.
            Func<int> moonAt = () => planet.LastDrawing.Drawn.FindIndex(d => d.Kind == "text" && d.Text.Trim() == moonTitle);
            // Moons not drawn yet: touching the centre of the planet's bitmap opens them before
            // the search runs again.
            if (moonAt() < 0)
            {
                var centre = planet.LastDrawing.Drawn.First(d => d.Kind == "bitmap").Bounds;
                DeviceHost.Touch(planet, centre.CenterX(), centre.CenterY());
            }
            // Takes the draw item just before the title text as the moon; if the title is still
            // missing, the index is -1 - 1 = -2 and the list access throws.
            var moon = planet.LastDrawing.Drawn[moonAt() - 1].Bounds;
            DeviceHost.Touch(planet, moon.CenterX(), moon.CenterY());
        }

        internal static List<string> Texts(string idName)
        {
            // Collects the text of every view with that id name, in the order FindViewsByIdName
            // returns them, so list rows can be compared in order.
            return DeviceHost.FindViewsByIdName(idName).Select(v => ((TextView)v).Text).ToList();
        }

        internal static string Text(string idName)
        {
            // Casts the single matching view to TextView; a view of another kind throws
            // InvalidCastException.
            return ((TextView)DeviceHost.FindViewByIdName(idName)).Text;
        }

        static string TitleOf(int promoId)
        {
            lock (ServerHost.Data)
            {
                // Searches deals and coupons together; Single throws if the id is in neither list
                // or appears more than once.
                return ServerHost.Data.Deals.Concat(ServerHost.Data.Coupons).Single(p => p.PromoId == promoId).PromoTitle;
            }
        }

        /// <summary>
        /// Gives the app a new device, so that no earlier use of a coupon counts; returns its id
        /// and the id to put back.
        /// </summary>
        static async Task<(int id, string previous)> NewDevice()
        {
            // Keeps the current device_id so the caller's finally block can put it back with
            // UpSertDeviceSpec.
            DeviceSpecRepository.TryGetDeviceSpecValue("device_id", out string previous);
            // A new GUID in "N" format (32 hex digits, no hyphens) makes each id unique per call,
            // so no view or use recorded earlier belongs to it.
            return (await CoreTests.UseNewDevice("offers-" + Guid.NewGuid().ToString("N")), previous);
        }

        static PromotionRecord AddCoupon(string title, int timeoutMinutes, DateTime end)
        {
            // Adds a single-use coupon at location 101 that started a day ago, with the given
            // countdown length and end time; callers must Remove it in finally.
            return ServerHost.Data.AddPromotion(new PromotionRecord
            {
                PromoTitle = title,
                PromoTerms = "Test terms.",
                PromotionTypeDescription = "Promos Coupon",
                CouponTypeXID = 2,
                CouponDescription = "Limit 1",
                MaxUsage = 1,
                TimeoutMinutes = timeoutMinutes,
                PLUCode = "400000000999",
                StartDateTime = DateTime.Now.AddDays(-1),
                EndDateTime = end,
                Locations = { 101 }
            }, coupon: true);
        }

        static void Remove(PromotionRecord promotion)
        {
            // The record may sit in either list; List.Remove of an absent item just returns false,
            // so calling Remove on both lists is harmless.
            lock (ServerHost.Data)
            {
                ServerHost.Data.Deals.Remove(promotion);
                ServerHost.Data.Coupons.Remove(promotion);
            }
        }

        /// <summary>
        /// Coupons: type 7 (304), expired (305), not started (306) and deli (307) stay off.
        /// </summary>
        [Theory]
        [InlineData("Daily Deals", "swipeListRowTitle", new[] { 201, 202 })]
        [InlineData("In-Store Promos", "swipeListRowTitle", new[] { 203, 204 })]
        [InlineData("Coupons", "couponTitle", new[] { 301, 302, 303 })]
        public async Task EachPromotionsTabListsOnlyItsOwnKind(string moon, string rowTitleId, int[] expectedIds)
        {
            // Home comes before NewDevice so the moons are opened from the home screen with the
            // new id already in place.
            app.Home();
            var (_, previous) = await NewDevice();
            try
            {
                OpenMoon("PromotionsPlanetMenu", moon);

                Assert.IsType<DealsCouponsActivity>(DeviceHost.FrontActivity);
                Assert.Equal(moon, DeviceHost.FrontActivity.Title);
                // Rows must match the titles in the exact order of expectedIds, not just as a set.
                Assert.Equal(expectedIds.Select(TitleOf), Texts(rowTitleId));
                // Accepts text such as "EXPIRES IN 3 DAYS 07 HOURS": any number of days, but
                // always two digits of hours.
                Assert.All(Texts("expirationTextView"), t => Assert.Matches(@"^EXPIRES IN \d+ DAYS \d\d HOURS$", t));
            }
            finally
            {
                // Runs even when an assertion fails, so later tests see the original device id.
                DeviceSpecRepository.UpSertDeviceSpec("device_id", previous);
            }
        }

        [Fact]
        public async Task OpeningADealRecordsTheViewAndShowsItsCard()
        {
            app.Home();
            var (deviceId, previous) = await NewDevice();
            try
            {
                OpenMoon("PromotionsPlanetMenu", "Daily Deals");
                // A deal with a point cost shows it in place of its terms.
                Assert.Equal(new[] { "While supplies last.", "50 Point Redemption" }, Texts("swipeListRowSubtitle"));

                // Row index 1 is the second deal, 202, whose view is checked below.
                DeviceHost.Tap("swipeListRowTitle:1");

                Assert.Equal("Free Large Coffee", Text("titleTextView"));
                // The card joins the point cost, the expiry, the terms and a fixed closing line,
                // separated by blank lines.
                Assert.Equal("Redeem 50 points\n\nEXPIRES 12/31/2099 11:59 PM\n\nPoints are taken at the register.\n\nSEE CASHIER FOR DETAILS.", Text("descriptionTextView"));
                lock (ServerHost.Data)
                {
                    // Exactly one view for this fresh device and deal 202 shows that opening the
                    // card recorded it once.
                    Assert.Single(ServerHost.Data.Views, v => v.DeviceId == deviceId && v.PromotionId == 202);
                }
            }
            finally
            {
                DeviceSpecRepository.UpSertDeviceSpec("device_id", previous);
            }
        }

        [Fact]
        public async Task UsingACouponShowsTheBarcodeOfItsPluRecordsTheUseAndUpReturnsToTheCouponsTab()
        {
            app.Home();
            var (deviceId, previous) = await NewDevice();
            try
            {
                OpenMoon("PromotionsPlanetMenu", "Coupons");
                // Row 0 is coupon 301, whose PLU shows in the barcode checks below.
                DeviceHost.Tap("couponTitle:0");
                Assert.Contains("Limit 1", Text("terms"));
                DeviceHost.Tap("useCouponButton");
                Assert.StartsWith("You will only have 15 minutes", Text("descriptionTextView"));

                DeviceHost.Tap("confirmButton");

                Assert.IsType<UsingCouponActivity>(DeviceHost.FrontActivity);
                Assert.Null(DeviceHost.OpenDialog);
                // The fake bitmap's Source records the barcode format and its payload, which must
                // equal the coupon's PLU.
                Assert.Equal("barcode CODE_128: 400000000301", ((ImageView)DeviceHost.FindViewByIdName("Coupon_BarcodeImage")).ImageBitmap.Source);
                Assert.Equal("400000000301", Text("Coupon_BarcodeText"));
                // Just after use starts, a 15-minute countdown reads 15:00 or 14:xx; the pattern
                // allows both in case a tick has passed.
                Assert.Matches(@"^1[45]:\d\d$", Text("Coupon_TimerText"));
                lock (ServerHost.Data)
                {
                    Assert.Single(ServerHost.Data.Uses, u => u.DeviceId == deviceId && u.PromotionId == 301);
                }

                // Up goes back to the Coupons tab rather than to home, and the used coupon is
                // still listed there.
                DeviceHost.Up();

                Assert.IsType<DealsCouponsActivity>(DeviceHost.FrontActivity);
                Assert.Equal("Coupons", DeviceHost.FrontActivity.Title);
                Assert.Contains(TitleOf(301), Texts("couponTitle"));
            }
            finally
            {
                DeviceSpecRepository.UpSertDeviceSpec("device_id", previous);
            }
        }

        /// <summary>
        /// The coupon was usable when the list loaded; it is used up on the server or runs out
        /// before it is tapped.
        /// </summary>
        [Theory]
        [InlineData(false, "This coupon has already been used")]
        [InlineData(true, "This coupon has expired")]
        public async Task ACouponThatStoppedBeingUsableShowsWhyAndUseNowEndsInAToast(bool expires, string reason)
        {
            app.Home();
            var (deviceId, previous) = await NewDevice();
            // The title gets a "True" or "False" suffix. An expiring coupon ends 4 seconds from
            // now, otherwise a day ahead, so it is usable when the list loads either way.
            PromotionRecord coupon = AddCoupon("Test Coupon " + expires, 15, expires ? DateTime.Now.AddSeconds(4) : DateTime.Now.AddDays(1));
            try
            {
                OpenMoon("PromotionsPlanetMenu", "Coupons");
                // Finds the row by title, since the added coupon's position among the fixed ones
                // is not set.
                int row = Texts("couponTitle").IndexOf(coupon.PromoTitle);
                Assert.True(row >= 0);
                if (expires)
                {
                    // Waits until the end time plus 300 ms; Math.Max keeps the wait at zero or
                    // more if the end has already passed. For example, 3.2 s left gives 3500 ms.
                    DeviceHost.Wait((int)Math.Max(0, (coupon.EndDateTime - DateTime.Now).TotalMilliseconds) + 300);
                }
                else
                {
                    lock (ServerHost.Data)
                    {
                        // Records a use on the server after the list has loaded, so the app's list
                        // still shows the coupon as usable.
                        ServerHost.Data.Uses.Add(new InteractionRecord { DeviceId = deviceId, PromotionId = coupon.PromoId, AccountId = 1, InteractionDate = DateTime.Now });
                    }
                }

                DeviceHost.Tap("couponTitle:" + row);
                // Opening the card asks the server again and shows why the coupon can no longer be
                // used.
                Assert.Equal(reason, Text("errorMessage"));
                DeviceHost.Tap("useCouponButton");
                DeviceHost.Tap("confirmButton");

                Assert.IsType<DealsCouponsActivity>(DeviceHost.FrontActivity);
                Assert.Null(DeviceHost.OpenDialog);
                // Confirming leaves the user on the list, with no dialog left open, and shows the
                // same reason as the last toast.
                Assert.Equal(reason, DeviceHost.Toasts.Last());
                lock (ServerHost.Data)
                {
                    // Only the injected use exists: 1 in the used-up case and 0 in the expired
                    // case, so the failed confirm recorded nothing.
                    Assert.Equal(expires ? 0 : 1, ServerHost.Data.Uses.Count(u => u.PromotionId == coupon.PromoId));
                }
            }
            finally
            {
                Remove(coupon);
                DeviceSpecRepository.UpSertDeviceSpec("device_id", previous);
            }
        }

        [Fact]
        public async Task AtZeroTheCouponScreenHidesTheBarcode()
        {
            app.Home();
            var (_, previous) = await NewDevice();
            // A one-minute countdown keeps the wait for zero short.
            PromotionRecord coupon = AddCoupon("One Minute Coupon", 1, DateTime.Now.AddDays(1));
            try
            {
                OpenMoon("PromotionsPlanetMenu", "Coupons");
                DeviceHost.Tap("couponTitle:" + Texts("couponTitle").IndexOf(coupon.PromoTitle));
                DeviceHost.Tap("useCouponButton");
                DeviceHost.Tap("confirmButton");
                Assert.True(DeviceHost.FindViewByIdName("Coupon_BarcodeLayout").IsShown);

                // 60.5 s is just past the one-minute countdown.
                DeviceHost.Wait(60500);

                Assert.Equal("0:00", Text("Coupon_TimerText"));
                Assert.Equal(ViewStates.Gone, DeviceHost.FindViewByIdName("Coupon_BarcodeLayout").Visibility);
            }
            finally
            {
                Remove(coupon);
                DeviceSpecRepository.UpSertDeviceSpec("device_id", previous);
            }
        }

        [Fact]
        public async Task LeavingTheCouponScreenStopsItsCountdown()
        {
            app.Home();
            var (_, previous) = await NewDevice();
            try
            {
                OpenMoon("PromotionsPlanetMenu", "Coupons");
                DeviceHost.Tap("couponTitle:0");
                DeviceHost.Tap("useCouponButton");
                DeviceHost.Tap("confirmButton");
                // Holds the view itself, so its text can still be read after the screen is left.
                var timerText = (TextView)DeviceHost.FindViewByIdName("Coupon_TimerText");

                // Back leaves the coupon screen; the timer text is read at once as the reference
                // value.
                DeviceHost.Back();
                string left = timerText.Text;
                // 2.2 s covers at least two one-second ticks, so an unchanged text shows the
                // countdown stopped.
                DeviceHost.Wait(2200);

                Assert.IsType<DealsCouponsActivity>(DeviceHost.FrontActivity);
                Assert.Equal(left, timerText.Text);
            }
            finally
            {
                DeviceSpecRepository.UpSertDeviceSpec("device_id", previous);
            }
        }

        [Fact]
        public void ADealWithNoTypeIsLeftOffTheDailyAndInStoreTabs()
        {
            app.Home();
            // Has no PromotionTypeDescription and is not added as a coupon, so it fits neither
            // deals tab.
            PromotionRecord deal = ServerHost.Data.AddPromotion(new PromotionRecord
            {
                PromoTitle = "Untyped Deal",
                PromoTerms = "Test terms.",
                StartDateTime = DateTime.Now.AddDays(-1),
                EndDateTime = DateTime.Now.AddDays(1),
                Locations = { 101 }
            });
            try
            {
                // Counts crashes beforehand so the test can show that switching tabs with the
                // untyped deal adds none.
                int crashes = DeviceHost.Crashes.Count;
                OpenMoon("PromotionsPlanetMenu", "Coupons");

                // The tabs are switched from the Coupons screen, so the deal lists load with the
                // untyped deal present.
                DeviceHost.Tap("deals");
                Assert.Equal("Daily Deals", DeviceHost.FrontActivity.Title);
                Assert.Equal(new[] { TitleOf(201), TitleOf(202) }, Texts("swipeListRowTitle"));

                DeviceHost.Tap("promos");
                Assert.Equal("In-Store Promos", DeviceHost.FrontActivity.Title);
                Assert.Equal(new[] { TitleOf(203), TitleOf(204) }, Texts("swipeListRowTitle"));
                // No crash was added while the tabs listed around the untyped deal.
                Assert.Equal(crashes, DeviceHost.Crashes.Count);
            }
            finally
            {
                Remove(deal);
            }
        }

        /// <summary>
        /// Hot and Cold share the deliHotTitle row id; each deli tab is expected to list exactly
        /// one item.
        /// </summary>
        [Theory]
        [InlineData("Hot", "Deli Hot", "deliHotTitle", 205, "deliWarningTitle")]
        [InlineData("Cold", "Deli Cold", "deliHotTitle", 206, "deliWarningTitle")]
        [InlineData("Deli Coupons", "Deli Coupons", "deliCouponTitle", 307, "deliCouponWarningTitle")]
        public async Task EachDeliTabListsItsItemsAndAnItemOpensItsCardAndRecordsTheView(string moon, string title, string rowTitleId, int promoId, string cardTitleId)
        {
            app.Home();
            var (deviceId, previous) = await NewDevice();
            try
            {
                OpenMoon("DeliPlanetMenu", moon);
                Assert.IsType<DeliHotColdCouponsActivity>(DeviceHost.FrontActivity);
                Assert.Equal(title, DeviceHost.FrontActivity.Title);
                Assert.Equal(new[] { TitleOf(promoId) }, Texts(rowTitleId));

                // Without a ":index" suffix the tap goes to the only row.
                DeviceHost.Tap(rowTitleId);

                Assert.Equal(TitleOf(promoId), Text(cardTitleId));
                lock (ServerHost.Data)
                {
                    Assert.Single(ServerHost.Data.Views, v => v.DeviceId == deviceId && v.PromotionId == promoId);
                }
            }
            finally
            {
                DeviceSpecRepository.UpSertDeviceSpec("device_id", previous);
            }
        }

        [Fact]
        public async Task UsingADeliCouponOpensItsBarcodeAndRecordsTheUse()
        {
            app.Home();
            var (deviceId, previous) = await NewDevice();
            try
            {
                OpenMoon("DeliPlanetMenu", "Deli Coupons");
                DeviceHost.Tap("deliCouponTitle");
                DeviceHost.Tap("useCouponNowBtn");
                // Deli coupon 307 warns of 10 minutes, unlike the 15 of coupon 301.
                Assert.StartsWith("You will only have 10 minutes", Text("WarningTV"));

                DeviceHost.Tap("useNowBtn");

                Assert.IsType<UsingCouponActivity>(DeviceHost.FrontActivity);
                Assert.Equal("400000000307", Text("Coupon_BarcodeText"));
                lock (ServerHost.Data)
                {
                    Assert.Single(ServerHost.Data.Uses, u => u.DeviceId == deviceId && u.PromotionId == 307);
                }
            }
            finally
            {
                DeviceSpecRepository.UpSertDeviceSpec("device_id", previous);
            }
        }

        /// <summary>
        /// Store 101's coupons include 304 (type 7) and 306 (not started), 102's the expired 305;
        /// 103 has no daily deal.
        /// </summary>
        [Theory]
        [InlineData(102, "near_me_details_specials", null, "In-Store Promos", "swipeListRowTitle", new[] { 203, 204 })]
        [InlineData(103, "near_me_details_specials", null, "In-Store Promos", "swipeListRowTitle", new[] { 203 })]
        [InlineData(103, "near_me_details_specials", "deals", "Daily Deals", "swipeListRowTitle", new int[0])]
        [InlineData(101, "near_me_details_services", null, "Coupons", "couponTitle", new[] { 301, 302, 303 })]
        [InlineData(102, "near_me_details_services", null, "Coupons", "couponTitle", new[] { 301, 303 })]
        public async Task AStoresOffersListOnlyTheOnesTheServerTiesToThatStore(int locationId, string detailsRow, string tab, string title, string rowTitleId, int[] expectedIds)
        {
            app.Home();
            var (_, previous) = await NewDevice();
            try
            {
                OpenMoon("LocationsPlanetMenu", "Locations");
                string name;
                lock (ServerHost.Data)
                {
                    // The store's name is read under the lock, then used to find its row in the
                    // near-me list.
                    name = ServerHost.Data.Stores.Single(s => s.LocationId == locationId).LocationName;
                }
                DeviceHost.Tap("near_me_entry_name:" + Texts("near_me_entry_name").IndexOf(name));
                // Specials opens In-Store Promos and services opens Coupons; a non-null tab then
                // switches to another tab of the same screen.
                DeviceHost.Tap(detailsRow);
                if (tab != null)
                {
                    DeviceHost.Tap(tab);
                }

                Assert.IsType<StoreDealsCouponsActivity>(DeviceHost.FrontActivity);
                Assert.Equal(title, DeviceHost.FrontActivity.Title);
                Assert.Equal(expectedIds.Select(TitleOf), Texts(rowTitleId));
                // "Currently Not Available" appears exactly when the expected list is empty, as
                // for store 103's daily deals.
                Assert.Equal(expectedIds.Length == 0, DeviceHost.DescribeScreen().Contains("\"Currently Not Available\""));
            }
            finally
            {
                DeviceSpecRepository.UpSertDeviceSpec("device_id", previous);
            }
        }

        [Fact]
        public void RefreshKeepsTheTabAndShowsADealAddedOnTheServer()
        {
            app.Home();
            // The in-store tab is loaded before the deal is added, so the deal is missing until a
            // refresh.
            OpenMoon("PromotionsPlanetMenu", "Daily Deals");
            DeviceHost.Tap("promos");
            PromotionRecord deal = ServerHost.Data.AddPromotion(new PromotionRecord
            {
                PromoTitle = "Added In-Store Deal",
                PromoTerms = "Test terms.",
                PromotionTypeDescription = "Promos In-Store",
                StartDateTime = DateTime.Now.AddDays(-1),
                EndDateTime = DateTime.Now.AddDays(1),
                Locations = { 101 }
            });
            try
            {
                Assert.DoesNotContain(deal.PromoTitle, Texts("swipeListRowTitle"));

                DeviceHost.Tap("header_refresh_button");

                Assert.Equal("In-Store Promos", DeviceHost.FrontActivity.Title);
                // After the refresh the title stays the same and the added deal follows the two
                // fixed ones.
                Assert.Equal(new[] { TitleOf(203), TitleOf(204), deal.PromoTitle }, Texts("swipeListRowTitle"));
            }
            finally
            {
                Remove(deal);
            }
        }

        [Fact]
        public async Task TheThirtySecondRefreshDropsACouponThatStoppedBeingUsable()
        {
            app.Home();
            var (deviceId, previous) = await NewDevice();
            try
            {
                OpenMoon("PromotionsPlanetMenu", "Coupons");
                Assert.Contains(TitleOf(301), Texts("couponTitle"));
                lock (ServerHost.Data)
                {
                    ServerHost.Data.Uses.Add(new InteractionRecord { DeviceId = deviceId, PromotionId = 301, AccountId = 1, InteractionDate = DateTime.Now });
                }

                // Polls once a second, for up to 40 seconds, until the app's loaded coupons drop
                // 301; the loop stops as soon as it is gone. If it never goes, the assertion below
                // fails.
                for (int i = 0; i < 40 && LoadedData.coupons.Any(c => c.PromoId == 301); i++)
                {
                    DeviceHost.Wait(1000);
                }
                // Leaving the Coupons tab and opening it again shows the list as it is now loaded.
                DeviceHost.Tap("deals");
                DeviceHost.Tap("coupons");

                Assert.Equal(new[] { TitleOf(302), TitleOf(303) }, Texts("couponTitle"));
            }
            finally
            {
                DeviceSpecRepository.UpSertDeviceSpec("device_id", previous);
            }
        }
    }
}
