/*
 * Drives the app on the device host against the in-memory server replacement to check the
 * age-restricted area end to end. Every test goes through Run. Run first snapshots the account,
 * config, offers-site settings and both verification record lists under the lock on the server
 * data, then applies the test's change and reloads the config as the app would. Afterwards it
 * signs out, clears the verification values stored on the device, and restores the snapshot.
 * Helpers find views by their resource id name, type into them, touch banners picked by image
 * resource or text, and poll values that background work sets. All tests share one app through the
 * App collection, so they run one at a time, and each depends on Run leaving the state as it found
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using TemplateApp.Controls;
using TemplateApp.Server;
using TemplateApp.SqliteRepositories;
using TemplateApp.Utilities;
using Xunit;

namespace TemplateApp.Tests
{
    /// <summary>
    /// The age-restricted area on the device: the planet's routing, the offers screen, age and
    /// identity verification, consent, the quiz, the verified badge and the second programme.
    /// </summary>
    [Collection("App")]
    public class AgeRestrictedTests
    {
        /// <summary>
        /// The value put into the "External Mobile URL" config. Second-programme tests expect the
        /// opened intent to start with it, and whether it is empty changes the planet's routing.
        /// </summary>
        const string MobileUrl = "https://age.templatestores.example/mobile";
        /// <summary>
        /// Suffixes of the page-one field ids ("etAgeVerify" + name), in the same order as Jane. So
        /// index 2 is Address, 3 is City, 7 is BirthDate and 8 is Email, which is how JaneWith's
        /// indexes are read.
        /// </summary>
        static readonly string[] PageOne = { "FirstName", "LastName", "Address", "City", "State", "ZipCode", "Phone", "BirthDate", "Email" };
        /// <summary>
        /// Page-one values the server's identity data accepts as a known adult: the KnownAdult test
        /// expects LexId 1000000001 and status 1 from them.
        /// </summary>
        static readonly string[] Jane = { "Jane", "Smith", "100 Maple Ave", "Dallas", "TX", "75201", "2145550111", "07/04/1985", "jane.smith@example.com" };

        /// <summary>
        /// Shared app fixture; Home returns the app to its home screen between steps.
        /// </summary>
        readonly AppFixture app;

        public AgeRestrictedTests(AppFixture app)
        {
            this.app = app;
        }

        /// <summary>
        /// Null both when no view has that id and when the view's text is null; the cast throws if
        /// the view is not a TextView.
        /// </summary>
        static string Text(string id) => ((TextView)DeviceHost.FindViewByIdName(id))?.Text;

        /// <summary>
        /// Type name of the activity in front, compared against the expected screen names; null
        /// when none is in front.
        /// </summary>
        static string Front => DeviceHost.FrontActivity?.GetType().Name;

        static void Type(string id, string text) => DeviceHost.TypeText(DeviceHost.RequireView(id), text);

        /// <summary>
        /// Data string of the newest external intent, such as the offers site or second-programme
        /// URL a banner opened; null when none has been sent.
        /// </summary>
        static string LastIntent => DeviceHost.ExternalIntents.LastOrDefault()?.DataString;

        /// <summary>Asserts a value that the app's background work sets, giving it some seconds.</summary>
        static void Expect<T>(T expected, Func<T> actual)
        {
            // Checks up to 100 times, 50 ms apart, so the value gets about five seconds. The final
            // Assert reads the value once more, so a failure reports the last value seen. Equals
            // also copes with null on either side.
            for (int i = 0; i < 100 && !Equals(expected, actual()); i++)
            {
                DeviceHost.Wait(50);
            }
            Assert.Equal(expected, actual());
        }

        /// <summary>Changes the server's data (config reloaded as the app's refresh does), runs the test, then signs out, forgets the device's verification and puts the data back.</summary>
        void Run(Action<ServerData> change, Action test)
        {
            ServerData data = ServerHost.Data;
            string saved;
            int sessions;
            // Starts from the home screen and clears any verification left on the device, so a
            // previous test's stored status cannot send the planet to a later step.
            app.Home();
            Forget();
            lock (data)
            {
                // Only these parts are snapshotted. Reports, Messages, Devices and other appended
                // lists are not restored, which is why tests read the newest entries with Last().
                saved = JsonConvert.SerializeObject(new { data.Account, data.Config, data.Rdcs, data.EaivRecords, data.CyrotorRecords });
                // Quiz sessions are only appended, so the count taken here marks where this test's
                // sessions start.
                sessions = data.QuizSessions.Count;
                change?.Invoke(data);
            }
            try
            {
                // The config is reloaded after the change and before the test, so the app routes
                // by the new flags on the first tap; Wait blocks until the load ends.
                DataLoader.LoadConfigAttributes().Wait();
                test();
            }
            finally
            {
                // Runs even when an assertion failed, so the next test starts signed out and with
                // the seeded data.
                app.Home();
                if (StaticUtilities.UserSignedIn)
                {
                    // Sign-out lives on the rewards screen and needs its confirmation dialog
                    // accepted.
                    OpenRewards();
                    DeviceHost.Tap("btn_signOut");
                    DeviceHost.ClickDialogButton(DialogButtonType.Positive);
                    app.Home();
                }
                Forget();
                lock (data)
                {
                    // Replace makes the snapshot's lists, dictionary and account object take the
                    // place of the current ones. With the default handling, Json.NET would add the
                    // saved items to the existing lists and entries to the dictionary instead.
                    JsonConvert.PopulateObject(saved, data, new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
                    // Drops the sessions added during the test; for example 4 before and 7 now
                    // gives RemoveRange(4, 3).
                    data.QuizSessions.RemoveRange(sessions, data.QuizSessions.Count - sessions);
                }
                // Reloads again so the app's config matches the restored data for the next test.
                DataLoader.LoadConfigAttributes().Wait();
            }
        }

        static void Forget()
        {
            // Each "UserEAIV" + key device spec is set to empty, which makes the app forget any
            // verification state it stored on the device.
            foreach (string key in new[] { "Id", "CardId", "CustId", "CardNum", "LexId", "Status", "TobaccoResponses", "FirstName", "LastName", "Address", "City", "State", "Zip", "Email", "Dob", "Phone" })
            {
                DeviceSpecRepository.UpSertDeviceSpec("UserEAIV" + key, "");
            }
        }

        static void OpenRewards()
        {
            DeviceHost.Tap("ivBtnDrawerMenu");
            // The first entry of the navigation drawer opens the rewards screen, where sign-in and
            // sign-out take place.
            DeviceHost.Pick(DeviceHost.RequireView("left_navigation_drawer"), 0);
        }

        void SignIn(string card, string lastName)
        {
            OpenRewards();
            Type("txt_card_number", card);
            Type("txt_last_name", lastName);
            DeviceHost.Tap("btn_go");
            // Sign-in finishes in the background, so the flag is polled before returning to the
            // home screen that callers start from.
            Expect(true, () => StaticUtilities.UserSignedIn);
            app.Home();
        }

        static void OpenPlanet()
        {
            // Views are read on the UI thread. Single throws unless the button layout holds
            // exactly one child whose type is named AgeRestrictedPlanetMenu.
            PlanetMenu menu = UiThread.Invoke(() =>
            {
                var layout = (ViewGroup)DeviceHost.FindViewByIdName("button_layout");
                return Enumerable.Range(0, layout.ChildCount).Select(layout.GetChildAt).OfType<PlanetMenu>().Single(p => p.GetType().Name == "AgeRestrictedPlanetMenu");
            });
            // The touch point depends on the menu's gravity: 65% across for RIGHT, 50% for CENTER
            // and 35% otherwise, at half the height. For example, a RIGHT menu 400 wide is touched
            // at x 260.
            float x = menu.gravity == PlanetMenu.PlanetMenuGravity.RIGHT ? 0.65f : menu.gravity == PlanetMenu.PlanetMenuGravity.CENTER ? 0.5f : 0.35f;
            DeviceHost.Touch(menu, menu.Width * x, menu.Height / 2f);
        }

        static List<View> Banners(string layout)
        {
            var group = (ViewGroup)DeviceHost.FindViewByIdName(layout);
            // Children of the layout in display order, so BannerNames checks both which banners
            // appear and their order.
            return Enumerable.Range(0, group.ChildCount).Select(group.GetChildAt).ToList();
        }

        /// <summary>
        /// Image buttons are named by their background resource with "_inactive" removed, so active
        /// and inactive forms compare equal. Any other view is cast to TextView and named by its
        /// text, for example "no promotions available".
        /// </summary>
        static string Name(View v) => v is ImageButton ? AppResources.NameOf(v.BackgroundResourceId).Replace("_inactive", "") : ((TextView)v).Text;

        static string BannerNames(string layout) => string.Join(",", Banners(layout).Select(Name));

        /// <summary>
        /// Single requires exactly one banner with that name. The touch lands 10 pixels in from the
        /// banner's top-left corner.
        /// </summary>
        static void TouchBanner(string layout, string name) => DeviceHost.Touch(Banners(layout).Single(v => Name(v) == name), 10, 10);

        /// <summary>
        /// values needs at least nine entries, in PageOne order.
        /// </summary>
        static void FillPageOne(params string[] values)
        {
            for (int i = 0; i < PageOne.Length; i++)
            {
                Type("etAgeVerify" + PageOne[i], values[i]);
            }
        }

        /// <summary>
        /// Copies Jane with one or two entries replaced; the default index2 of -1 matches no entry.
        /// For example, JaneWith(3, "", 7, "01/01/2015") empties City and sets an under-age birth
        /// date.
        /// </summary>
        static string[] JaneWith(int index, string value, int index2 = -1, string value2 = null) => Jane.Select((v, i) => i == index ? value : i == index2 ? value2 : v).ToArray();

        /// <summary>
        /// Fills only as many fields as values are given, in this order, and then submits. Later
        /// fields keep whatever was typed before, so FillSecond("Robert") changes only the first
        /// name.
        /// </summary>
        static void FillSecond(params string[] values)
        {
            string[] ids = { "FirstName", "LastName", "City", "Last4Ssn", "DateOfBirth", "Email" };
            for (int i = 0; i < values.Length; i++)
            {
                Type("EditTextAgeVerify" + ids[i], values[i]);
            }
            DeviceHost.Tap("ButtonAgeVerifySubmit");
        }

        /// <summary>Signs in Maria Garcia, her record on the server at that status, and taps the verified banner.</summary>
        void OpenStep(int status)
        {
            // The server answers requests on other threads under this same lock, so the status is
            // changed inside it.
            lock (ServerHost.Data)
            {
                Maria.EaivStatus = status;
            }
            SignIn("40122400033", "Garcia");
            OpenPlanet();
            TouchBanner("brandButtonLayout", "ageverified");
        }

        /// <summary>
        /// Looked up on each use rather than kept, so it finds the new instance after Run's restore
        /// replaces the list. Single throws if record 3001 is missing or duplicated.
        /// </summary>
        static EaivRecord Maria => ServerHost.Data.EaivRecords.Single(r => r.TalrizoEaivCustId == 3001);

        static void Answer(int question, string text)
        {
            // Each question set has five radio buttons. The one whose text matches is tapped; if
            // none matches, the throw names the missing choice.
            for (int i = 1; i <= 5; i++)
            {
                var choice = (RadioButton)DeviceHost.FindViewByIdName($"quizQuestionSet{question}RadioButton{i}");
                if (choice.Text == text)
                {
                    DeviceHost.Tap(choice);
                    return;
                }
            }
            throw new ArgumentException("no choice " + text);
        }

        /// <summary>
        /// Routing cases: the ODA flag Y opens the offers screen; ODA N with verification Y opens
        /// page one; both N stays on the main screen unless a sole ODA id is set. Level "2" with a
        /// URL opens the choice screen whatever the flags, while level "2" with an empty URL falls
        /// back to the flags.
        /// </summary>
        [Theory]
        [InlineData("Y", "Y", "", "0", true, "AgeRestrictedActivity")]
        [InlineData("Y", "N", "", "0", true, "AgeRestrictedActivity")]
        [InlineData("N", "Y", "", "0", true, "AgeVerifyActivity")]
        [InlineData("N", "Y", "", "2", false, "AgeVerifyActivity")]
        [InlineData("N", "N", "", "0", true, "MainActivity")]
        [InlineData("Y", "Y", "", "2", false, "AgeRestrictedActivity")]
        [InlineData("Y", "Y", "", "2", true, "ChooseAgeRestrictedActivity")]
        [InlineData("N", "Y", "", "2", true, "ChooseAgeRestrictedActivity")]
        [InlineData("N", "N", "", "2", true, "ChooseAgeRestrictedActivity")]
        [InlineData("N", "N", "1", "0", true, "AgeRestrictedActivity")]
        public void PlanetRoutesByFlagsLevelAndUrl(string oda, string eaiv, string soleId, string level, bool url, string screen)
        {
            Run(data =>
            {
                data.Account.OdaEnabledFlag = oda;
                data.Account.EaivEnabledFlag = eaiv;
                data.Config["Talrizo Sole ODA ID"] = soleId;
                data.Config["CYROTOR DPP Level"] = level;
                data.Config["External Mobile URL"] = url ? MobileUrl : "";
            }, () =>
            {
                OpenPlanet();
                Expect(screen, () => Front);
            });
        }

        [Fact]
        public void OffersScreenShowsBannersAndABrandOpensTheOffersSiteAndIsReported()
        {
            Run(null, () =>
            {
                // A member signed in with this card has that number sent as the loyalty id and in
                // the report.
                SignIn("636326029990010011", "Smith");
                OpenPlanet();
                // The verification banner comes first, followed by the configured brands in order.
                Assert.Equal("ageverified,marlboro,copenhagen,skoal", BannerNames("brandButtonLayout"));
                TouchBanner("brandButtonLayout", "skoal");

                var rdc = ServerHost.Data.Rdcs[0];
                // The expected URL carries the touched brand and the loyalty id, with empty lat,
                // lon and color. It ends with the first offers-site record's subscription key and
                // its current production token.
                Assert.Equal("https://offers.templatestores.example/rdcapp/index.html?&brand=skoal&lat=&lon=&color=&loyalty_id=636326029990010011"
                    + $"&subscription-key={rdc.OdaKey}&access-token={rdc.OauthTokenProd}", LastIntent);
                var report = ServerHost.Data.Reports.Last();
                // The click is reported to the server with the brand upper-cased and the card
                // number as loyalty id.
                Assert.Equal(("Clicked Promotion Link", "SKOAL", "636326029990010011"), (report.Event, report.BrandName, report.PatronPointsLoyaltyId));
            });
        }

        /// <summary>
        /// In the first row three names are configured but only two banners appear, so a configured
        /// name does not always give a banner. With base URL "x", the verification flag alone
        /// decides between the verification banner and the "no promotions available" text.
        /// </summary>
        [Theory]
        [InlineData("N", null, "marlboro|other|skoal", "marlboro,skoal")]
        [InlineData("Y", "x", "skoal", "ageverified")]
        [InlineData("N", "x", "skoal", "no promotions available")]
        public void OffersScreenBannersFollowVerificationFlagAndOffersSite(string eaiv, string baseUrl, string brands, string banners)
        {
            Run(data =>
            {
                data.Account.EaivEnabledFlag = eaiv;
                // A null base URL keeps the seeded value.
                data.Config["Talrizo ODA Base Url"] = baseUrl ?? data.Config["Talrizo ODA Base Url"];
                data.Config["Tobacco Promotion Brands"] = brands;
            }, () =>
            {
                OpenPlanet();
                Assert.Equal(banners, BannerNames("brandButtonLayout"));
            });
        }

        [Fact]
        public void ATokenAboutToExpireIsFetchedAgainBeforeTheOffersSiteOpens()
        {
            // An earlier fetch may have left a long-lived token; it is dropped so that the next is short-lived.
            Run(data => { data.Rdcs[0].TokenLifetimeMinutes = 1; data.Rdcs[0].OauthTokenProd = null; }, () =>
            {
                OpenPlanet();
                // The 1-minute lifetime puts the token the screen fetched inside the renewal
                // minute, so the touch must fetch another before the site opens.
                string shownToken = ServerHost.Data.Rdcs[0].OauthTokenProd;
                TouchBanner("brandButtonLayout", "marlboro");

                string usedToken = ServerHost.Data.Rdcs[0].OauthTokenProd;
                Assert.NotEqual(shownToken, usedToken);
                Assert.EndsWith("&access-token=" + usedToken, LastIntent);
            });
        }

        [Fact]
        public void KnownAdultPassesPageOneToConsentWithTheStatusStored()
        {
            Run(null, () =>
            {
                OpenPlanet();
                TouchBanner("brandButtonLayout", "ageverified");
                FillPageOne(Jane);
                DeviceHost.Tap("btnAgeVerifySubmit");

                Expect("CertifyConsent", () => Front);
                var record = ServerHost.Data.EaivRecords.Last();
                // The server stores the first name upper-cased and the birth date changed from
                // MM/dd/yyyy to yyyy-MM-dd, so "07/04/1985" becomes "1985-07-04", together with
                // status 1 and the identity's LexId.
                Assert.Equal(("JANE", "1000000001", 1, "1985-07-04"), (record.FirstName, record.LexId, record.EaivStatus, record.Dob));
                // The device keeps the same status locally; this is what the resume test falls
                // back on.
                Assert.Equal(1, StaticUtilities.GetUserEAIVInformation().eaiv_status);
            });
        }

        [Theory]
        [InlineData("John", "Doe", "07/04/1985")]
        [InlineData("Jane", "Smith", "07/05/1985")]
        public void UnknownIdentityOrWrongBirthDateIsNotVerified(string first, string last, string birthDate)
        {
            Run(null, () =>
            {
                OpenPlanet();
                TouchBanner("brandButtonLayout", "ageverified");
                FillPageOne(first, last, "100 Maple Ave", "Dallas", "TX", "75201", "2145550111", birthDate, "jane.smith@example.com");
                DeviceHost.Tap("btnAgeVerifySubmit");

                Expect("Unable to verify with information provided.", () => Text("tvAgeVerifyErrorMessage"));
                // Records store last names upper-cased, so the check compares against ToUpper.
                Assert.DoesNotContain(ServerHost.Data.EaivRecords, r => r.LastName == last.ToUpper());
            });
        }

        /// <summary>
        /// steps is a "|" list. "pick" selects spinner item 1. "ssn X" types the last four SSN
        /// digits. "addr" takes a comma list, four values per address (street, city, state, zip),
        /// and each of these submits page two.
        /// </summary>
        [Theory]
        [InlineData("ssn 1234", null)]
        [InlineData("ssn 9999|addr 42 Elm St,Austin,TX,78701", null)]
        [InlineData("pick|addr 42 Elm St,Austin,TX,78701", null)]
        [InlineData("pick|addr 9 Birch Ln,Dallas,TX,75204|ssn 1234", null)]
        [InlineData("ssn 123", "Last 4 SSN is required")]
        [InlineData("pick|addr 42 Elm St,Austin,TX,787", "Zip Code is required")]
        [InlineData("pick|addr 9 Birch Ln,Dallas,TX,75204,42 Elm St,,TX,78701", "Second City is required")]
        public void PageTwoVerifiesWithLastFourSsnOrAnotherAddress(string steps, string error)
        {
            Run(null, () =>
            {
                OpenPlanet();
                TouchBanner("brandButtonLayout", "ageverified");
                // A changed street makes page one fail to verify, which opens page two, where the
                // steps run.
                FillPageOne(JaneWith(2, "1 Main St"));
                DeviceHost.Tap("btnAgeVerifySubmit");
                foreach (string[] step in steps.Split('|').Select(s => s.Split(' ', 2)))
                {
                    if (step[0] == "pick")
                    {
                        DeviceHost.Pick(DeviceHost.RequireView("spinner"), 1);
                        continue;
                    }
                    // Every submit first requires the page-two button to be clickable again,
                    // meaning the previous submit has returned.
                    Assert.True(((Button)DeviceHost.RequireView("btnAgeVerifyTwoSubmit")).Clickable);
                    string[] values = step[1].Split(',');
                    for (int i = 0; i < values.Length; i++)
                    {
                        // Values map to etAgeVerifyAddress{n}{suffix} with n = i/4+1 and the
                        // suffix from i%4. For example, value 5 goes to etAgeVerifyAddress2City,
                        // and value 6 left empty in the last row gives "Second City is required".
                        Type(step[0] == "ssn" ? "etAgeVerifySsn4" : "etAgeVerifyAddress" + (i / 4 + 1) + new[] { "", "City", "State", "Zipcode" }[i % 4], values[i]);
                    }
                    DeviceHost.Tap("btnAgeVerifyTwoSubmit");
                }

                Expect(error == null ? "CertifyConsent" : "AgeVerifyActivity", () => Front);
                if (error != null)
                {
                    Expect(error, () => Text("tvAgeVerifyTwoErrorMessage"));
                }
            });
        }

        [Fact]
        public void PageOneMistakesAreListedAndClearAndCancelWorkOnBothPages()
        {
            Run(null, () =>
            {
                OpenPlanet();
                TouchBanner("brandButtonLayout", "ageverified");
                FillPageOne(JaneWith(3, "", 7, "01/01/2015"));
                DeviceHost.Tap("btnAgeVerifySubmit");
                // Page-one errors are listed one per line in field order: the emptied City first,
                // then the too-young birth date.
                Expect("City is required\nBirth Date is less than 21 years old", () => Text("tvAgeVerifyErrorMessage"));

                DeviceHost.Tap("btnAgeVerifyClear");
                // Clear empties all nine page-one fields.
                Assert.All(PageOne, id => Assert.Equal("", Text("etAgeVerify" + id)));
                DeviceHost.Tap("btnAgeVerifyCancel");
                Expect("AgeRestrictedActivity", () => Front);

                TouchBanner("brandButtonLayout", "ageverified");
                FillPageOne(JaneWith(2, "1 Main St"));
                DeviceHost.Tap("btnAgeVerifySubmit");
                // Page two gets a partial SSN so the Clear button has something to empty.
                Type("etAgeVerifySsn4", "12");
                DeviceHost.Tap("btnAgeVerifyTwoClear");
                Expect("", () => Text("etAgeVerifySsn4"));
                DeviceHost.Tap("btnAgeVerifyTwoCancel");
                Expect("AgeRestrictedActivity", () => Front);
            });
        }

        /// <summary>
        /// "young" and "21" are placeholders for computed dates, and a trailing "/" picks the
        /// slashed format. The slashed form reports "Birth Date", the digits-only form "Date of
        /// Birth". Leap years are checked: 02/29/1988 passes, 02/30 and 02/29/1991-style invalid
        /// days fail.
        /// </summary>
        [Theory]
        [InlineData(false, "", "Birth Date is required")]
        [InlineData(false, "07/04", "Birth Date format invalid, MM/DD/YYYY")]
        [InlineData(false, "13/04/1985", "Birth Date has invalid month")]
        [InlineData(false, "07/32/1985", "Birth Date has invalid day")]
        [InlineData(false, "07/04/1899", "Birth Date has invalid year")]
        [InlineData(false, "0704198", "Date of Birth format invalid, MM/DD/YYYY")]
        [InlineData(false, "00041985", "Date of Birth has invalid month")]
        [InlineData(false, "young/", "Birth Date is less than 21 years old")]
        [InlineData(false, "young", "Date of Birth is less than 21 years old")]
        [InlineData(false, "21/", null)]
        [InlineData(false, "21", null)]
        [InlineData(false, "04/31/1990", "Birth Date has invalid day")]
        [InlineData(false, "02301990", "Date of Birth has invalid day")]
        [InlineData(true, "02/30/1990", "Birth Date has invalid day")]
        [InlineData(true, "02291990", "Date of Birth has invalid day")]
        [InlineData(true, "02/29/1988", null)]
        [InlineData(true, "young/", "Birth Date is less than 21 years old")]
        [InlineData(true, "21", null)]
        public void BirthDateMustBeValidAndAtLeast21YearsAgo(bool secondProgramme, string birthDate, string error)
        {
            // Exactly 21 years before today, plus one day for "young", so a young date is one day
            // short of 21 years.
            DateTime born = DateTime.Today.AddYears(-21).AddDays(birthDate.StartsWith("young") ? 1 : 0);
            // For example, "young/" becomes that date as MM/dd/yyyy and "21" becomes it as
            // MMddyyyy; any other input is typed as given.
            birthDate = birthDate.StartsWith("young") || birthDate.StartsWith("21") ? born.ToString(birthDate.EndsWith("/") ? "MM/dd/yyyy" : "MMddyyyy") : birthDate;
            Run(data => data.Config["CYROTOR DPP Level"] = secondProgramme ? "2" : "0", () =>
            {
                OpenPlanet();
                if (secondProgramme)
                {
                    TouchBanner("verticalNavAges", "cyrotor_promos");
                    // City and SSN are left empty, so "Last 4 SSN is required" always comes first
                    // on the second form, followed by the date error if there is one.
                    FillSecond("Jane", "Smith", "", "", birthDate);
                    Expect(string.Join("\n", new[] { "Last 4 SSN is required", error }.Where(e => e != null)), () => Text("TextViewAgeVerifyName"));
                }
                else
                {
                    TouchBanner("brandButtonLayout", "ageverified");
                    // Email is blanked, so "Email is required" always follows and shows whether a
                    // date error was listed before it.
                    FillPageOne(JaneWith(7, birthDate, 8, ""));
                    DeviceHost.Tap("btnAgeVerifySubmit");
                    Expect(string.Join("\n", new[] { error, "Email is required" }.Where(e => e != null)), () => Text("tvAgeVerifyErrorMessage"));
                }
            });
        }

        /// <summary>
        /// Statuses 0 to 3 open page one, consent, the quiz and the verified badge.
        /// </summary>
        [Theory]
        [InlineData(0, "AgeVerifyActivity")]
        [InlineData(1, "CertifyConsent")]
        [InlineData(2, "IdentityQuiz")]
        [InlineData(3, "AgeIdentityVerified")]
        public void SignedInMemberResumesAtTheStepOfTheStatusOnTheServerThenOnTheDevice(int status, string screen)
        {
            Run(null, () =>
            {
                OpenStep(status);
                Expect(screen, () => Front);
                if (status == 0)
                {
                    // At status 0 page one is pre-filled from the member's data.
                    Expect("Maria", () => Text("etAgeVerifyFirstName"));
                }

                // After going back, the banner has to land on the same step again, this time from
                // what the device stored.
                DeviceHost.Back();
                Expect("AgeRestrictedActivity", () => Front);
                TouchBanner("brandButtonLayout", "ageverified");
                Expect(screen, () => Front);
            });
        }

        [Fact]
        public void ConsentNeedsAProductAndTheBoxThenStoresTheChoicesAndOpensTheQuiz()
        {
            Run(null, () =>
            {
                OpenStep(1);
                // Skip leaves consent without changing anything and returns to the offers screen.
                DeviceHost.Tap("button_skip");
                Expect("AgeRestrictedActivity", () => Front);
                TouchBanner("brandButtonLayout", "ageverified");

                DeviceHost.Tap("button_clicked");
                // With nothing checked, both errors are listed, each on its own line.
                Expect("Please check at least one tobacco offer\nPlease check consent box", () => Text("error_text"));
                DeviceHost.Tap("cbxCigarettes");
                DeviceHost.Tap("button_clicked");
                Expect("Please check consent box", () => Text("error_text"));
                DeviceHost.Tap("cbxDip");
                DeviceHost.Tap("cbxConsent");
                DeviceHost.Tap("button_clicked");

                Expect("IdentityQuiz", () => Front);
                // Consent moves the record to status 2, stores the checked products' codes as a
                // comma list and links the member's card id.
                Assert.Equal((2, "7262,7264", 2003), (Maria.EaivStatus, Maria.TobaccoResponses, Maria.CardId));
            });
        }

        [Fact]
        public void QuizRightAnswersEndAtTheVerifiedBadgeWithStatusThreeStoredAndReported()
        {
            Run(null, () =>
            {
                OpenStep(2);
                // These are the right choices of the first question set for this identity.
                Answer(1, "PINE RD");
                Answer(2, "FRISCO");
                Answer(3, "1978");
                DeviceHost.Tap("submitQuizButton");

                Expect("AgeIdentityVerified", () => Front);
                Assert.Equal(3, Maria.EaivStatus);
                Assert.Equal(3, StaticUtilities.GetUserEAIVInformation().eaiv_status);
                // Passing the quiz sends an "EAIV VERIFIED" report with the card number as loyalty
                // id.
                Assert.Equal(("EAIV VERIFIED", "40122400033"), (ServerHost.Data.Reports.Last().Event, ServerHost.Data.Reports.Last().PatronPointsLoyaltyId));
            });
        }

        [Theory]
        [InlineData("wrong", "Unable to verify identity\nwith information provided.")]
        [InlineData("unanswered", "Please select one answer\nfor each question set")]
        [InlineData("velocity", "Too many quiz attempts,\nplease try again later.")]
        [InlineData("one wrong", null)]
        public void QuizFailsOnWrongOrMissingAnswersAndTooManyAttemptsAndAsksMoreAfterOneWrong(string kind, string error)
        {
            Run(data =>
            {
                if (kind == "velocity")
                {
                    // Three recent finished sessions for this identity's key make the server
                    // refuse the next quiz start, so no answers are given.
                    data.QuizSessions.AddRange(Enumerable.Range(0, 3).Select(_ => new QuizSession { SubjectKey = "1000000003", StartedDate = DateTime.Now, Finished = true }));
                }
            }, () =>
            {
                OpenStep(2);
                if (kind != "velocity")
                {
                    // "unanswered" answers only two questions, leaving the third without a choice.
                    Answer(1, kind == "unanswered" ? "PINE RD" : "NONE OF THE ABOVE");
                    Answer(2, kind == "wrong" ? "NONE OF THE ABOVE" : "FRISCO");
                    if (kind != "unanswered")
                    {
                        Answer(3, kind == "wrong" ? "NONE OF THE ABOVE" : "1978");
                    }
                    DeviceHost.Tap("submitQuizButton");
                }
                if (error != null)
                {
                    Expect(error, () => Text("errorQuizTextView"));
                }
                // With one wrong answer, the server opens a second round of questions instead of
                // failing.
                if (kind == "one wrong")
                {
                    Expect("In which month were you born?", () => Text("identityQuestionTwoTextTextView"));
                    Answer(1, "0133");
                    Answer(2, "NOVEMBER");
                    DeviceHost.Tap("submitQuizButton");
                    Expect("AgeIdentityVerified", () => Front);
                }
            });
        }

        [Fact]
        public void VerifiedBadgeShowsTheBrandImagesSizedByTheConfig()
        {
            Run(null, () =>
            {
                OpenStep(3);
                // A name like "a:b" means the view eaiv_image_a shows eaiv_b.png; a plain name is
                // used for both.
                foreach (string name in new[] { "marlboro", "lm", "lm2", "copeskoalred", "copenhagen", "skoaldryblack:skoal", "blackandmild" })
                {
                    var image = (ImageView)DeviceHost.FindViewByIdName("eaiv_image_" + name.Split(':')[0]);
                    Assert.Contains("LoyaltyPromoImages/eaiv_" + name.Split(':').Last() + ".png", image.Drawable?.ToString());
                    // Each image's size comes from the config: 756 wide and 630 high.
                    Assert.Equal((756, 630), (image.LayoutParameters.Width, image.LayoutParameters.Height));
                }
            });
        }

        [Fact]
        public void SecondProgrammeVerifiesAKnownIdentityStoresItAndOpensItsUrl()
        {
            Run(data => data.Config["CYROTOR DPP Level"] = "2", () =>
            {
                OpenPlanet();
                // At level 2 the vertical layout offers both programmes, in this order.
                Assert.Equal("talrizo_promos,cyrotor_promos", BannerNames("verticalNavAges"));
                TouchBanner("verticalNavAges", "cyrotor_promos");
                // All six fields are typed here. The later calls pass four values, so the birth
                // date and email typed now are kept.
                FillSecond("Jane", "Smith", "Dallas", "12", "07/04/1985", "jane.smith@example.com");
                // A two-digit SSN fails the field check before any request is sent.
                Expect("Last 4 SSN is required", () => Text("TextViewAgeVerifyName"));
                FillSecond("Jane", "Smith", "Dallas", "9999");
                Expect("Unable to verify with information provided.", () => Text("TextViewAgeVerifyName"));
                FillSecond("Jane", "Smith", "Dallas", "1234");

                // The URL carries the verified LexId and an empty loyalty id because no member is
                // signed in.
                Expect(MobileUrl + "/?lexid=1000000001&loyaltyid=", () => LastIntent);
                var record = ServerHost.Data.CyrotorRecords.Single();
                // The stored record has status 1, the birth date converted to yyyy-MM-dd, and an
                // RBDS code.
                Assert.Equal((1, "1985-07-04", "RBDS-TS1"), (record.AgeVerificationStatus, record.BirthDate, record.RbdsCode));
            });
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SecondProgrammeMemberAlreadyVerifiedGoesStraightToItsUrl(bool signedIn)
        {
            Run(data =>
            {
                data.Config["CYROTOR DPP Level"] = "2";
                // A status-1 record for this card's member, so that no new verification is needed.
                data.CyrotorRecords.Add(new CyrotorRecord { CyrotorAgeVerificationCustId = 4001, CardId = 2002, CustId = 1002, CardNum = "636326029990020025", LexId = "1000000002", AgeVerificationStatus = 1, FirstName = "ROBERT", LastName = "JOHNSON", City = "PLANO", BirthDate = "1990-02-15" });
            }, () =>
            {
                if (signedIn)
                {
                    SignIn("636326029990020025", "Johnson");
                }
                OpenPlanet();
                TouchBanner("verticalNavAges", "cyrotor_promos");
                if (!signedIn)
                {
                    FillSecond("Robert", "Johnson", "Plano", "0000", "02151990");
                }
                Expect(MobileUrl + "/?lexid=1000000002&loyaltyid=636326029990020025", () => LastIntent);
                // Still one record, so a second verification did not add another.
                Assert.Equal(1, ServerHost.Data.CyrotorRecords.Count);

                if (signedIn)
                {
                    // Back on the form, a submit checks the fields.
                    int crashes = DeviceHost.Crashes.Count;
                    // Back on the form, only the first name is changed and submitted. The crash
                    // count must not grow, and the field errors must show.
                    FillSecond("Robert");
                    Assert.Equal(crashes, DeviceHost.Crashes.Count);
                    Assert.Contains("Last 4 SSN is required", Text("TextViewAgeVerifyName"));
                }
            });
        }

        [Fact]
        public void ConsentUploadFailureLetsTheMemberSendAgain()
        {
            Run(null, () =>
            {
                OpenStep(1);
                DeviceHost.Tap("cbxCigarettes");
                DeviceHost.Tap("cbxConsent");
                // With the network off, the consent upload fails and the error asks the member to
                // try again.
                DeviceHost.SetNetwork(false);
                try
                {
                    DeviceHost.Tap("button_clicked");
                    Expect("Unexpected error occurred.\nPlease try again later.", () => Text("error_text"));
                }
                finally
                {
                    // Restored in finally so later tests keep the network even if the assertion
                    // fails.
                    DeviceHost.SetNetwork(true);
                }

                DeviceHost.Tap("button_clicked");
                Expect("IdentityQuiz", () => Front);
                // The resend stores only the product checked before, so the failed attempt left
                // nothing behind.
                Assert.Equal((2, "7262"), (Maria.EaivStatus, Maria.TobaccoResponses));
            });
        }

        /// <summary>Taps while the server is kept busy and tells whether the UI thread answered meanwhile.</summary>
        static bool UiAnswersWhileServerIsBusy(Action tap)
        {
            // busy signals that the server lock is held; release ends the hold.
            using (var busy = new ManualResetEventSlim())
            using (var release = new ManualResetEventSlim())
            {
                Task server = Task.Run(() =>
                {
                    // Holding the lock blocks every server request that needs the data. The
                    // 10-second wait limits the hold even if release is never set.
                    lock (ServerHost.Data)
                    {
                        busy.Set();
                        release.Wait(10000);
                    }
                });
                // Waits until the lock is taken, so the tap's request is sure to block.
                busy.Wait();
                Task tapping = Task.Run(tap);
                // Gives the tap time to reach its server call before the UI thread is probed.
                Thread.Sleep(500);
                // Runs an empty action on the UI thread. If it does not complete within 2 seconds,
                // the UI thread is taken to be blocked by the waiting request.
                bool answered = Task.Run(() => UiThread.Invoke(() => { })).Wait(2000);
                // Released before waiting on the tasks, so the blocked request and the tap can
                // finish.
                release.Set();
                server.Wait();
                tapping.Wait();
                return answered;
            }
        }

        [Theory]
        [InlineData("2", "talrizo_promos", false, "AgeRestrictedActivity")]
        [InlineData("2", "cyrotor_promos", true, "CyrotorAgeVerifyActivity")]
        [InlineData("0", "ageverified", true, "AgeVerifyActivity")]
        public void ScreensWaitingForTheServerKeepTheUiAnswering(string level, string banner, bool signedIn, string screen)
        {
            Run(data => data.Config["CYROTOR DPP Level"] = level, () =>
            {
                if (signedIn)
                {
                    SignIn("636326029990020025", "Johnson");
                }
                OpenPlanet();

                Assert.True(UiAnswersWhileServerIsBusy(() => TouchBanner(level == "2" ? "verticalNavAges" : "brandButtonLayout", banner)));
                Expect(screen, () => Front);
            });
        }

        /// <summary>
        /// From the choice screen, the offers banner routes by the ODA flag. At level 1, the second
        /// programme's banner keeps the choice screen and opens the mobile URL outside the app.
        /// </summary>
        [Theory]
        [InlineData("2", "Y", "talrizo_promos", "AgeRestrictedActivity")]
        [InlineData("2", "N", "talrizo_promos", "AgeVerifyActivity")]
        [InlineData("1", "Y", "cyrotor_promos", "ChooseAgeRestrictedActivity")]
        public void ChoiceScreenBannersOpenTheirProgramme(string level, string oda, string banner, string screen)
        {
            Run(data =>
            {
                data.Config["CYROTOR DPP Level"] = level;
                data.Account.OdaEnabledFlag = oda;
            }, () =>
            {
                // Intents are counted from this point, so only the ones this test sent are
                // compared.
                int before = DeviceHost.ExternalIntents.Count;
                OpenPlanet();
                TouchBanner("verticalNavAges", banner);
                Expect(screen, () => Front);
                Assert.Equal(level == "1" ? new[] { MobileUrl } : new string[0], DeviceHost.ExternalIntents.Skip(before).Select(i => i.DataString));
            });
        }
    }
}
