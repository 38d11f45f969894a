/*
 * UI tests for the store locator, run against the in-process server's store list and the device's
 * favourites storage. Stores() takes a locked snapshot of the server list, and the tests compare
 * screen rows with it by index, so screen order must match server order. Tests that add or remove
 * server stores put them back and reload the app's locations in finally. Tests that touch
 * favourites clear both the stored rows and the in-memory list before and after. Favourite writes
 * happen on another thread, so Stored and a loop in the other-account test poll until the write
 * shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Views;
using Android.Widget;
using TemplateApp.Server;
using TemplateApp.SqliteEntities;
using TemplateApp.SqliteRepositories;
using TemplateApp.Utilities;
using TemplateApp.WebClients;
using Xunit;
using static TemplateApp.Tests.OffersTests;

namespace TemplateApp.Tests
{
    /// <summary>
    /// The store locator (list, map, favourites, details, directions, call) and store features,
    /// opened from the locations planet's moons as a user does.
    /// </summary>
    [Collection("App")]
    public class StoresTests
    {
        readonly AppFixture app;

        public StoresTests(AppFixture app)
        {
            this.app = app;
        }

        /// <summary>
        /// ToList copies the list while the lock is held, so callers enumerate a snapshot even if
        /// the server list changes later.
        /// </summary>
        static List<StoreRecord> Stores()
        {
            lock (ServerHost.Data)
            {
                return ServerHost.Data.Stores.ToList();
            }
        }

        /// <summary>
        /// Opens the store list and the details of the store at that row.
        /// </summary>
        static void OpenDetails(int row)
        {
            // Row numbers follow the order of Stores(), so OpenDetails(1) shows Stores()[1].
            OpenMoon("LocationsPlanetMenu", "Locations");
            DeviceHost.Tap("near_me_entry_name:" + row);
        }

        /// <summary>
        /// Clears storage and LoadedData.favoriteLocations together, because clearing only one
        /// would leave favourites the screen could still show.
        /// </summary>
        static void ForgetFavourites()
        {
            foreach (FavoriteLocation favorite in FavoriteLocationRepository.GetFavoriteLocations())
            {
                FavoriteLocationRepository.DeleteFavoriteLocation(favorite);
            }
            LoadedData.favoriteLocations.Clear();
        }

        /// <summary>
        /// The star writes the device's storage on a thread of its own.
        /// </summary>
        static bool Stored(int locationId, bool expected)
        {
            // Polls up to 20 times at 100 ms, about two seconds, until presence matches expected,
            // then returns the real presence. A timeout therefore makes the caller's assertion
            // fail. Example: a row written after 300 ms ends the loop at i = 3 and returns true.
            for (int i = 0; i < 20 && (FavoriteLocationRepository.GetFavoriteLocation(locationId) != null) != expected; i++)
            {
                DeviceHost.Wait(100);
            }
            return FavoriteLocationRepository.GetFavoriteLocation(locationId) != null;
        }

        [Fact]
        public void TheStoreListShowsEachStoresNameAddressAndLogo()
        {
            app.Home();

            OpenMoon("LocationsPlanetMenu", "Locations");

            Assert.IsType<NearMeActivity>(DeviceHost.FrontActivity);
            // Assert.Equal on sequences compares in order, so this also checks that the list keeps
            // the server's order.
            Assert.Equal(Stores().Select(s => s.LocationName), Texts("near_me_entry_name"));
            Assert.Equal(Stores().Select(s => s.Address1), Texts("near_me_entry_address"));
            // Each logo URL is SharedClient._imageUrl + "CRMDocuments/" + BrandLogoPath; a row
            // with no bitmap yields null and fails the match.
            Assert.Equal(Stores().Select(s => SharedClient._imageUrl + "CRMDocuments/" + s.BrandLogoPath),
                DeviceHost.FindViewsByIdName("near_me_entry_image_store").Select(v => ((ImageView)v).ImageBitmap?.Source));
        }

        [Fact]
        public async Task WithASingleStoreItsDetailsShowInPlaceOfTheList()
        {
            app.Home();
            OpenMoon("LocationsPlanetMenu", "Locations");
            // RemoveAll(others.Contains) leaves only the first store. AddRange in finally appends
            // the others after it, so the original order comes back.
            List<StoreRecord> others = Stores().Skip(1).ToList();
            lock (ServerHost.Data)
            {
                ServerHost.Data.Stores.RemoveAll(others.Contains);
            }
            try
            {
                // The refresh fetches the shortened list from the server, which switches the
                // screen to the single-store layout.
                DeviceHost.Tap("header_refresh_button");

                Assert.Empty(DeviceHost.FindViewsByIdName("near_me_entry_name"));
                Assert.Null(DeviceHost.OpenDialog);
                Assert.Equal(Stores()[0].Address1, Text("near_me_details_address"));
                // With one store the details have no close or favourite button, because there is
                // no list to return to.
                Assert.Empty(DeviceHost.FindViewsByIdName("near_me_details_close"));
                Assert.Empty(DeviceHost.FindViewsByIdName("nearme_btn_favorite"));
            }
            finally
            {
                lock (ServerHost.Data)
                {
                    ServerHost.Data.Stores.AddRange(others);
                }
                // Reloads the app's locations so later tests start with the full store list.
                await DataLoader.LoadLocationsAndMultipleLocationsValue();
            }
        }

        /// <summary>
        /// Store 103 lies at 0,0 and gets no marker.
        /// </summary>
        [Fact]
        public void TheMapHasAMarkerForEachStoreWithCoordinatesAndItsInfoWindowOpensTheDetails()
        {
            app.Home();

            OpenMoon("LocationsPlanetMenu", "Map");

            var content = (ViewGroup)DeviceHost.FindViewByIdName("nearme_lay_contentlayout");
            GoogleMap map = ((MapView)content.GetChildAt(0)).Map;
            // Markers are expected for the first two stores only, in server order, each titled
            // with the name and carrying the address as snippet.
            Assert.Equal(Stores().Take(2).Select(s => s.LocationName + "/" + s.Address1), map.Markers.Select(m => m.Title + "/" + m.Snippet));

            // Clicking marker 1 must lead to the details of Stores()[1].
            DeviceHost.ClickMapMarker(1);

            Assert.Equal(Stores()[1].LocationName, Text("nearme_post_storename"));
        }

        [Fact]
        public void GoingBackToTheMapTabTakesOffTheEarlierMap()
        {
            app.Home();
            OpenMoon("LocationsPlanetMenu", "Map");
            // The map fragment is found by its tag before the tab switch so it can be compared
            // with the one created afterwards.
            Fragment first = DeviceHost.FrontActivity.FragmentManager.FindFragmentByTag("map_fragment");

            // Going to the details tab and back creates a new map fragment. The old one must be
            // removed, not just hidden, so only one map with two markers remains.
            DeviceHost.Tap("nearme_btn_details");
            DeviceHost.Tap("nearme_btn_map");

            Fragment second = DeviceHost.FrontActivity.FragmentManager.FindFragmentByTag("map_fragment");
            Assert.NotSame(first, second);
            Assert.False(first.IsAdded);
            Assert.True(second.IsAdded);
            var content = (ViewGroup)DeviceHost.FindViewByIdName("nearme_lay_contentlayout");
            Assert.Equal(2, ((MapView)content.GetChildAt(0)).Map.Markers.Count);
        }

        /// <summary>
        /// The favourites tab shows the "none" layout until a star is marked.
        /// </summary>
        [Theory]
        [InlineData(1, true)]
        [InlineData(2, false)]
        [InlineData(3, true)]
        public void EachTapOnAStoresStarFlipsItAndTheFavouritesTabListsExactlyTheMarkedStores(int taps, bool marked)
        {
            app.Home();
            // Starts with no favourites, so the favourites tab must show its empty message.
            ForgetFavourites();
            try
            {
                OpenMoon("LocationsPlanetMenu", "Favorites");
                Assert.Contains("You have no favorite locations yet.", DeviceHost.DescribeScreen());
                // Switches to the list tab, where row 1's star can be tapped.
                DeviceHost.Tap("nearme_btn_details");

                // Each tap flips the star, so odd counts end marked: 3 taps go on, off, on.
                for (int i = 0; i < taps; i++)
                {
                    DeviceHost.Tap("near_me_entry_image_favorite:1");
                }

                Assert.Equal(marked ? Resource.Drawable.favorite_icon_on : Resource.Drawable.favorite_icon_off,
                    ((ImageView)DeviceHost.FindViewByIdName("near_me_entry_image_favorite", 1)).ImageResourceId);
                // Stored waits for the background write whether it adds or deletes the row.
                Assert.Equal(marked, Stored(Stores()[1].LocationId, marked));
                // Returning to the favourites tab must list only the marked store, or the empty
                // message when none is marked.
                DeviceHost.Tap("nearme_btn_favorite");
                Assert.Equal(marked ? new[] { Stores()[1].LocationName } : new string[0], Texts("near_me_entry_name"));
                Assert.Equal(!marked, DeviceHost.DescribeScreen().Contains("You have no favorite locations yet."));
            }
            finally
            {
                ForgetFavourites();
            }
        }

        [Fact]
        public void FavouritesSurviveARestartOfTheApp()
        {
            app.Home();
            ForgetFavourites();
            try
            {
                OpenMoon("LocationsPlanetMenu", "Locations");
                DeviceHost.Tap("near_me_entry_image_favorite:0");
                DeviceHost.Tap("near_me_entry_image_favorite:2");
                Assert.True(Stored(Stores()[0].LocationId, true) && Stored(Stores()[2].LocationId, true));

                // After stopping the app, favourites can come only from storage.
                DeviceHost.Stop();
                // A new process starts without what the app held in memory.
                LoadedData.favoriteLocations.Clear();
                app.Home();
                OpenMoon("LocationsPlanetMenu", "Favorites");

                // Favourites are listed in server store order, not in tap order.
                Assert.Equal(new[] { Stores()[0].LocationName, Stores()[2].LocationName }, Texts("near_me_entry_name"));
            }
            finally
            {
                ForgetFavourites();
            }
        }

        [Fact]
        public void AStoreThatAnotherAccountOnThePhoneFavouritedIsNotTheMembersFavouriteAndItsStarKeepsTheOthersRow()
        {
            app.Home();
            ForgetFavourites();
            int locationId = Stores()[1].LocationId;
            // A row for the same store under the next account id stands for another account on the
            // phone.
            var other = new FavoriteLocation { accountId = StaticUtilities.StaticAccountIdInt + 1, locationId = locationId };
            FavoriteLocationRepository.InsertFavoriteLocation(other);
            try
            {
                // The single-store lookup ignores the other account's row, so the store is not yet
                // this member's favourite.
                Assert.Null(FavoriteLocationRepository.GetFavoriteLocation(locationId));

                OpenMoon("LocationsPlanetMenu", "Locations");
                DeviceHost.Tap("near_me_entry_image_favorite:1");
                // The star writes the device's storage on a thread of its own.
                for (int i = 0; i < 20 && !FavoriteLocationRepository.GetFavoriteLocations().Any(f => f.locationId == locationId); i++)
                {
                    DeviceHost.Wait(100);
                }

                // The tap must add this member's own row for the store.
                Assert.Contains(FavoriteLocationRepository.GetFavoriteLocations(), f => f.locationId == locationId);
                // The other account's row is still there to delete.
                Assert.Equal(1, FavoriteLocationRepository.DeleteFavoriteLocation(other));
            }
            finally
            {
                // Runs even when an assertion fails earlier, so the other account's row never
                // carries into later tests.
                FavoriteLocationRepository.DeleteFavoriteLocation(other);
                ForgetFavourites();
            }
        }

        [Fact]
        public void AStoresDetailsShowItsAddressFormattedPhoneAndRowsAndClose()
        {
            app.Home();

            OpenDetails(1);

            Assert.Equal(Stores()[1].LocationName, Text("nearme_post_storename"));
            // The second address line follows Address1 after a line break, and the 10-digit phone
            // is shown formatted.
            Assert.Equal("4500 Plano Pkwy\nSuite B", Text("near_me_details_address"));
            Assert.Equal("(972) 555-0102", Text("near_me_details_phone"));
            Assert.All(new[] { "near_me_details_features", "near_me_details_specials", "near_me_details_services" },
                id => Assert.True(DeviceHost.FindViewByIdName(id).IsShown));

            // Closing dismisses the details dialog and leaves NearMeActivity in front.
            DeviceHost.Tap("near_me_details_close");

            Assert.Null(DeviceHost.OpenDialog);
            Assert.IsType<NearMeActivity>(DeviceHost.FrontActivity);
        }

        [Fact]
        public void ASecondAddressLineShrinksTheAddressToThreeQuartersOfItsSize()
        {
            app.Home();
            OpenDetails(0);
            // Row 0 gives the one-line size to compare with.
            float oneLine = ((TextView)DeviceHost.FindViewByIdName("near_me_details_address")).TextSize;
            DeviceHost.Tap("near_me_details_close");

            DeviceHost.Tap("near_me_entry_name:1");

            Assert.Equal("4500 Plano Pkwy\nSuite B", Text("near_me_details_address"));
            // The check is to three decimal places: a 16 size must become 12.
            Assert.Equal(oneLine * 0.75, ((TextView)DeviceHost.FindViewByIdName("near_me_details_address")).TextSize, 3);
        }

        [Fact]
        public void TappingTheAddressHandsItToTheMapsApp()
        {
            app.Home();
            OpenDetails(1);

            DeviceHost.Tap("near_me_details_address");

            Intent intent = DeviceHost.ExternalIntents.Last();
            Assert.Equal(Intent.ActionView, intent.Action);
            // The geo query holds the first address line, city and state with spaces
            // percent-encoded; the second line is not included.
            Assert.Equal("geo:0,0?q=4500%20Plano%20Pkwy%20Plano,%20TX", intent.DataString);
            Assert.Null(DeviceHost.OpenDialog);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CallingAStoreAsksFirstAndOnlyCallHandsTheNumberToTheDialer(bool call)
        {
            app.Home();
            OpenDetails(0);
            DeviceHost.Tap("near_me_details_phone");
            Assert.Equal("(214) 555-0101", Text("dial_confirmation_phone_text"));
            // Counted before the choice, so dismissing can be shown to send no intent.
            int intentsBefore = DeviceHost.ExternalIntents.Count;

            DeviceHost.Tap(call ? "dial_confirmation_call_button" : "dial_confirmation_dismiss_button");

            if (call)
            {
                Intent intent = DeviceHost.ExternalIntents.Last();
                Assert.Equal(Intent.ActionDial, intent.Action);
                // The dialer gets only the digits, while the dialog shows the formatted number.
                Assert.Equal("tel:2145550101", intent.DataString);
            }
            else
            {
                Assert.Equal(intentsBefore, DeviceHost.ExternalIntents.Count);
                Assert.Empty(DeviceHost.FindViewsByIdName("dial_confirmation_phone_text"));
                Assert.Equal(Stores()[0].LocationName, Text("nearme_post_storename"));
            }
        }

        /// <summary>
        /// Store 103 has a 7-digit phone and no fuel, amenities, restaurants or food.
        /// </summary>
        [Theory]
        [InlineData(0, "(214) 555-0101", "Phone,HoursOfOperation,FuelGrades,StoreAmenities,PaymentMethods,Restaurants,Food")]
        [InlineData(2, "555-0103", "Phone,HoursOfOperation,PaymentMethods")]
        public void StoreFeaturesShowOnlyTheSectionsWithData(int row, string phone, string sections)
        {
            app.Home();
            OpenDetails(row);

            DeviceHost.Tap("near_me_details_features");

            Assert.IsType<StoreFeaturesActivity>(DeviceHost.FrontActivity);
            Assert.Equal("Store Features", Text("header_title"));
            Assert.Equal(Stores()[row].LocationName, Text("StoreFeatures_StoreName"));
            // Where keeps this order, so each expected sections string must list its sections in
            // the same order.
            string[] all = { "Phone", "HoursOfOperation", "FuelGrades", "SportsTeamsAvailable", "StoreAmenities", "PaymentMethods", "Restaurants", "Food" };
            Assert.Equal(sections.Split(','), all.Where(s => DeviceHost.FindViewsByIdName("StoreFeatures_" + s + "Label").Count > 0));
            // The formatted phone is the first child of the phone layout.
            Assert.Equal(phone, ((TextView)((ViewGroup)DeviceHost.FindViewByIdName("StoreFeatures_PhoneLayout")).GetChildAt(0)).Text);
        }

        [Theory]
        [InlineData("near_me_details_specials", "In-Store Promos")]
        [InlineData("near_me_details_services", "Coupons")]
        public void AStoresSpecialsAndCouponsRowsOpenThatStoresOffers(string detailsRow, string title)
        {
            app.Home();
            OpenDetails(1);

            DeviceHost.Tap(detailsRow);

            Assert.IsType<StoreDealsCouponsActivity>(DeviceHost.FrontActivity);
            Assert.Equal(title, DeviceHost.FrontActivity.Title);
            // The store id travels to the offers screen as a string extra.
            Assert.Equal(Stores()[1].LocationId.ToString(), DeviceHost.FrontActivity.Intent.GetStringExtra("locationId"));
        }

        [Fact]
        public async Task RefreshReloadsTheStoresFromTheServer()
        {
            app.Home();
            OpenMoon("LocationsPlanetMenu", "Locations");
            // Added after the list is open, so it appears only after the refresh.
            var added = new StoreRecord { LocationId = 104, LocationName = "Template Stores #104 Test Lane", Address1 = "1 Test Ln", City = "Dallas", State = "TX", LocationPhone = "2145550104", BrandLogoPath = "logo_templatestores.png" };
            lock (ServerHost.Data)
            {
                ServerHost.Data.Stores.Add(added);
            }
            try
            {
                Assert.DoesNotContain(added.LocationName, Texts("near_me_entry_name"));

                DeviceHost.Tap("header_refresh_button");

                Assert.Equal(Stores().Select(s => s.LocationName), Texts("near_me_entry_name"));
                Assert.Contains(added.LocationName, Texts("near_me_entry_name"));
            }
            finally
            {
                lock (ServerHost.Data)
                {
                    ServerHost.Data.Stores.Remove(added);
                }
                // Reloads so the removed store leaves the app's cached list too.
                await DataLoader.LoadLocationsAndMultipleLocationsValue();
            }
        }

        [Theory]
        [InlineData("2145550101", "(214) 555-0101")]
        [InlineData("5550103", "555-0103")]
        [InlineData("12145550101", "+1-214-555-0101")]
        [InlineData("214555", "214555")]
        [InlineData(null, "")]
        public void APhoneOf10Or7Or11DigitsIsFormattedAndAnyOtherIsLeftAsItIs(string phone, string expected)
        {
            // Called as an extension method, it runs even on a null string, which yields "". Ten
            // digits become (214) 555-0101, seven become 555-0103, eleven become +1-214-555-0101,
            // and six are returned unchanged.
            Assert.Equal(expected, phone.FormatAsPhoneNumber());
        }
    }
}
