/*
 * Exercises the app's core against the in-process server replacement, comparing what the app
 * loads, stores and decides with the seed records in ServerHost.Data. CoreTests runs the start-up
 * loaders, device registration, encrypted storage, the refresh loop, text scaling and
 * culture-independent config parsing. CoreRuleTests checks planet-layout grouping, the profile
 * field checks and coupon usability. Both classes join the "App" collection, so they share
 * AppFixture and never run in parallel with each other. Several tests swap a shared static or seed
 * value (the layout, the current culture, the scale ratio, event handlers) and put it back in a
 * finally block, so later tests see the original state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.Util;
using Android.Widget;
using TemplateApp.Models;
using TemplateApp.Server;
using TemplateApp.SqliteRepositories;
using TemplateApp.Utilities;
using TemplateApp.WebClients;
using Xunit;

namespace TemplateApp.Tests
{
    /// <summary>
    /// The app's core against the server replacement: the start-up loaders, device registration
    /// and the values stored encrypted on the device.
    /// </summary>
    [Collection("App")]
    public class CoreTests
    {
        /// <summary>
        /// The shared fixture; only the refresh-loop test uses it, to bring the app to its home
        /// screen.
        /// </summary>
        readonly AppFixture app;

        /// <summary>
        /// xUnit passes in the single AppFixture instance that the "App" collection creates.
        /// </summary>
        public CoreTests(AppFixture app)
        {
            this.app = app;
        }

        /// <summary>
        /// Registers a new device with the server and stores its id as MainActivity does.
        /// </summary>
        internal static async Task<int> UseNewDevice(string name)
        {
            // The name is sent as the device's internal id and is also used to build a distinct
            // token, so each caller gets its own server record.
            int deviceId = await SharedClient.RegisterDevice("token-" + name, name);
            // Stored as a string, this overwrites any id an earlier test stored, so the most
            // recently registered device becomes the current one.
            DeviceSpecRepository.UpSertDeviceSpec("device_id", deviceId.ToString());
            return deviceId;
        }

        [Fact]
        public async Task StartUpLoadersFillLoadedDataAndMessagesFromTheServer()
        {
            await UseNewDevice("startup");
            // The phone last looked for messages before the server sent its two.
            DeviceSpecRepository.UpSertDeviceSpec("LastDeviceMessageCheckDate", new DateTime(2025, 1, 1).ToString());

            // Each loader is awaited before the next starts, and each fills static LoadedData
            // fields or the message repository that the assertions below read.
            await DataLoader.LoadPlanetMenuSettings();
            await DataLoader.LoadConfigAttributes();
            await DataLoader.LoadLocationsAndMultipleLocationsValue();
            await DataLoader.LoadNewMessages();
            await DataLoader.LoadDeals();
            await DataLoader.LoadCoupons();

            // Assert.Equal on sequences compares them in order, so the map's keys must be the
            // distinct planet names in the order they first appear in the seed layout.
            Assert.Equal(ServerHost.Data.PlanetLayout.Select(r => r.PlanetName).Distinct(), LoadedData.PlanetMenuSettings.Keys);
            Assert.Equal(new[] { "My Rewards Card", "Profile", "Transaction History", "Notifications" }, LoadedData.PlanetMenuSettings["loyalty"]);
            // A planet with no visible moons still gets a key, with an empty array rather than a
            // missing entry.
            Assert.Empty(LoadedData.PlanetMenuSettings["agerestricted"]);
            Assert.Equal(ServerHost.Data.Config.Count, LoadedData.configAttributes.Count);
            Assert.Equal("templatestores_1", LoadedData.TopicBase);
            Assert.Equal(new Android.Graphics.Color(0x15, 0x65, 0xC0), LoadedData.PrimaryColor);
            Assert.Equal(ServerHost.Data.Stores.Select(s => s.LocationId), LoadedData.locations.Select(l => l.LocationId));
            Assert.True(LoadedData.MultipleLocations);
            Assert.Equal(ServerHost.Data.Deals.Select(d => d.PromoId), LoadedData.deals.Select(d => d.PromoId));
            // The expired (305) and the not yet started (306) coupon are left out.
            Assert.Subset(LoadedData.coupons.Select(c => c.PromoId).ToHashSet(), new HashSet<int> { 301, 302, 303, 304, 307 });
            Assert.DoesNotContain(LoadedData.coupons, c => c.PromoId == 305 || c.PromoId == 306);
            // The message ids are read from the device's store rather than from LoadedData, which
            // shows that the loader persisted them; the count is kept for the repeat check below.
            List<int> storedIds = MessagesRepository.GetAllMessages().Select(m => m.NotificationId).ToList();
            Assert.Contains(401, storedIds);
            Assert.Contains(402, storedIds);

            // The next check starts after the newest message, so nothing comes twice.
            await DataLoader.LoadNewMessages();
            // An unchanged count means the second LoadNewMessages call stored nothing new.
            Assert.Equal(storedIds.Count, MessagesRepository.GetAllMessages().Count);
        }

        [Fact]
        public async Task RegisterDeviceReturnsTheIdTheServerAssignedAndAnotherForASecondDevice()
        {
            int first = await SharedClient.RegisterDevice("token-first", "android-id-first");
            int second = await SharedClient.RegisterDevice("token-second", "android-id-second");

            // Single throws if no record or more than one record has that id, so this also checks
            // that each assigned id is unique in the server's records.
            Assert.Equal("android-id-first", ServerHost.Data.Devices.Single(d => d.DeviceId == first).InternalId);
            Assert.Equal("android-id-second", ServerHost.Data.Devices.Single(d => d.DeviceId == second).InternalId);
            Assert.NotEqual(first, second);
        }

        [Fact]
        public void StoredValuesAreEncryptedAndComeBackWithDecrypt()
        {
            string cardNumber = "636326029990010011";

            // Only the encrypted form reaches the repository, so the value read back below is
            // ciphertext.
            DeviceSpecRepository.UpSertDeviceSpec("UserCardNumber", StaticUtilities.Encrypt(cardNumber));
            string stored = DeviceSpecRepository.ReadDeviceSpecByKeyName("UserCardNumber").KeyValue;

            // On strings, DoesNotContain checks for a substring, so no run of the plain card
            // number may appear in what was stored.
            Assert.DoesNotContain(cardNumber, stored);
            Assert.Equal(cardNumber, StaticUtilities.Decrypt(stored));
            // Sign-out stores "", which must still read as no card.
            Assert.Equal("", StaticUtilities.Decrypt(""));
        }

        /// <summary>
        /// The home screen starts the refresh loop; a pass must wait for every loader, not only the
        /// last one added, before it raises OnRefresh. Waits for the next pass (up to 30 s).
        /// </summary>
        [Fact]
        public async Task ARefreshPassRaisesOnRefreshOnlyAfterEveryLoaderHasFinished()
        {
            // Launching or returning to the home screen makes sure the refresh loop is running
            // before the handlers are added.
            app.Home();
            bool slowStarted = false;
            bool slowFinished = false;
            // RunContinuationsAsynchronously keeps the awaiting test from resuming inline inside
            // the refresh loop's OnRefresh call.
            var refreshed = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The slow loader sets a flag when it starts and another after a one-second delay; if
            // OnRefresh fired once only the fast loader had finished, slowFinished would still be
            // false.
            AutoRefresh.RefreshEventHandler slowLoader = async () =>
            {
                slowStarted = true;
                await Task.Delay(1000).ConfigureAwait(false);
                slowFinished = true;
            };
            AutoRefresh.RefreshEventHandler fastLoader = () => Task.CompletedTask;
            AutoRefresh.RefreshEventHandler screen = () =>
            {
                // A pass that began before the loaders were added does not count.
                if (slowStarted)
                {
                    // TrySetResult ignores later passes once the first counted pass has set the
                    // result, and the result records whether the slow loader had finished by then.
                    refreshed.TrySetResult(slowFinished);
                }
                return Task.CompletedTask;
            };
            AutoRefresh.OnRefreshData += slowLoader;
            AutoRefresh.OnRefreshData += fastLoader;
            AutoRefresh.OnRefresh += screen;
            try
            {
                // WhenAny returns whichever task finishes first; if the 45000 ms delay wins,
                // Assert.Same fails instead of the test hanging.
                Assert.Same(refreshed.Task, await Task.WhenAny(refreshed.Task, Task.Delay(45000)));
                Assert.True(refreshed.Task.Result);
            }
            finally
            {
                // The events are static, so the handlers are removed even on failure; otherwise
                // they would keep running during later tests.
                AutoRefresh.OnRefreshData -= slowLoader;
                AutoRefresh.OnRefreshData -= fastLoader;
                AutoRefresh.OnRefresh -= screen;
            }
        }

        [Fact]
        public void AdjustForScreenScalesTextByTheRatioAlone()
        {
            // The ratio is a static shared by every test, so it is saved here and restored in
            // finally.
            float ratio = LoadedData.ScaleAdjustmentRatio;
            try
            {
                LoadedData.ScaleAdjustmentRatio = 1.5f;
                var text = new TextView(Android.App.Application.Context);
                // The starting size is 48 px.
                text.SetTextSize(ComplexUnitType.Px, 48);

                // With a ratio of 1.5, 48 px becomes 48 × 1.5 = 72, not 72 × 3 = 216; the density
                // plays no part, and the 3 passed to Assert.Equal is the number of decimal places
                // compared.
                text.AdjustForScreen();

                // The stand-in's density is 3.
                Assert.Equal(72f, text.TextSize, 3);
            }
            finally
            {
                LoadedData.ScaleAdjustmentRatio = ratio;
            }
        }

        [Fact]
        public async Task ConfigNumbersWrittenWithADotReadTheSameOnACommaDecimalDevice()
        {
            // The raw attributes are fetched first; UnpackConfigAttributes then parses them into
            // the typed LoadedData fields.
            await DataLoader.LoadConfigAttributes();
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                // de-DE uses a comma as its decimal separator, so a parse that followed the
                // current culture would not read "0.8" as 0.8.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                DataLoader.UnpackConfigAttributes();
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            // The values are captured from the unpack done under de-DE; the culture has already
            // been restored, but these fields are not re-read until the next unpack.
            float scale = LoadedData.ClubCircleImageScale;
            float minimumZoom = LoadedData.MapMinimumZoomLevel;
            float maximumZoom = LoadedData.MapMaximumZoomLevel;
            // Unpacking again under the restored culture leaves the fields as later tests expect
            // them.
            DataLoader.UnpackConfigAttributes();

            // The seed leaves these to the defaults "0.8", "2.0" and "18.0".
            Assert.Equal((0.8f, 2f, 18f), (scale, minimumZoom, maximumZoom));
        }
    }

    /// <summary>
    /// Rules the core rests on: planet-layout grouping, the profile field checks and coupon
    /// usability.
    /// </summary>
    [Collection("App")]
    public class CoreRuleTests
    {
        /// <summary>
        /// Rows are "planet/moon/exclude/deleted" joined by ';'; the map is "planet:moon,moon"
        /// joined by ';'.
        /// </summary>
        [Theory]
        [InlineData("A/m1/N/N;A/m2/N/N;B/m3/N/N", "A:m1,m2;B:m3", "")]
        [InlineData("A/m1/N/N;A/m2/N/Y;B/m3/N/N", "A:m1;B:m3", "")]
        [InlineData("A/m1/Y/N;A/m2/N/N;B/m3/N/N;C/m4/Y/N", "A:m1,m2;B:m3;C:m4", "A,C")]
        [InlineData("A/m1/N/N;A/m2/Y/N;B/m3/N/N", "A:m1,m2;B:m3", "")]
        [InlineData("A/m1/N/N;B/m2/N/N;A/m3/N/N;C/m4/N/N", "A:m1;B:m2;C:m4", "")]
        public async Task PlanetLayoutGroupsRunsOfRowsAndTakesTheExcludeFlagFromEachRunsFirstRow(string rows, string expectedMap, string expectedExcluded)
        {
            // The seed layout is kept so the finally block can restore it for the other tests.
            List<PlanetMoonRecord> seedLayout = ServerHost.Data.PlanetLayout;
            // The server replacement runs in this process, so the seed object is changed only
            // under its lock, as the other tests here do.
            lock (ServerHost.Data)
            {
                // Each row splits on '/' into planet, moon, exclude flag and deleted flag, in that
                // order.
                ServerHost.Data.PlanetLayout = rows.Split(';').Select(row => row.Split('/')).Select(f => new PlanetMoonRecord
                {
                    PlanetName = f[0],
                    MoonName = f[1],
                    ExcludeFromHomeFlag = f[2],
                    DeletedFlag = f[3]
                }).ToList();
            }
            try
            {
                // From the cases: a deleted row (m2 with deleted "Y") is dropped; an exclude "Y"
                // on a run's second row is ignored; a planet that comes back after another planet
                // (A, B, A) keeps only its first run, so "A:m1;B:m2;C:m4".
                Dictionary<string, string[]> map = await SharedClient.GetPlanetMenuSettings();

                Assert.Equal(expectedMap, string.Join(";", map.Select(p => p.Key + ":" + string.Join(",", p.Value))));
                // excludedPlanets is a static that GetPlanetMenuSettings fills as a side effect;
                // with "A/m1/Y" and "C/m4/Y" it holds "A,C".
                Assert.Equal(expectedExcluded, string.Join(",", LoadedData.excludedPlanets));
            }
            finally
            {
                // The seed layout is restored under the same lock.
                lock (ServerHost.Data)
                {
                    ServerHost.Data.PlanetLayout = seedLayout;
                }
            }
        }

        /// <summary>
        /// With every field required and the stored phone left at its default, this profile passes
        /// every check.
        /// </summary>
        static ProfileInput ValidProfile()
        {
            return new ProfileInput
            {
                Email = "ann.lee@example.com",
                FirstName = "Ann",
                LastName = "Lee",
                Gender = "F",
                Address = "1 Main St",
                City = "Dallas",
                State = "TX",
                Zip = "75201",
                PhoneNumber = "2145559876",
                BirthDay = "15",
                BirthMonth = "06"
            };
        }

        /// <summary>
        /// Every field required or every field optional, with storedPhone as the member's own
        /// phone number (a number equal to it is not checked with the server).
        /// </summary>
        static void AllFieldsRequired(bool required, string storedPhone = "2145559876")
        {
            // InputField is replaced as a whole, with one RegistrationField for every ReqType
            // value, so no field keeps a setting from an earlier test.
            InputValidator.InputField = Enum.GetValues(typeof(InputValidator.ReqType)).Cast<InputValidator.ReqType>()
                .ToDictionary(type => type, type => new RegistrationField { FieldType = (int)type, IsRequired = required });
            // The stored number stands for the member's own phone, which decides whether the
            // entered number is sent to the server.
            DeviceSpecRepository.UpSertDeviceSpec("UserPhoneNumber", storedPhone);
        }

        /// <summary>
        /// failMessage starts as "" and programId as 0, so a value the validator never sets reads
        /// back as "" or 0.
        /// </summary>
        static string Validate(ProfileInput profile, out bool valid, out int programId)
        {
            string failMessage = "";
            programId = 0;
            valid = InputValidator.InputIsValid(profile, ref failMessage, ref programId);
            return failMessage;
        }

        [Theory]
        [InlineData(nameof(ProfileInput.FirstName), "First Name is Required")]
        [InlineData(nameof(ProfileInput.LastName), "Last Name is Required")]
        [InlineData(nameof(ProfileInput.Email), "Email Address is Required")]
        [InlineData(nameof(ProfileInput.Address), "Address is Required")]
        [InlineData(nameof(ProfileInput.City), "City is Required")]
        [InlineData(nameof(ProfileInput.State), "State is Required")]
        [InlineData(nameof(ProfileInput.Zip), "Zip Code is Required")]
        [InlineData(nameof(ProfileInput.PhoneNumber), "Phone Number is Required")]
        [InlineData(nameof(ProfileInput.BirthMonth), "Birth Month is Required")]
        [InlineData(nameof(ProfileInput.BirthDay), "Birth Day is Required")]
        public void ARequiredFieldLeftEmptyFailsAndAnOptionalOnePasses(string field, string expectedMessage)
        {
            ProfileInput profile = ValidProfile();
            // The field is blanked by reflection, so each InlineData name must match a
            // ProfileInput property, which nameof ensures.
            typeof(ProfileInput).GetProperty(field).SetValue(profile, "");

            AllFieldsRequired(true);
            Assert.Equal(expectedMessage, Validate(profile, out bool valid, out int programId));
            Assert.False(valid);

            // Passing the profile's own phone as the stored one means a blanked phone ("") equals
            // the stored phone and is not sent to the server.
            AllFieldsRequired(false, profile.PhoneNumber);
            Assert.Equal("", Validate(profile, out valid, out programId));
            Assert.True(valid);
            // Without a card number the member joins the main program.
            Assert.Equal(StaticUtilities.StaticProgramIdInt, programId);
        }

        [Theory]
        [InlineData("ann.lee@example.com", "")]
        [InlineData("ann_lee-1@mail.example.co", "")]
        [InlineData("ann.lee.example.com", "Email Address is not formatted correctly")]
        [InlineData("ann.lee@example", "Email Address is not formatted correctly")]
        public void EmailMustHaveAnAtAndADomainWithADot(string email, string expectedMessage)
        {
            ProfileInput profile = ValidProfile();
            profile.Email = email;
            AllFieldsRequired(true);

            // The program id is discarded; "ann.lee@example" fails because its domain has no dot.
            Assert.Equal(expectedMessage, Validate(profile, out bool valid, out _));
            Assert.Equal(expectedMessage == "", valid);
        }

        [Theory]
        [InlineData("12", "31", "")]
        [InlineData("01", "31", "")]
        [InlineData("02", "28", "")]
        [InlineData("02", "29", "")]
        [InlineData("02", "30", "Invalid Birth Day")]
        [InlineData("04", "31", "Invalid Birth Day")]
        [InlineData("13", "01", "Invalid Birth Month")]
        [InlineData("ab", "01", "Birth Month must be a Number")]
        [InlineData("06", "1a", "Birth Day must be a Number")]
        [InlineData("06", "123", "Invalid Birth Day")]
        public void BirthMonthAndDayMustBeNumbersThatMakeADate(string month, string day, string expectedMessage)
        {
            ProfileInput profile = ValidProfile();
            profile.BirthMonth = month;
            profile.BirthDay = day;
            AllFieldsRequired(true);

            // 02/29 passes because no year is given; "123" is a number, so it fails as an invalid
            // day rather than as a non-number.
            Assert.Equal(expectedMessage, Validate(profile, out bool valid, out _));
            Assert.Equal(expectedMessage == "", valid);
        }

        [Theory]
        [InlineData("2145550111", "Phone Number already used by another member")]
        [InlineData("2145559999", "")]
        public void ANewPhoneNumberIsCheckedWithTheServer(string phoneNumber, string expectedMessage)
        {
            // Both numbers differ from the stored 2145559876, so each is checked with the server;
            // in the seed, 2145550111 belongs to another member.
            ProfileInput profile = ValidProfile();
            profile.PhoneNumber = phoneNumber;
            AllFieldsRequired(true);

            Assert.Equal(expectedMessage, Validate(profile, out bool valid, out _));
            Assert.Equal(expectedMessage == "", valid);
        }

        [Theory]
        [InlineData("636326029990010011", "", 1)]
        [InlineData("636326029990099999", "Invalid Card Number", -1)]
        [InlineData("6363260299900A0011", "Card Number must be a Number", 0)]
        public void ACardNumberMustBelongToTheAppsProgram(string cardNumber, string expectedMessage, int expectedProgramId)
        {
            ProfileInput profile = ValidProfile();
            profile.CardNumber = cardNumber;
            AllFieldsRequired(true);

            Assert.Equal(expectedMessage, Validate(profile, out bool valid, out int programId));
            Assert.Equal(expectedMessage == "", valid);
            // From the cases: a card in the app's program gives 1, an unknown card gives -1, and a
            // non-numeric card leaves the starting 0.
            Assert.Equal(expectedProgramId, programId);
        }

        [Fact]
        public void ACouponsTypeSetThroughItsPromotionGivesItsUseLimit()
        {
            // CouponTypeXID is set through a Promotion reference, and the use limit is then read
            // through the Coupon type.
            Promotion promotion = new Coupon();
            promotion.CouponTypeXID = 5;

            Assert.Equal("Limit 1 Per Day", ((Coupon)promotion).UseLimitDescription);
        }

        [Theory]
        [InlineData(true, -1, 1, true, "")]
        [InlineData(false, -1, 1, false, "This coupon is no longer available")]
        [InlineData(true, 1, 2, false, "This coupon is not available yet")]
        [InlineData(true, -2, -1, false, "This coupon has expired")]
        public void ACouponIsUsableOnlyWhileActiveAndBetweenItsDates(bool active, int startDays, int endDays, bool expectedUsable, string expectedMessage)
        {
            // The dates are relative to now: (-1, 1) spans the present, (1, 2) lies in the future
            // and (-2, -1) lies in the past.
            var coupon = new Coupon
            {
                PromoId = 303,
                Active = active,
                StartDateTime = DateTime.Now.AddDays(startDays),
                EndDateTime = DateTime.Now.AddDays(endDays)
            };

            Assert.Equal(expectedUsable, StaticUtilities.IsCouponUsable(coupon, out string errorMessage));
            Assert.Equal(expectedMessage, errorMessage);
        }

        /// <summary>
        /// Coupon 301 may be used once, 302 once a day and 307 twice (seed).
        /// </summary>
        [Theory]
        [InlineData(301, 0, 0, true, "")]
        [InlineData(301, 0, 1, false, "This coupon has already been used")]
        [InlineData(301, 1, 0, false, "This coupon has already been used")]
        [InlineData(302, 1, 0, true, "")]
        [InlineData(302, 1, 1, false, "This coupon has already been used today")]
        [InlineData(307, 0, 1, true, "")]
        [InlineData(307, 0, 2, false, "This coupon has already been used")]
        public async Task ACouponWithAUseLimitIsUsableUntilThisDeviceHasUsedItThatOften(int promoId, int usesYesterday, int usesNow, bool expectedUsable, string expectedMessage)
        {
            // A fresh device per case (the Guid in "N" form has no hyphens) keeps uses recorded by
            // other cases from counting.
            int deviceId = await CoreTests.UseNewDevice("coupons-" + Guid.NewGuid().ToString("N"));
            lock (ServerHost.Data)
            {
                // Uses dated yesterday are written straight into the server's records, under its
                // lock.
                for (int i = 0; i < usesYesterday; i++)
                {
                    ServerHost.Data.Uses.Add(new InteractionRecord { DeviceId = deviceId, PromotionId = promoId, AccountId = 1, InteractionDate = DateTime.Now.AddDays(-1) });
                }
            }
            // Uses made today go through the client, as the app records them.
            for (int i = 0; i < usesNow; i++)
            {
                await SharedClient.UseCoupon(new PromotionInteraction { device_id = deviceId, promotion_id = promoId, account_id = StaticUtilities.StaticAccountIdInt });
            }
            // The coupons are fetched after the uses are recorded; Single throws unless exactly
            // one coupon has this id.
            Coupon coupon = (await SharedClient.GetCoupons()).Single(c => c.PromoId == promoId);

            // For example, 302 with one use yesterday and none today is usable, but one use today
            // gives "already used today"; 307 allows two uses in total.
            Assert.Equal(expectedUsable, StaticUtilities.IsCouponUsable(coupon, out string errorMessage));
            Assert.Equal(expectedMessage, errorMessage);
        }
    }
}
