/*
 * Loyalty tests that drive the rewards, registration, profile, clubs and history screens through
 * DeviceHost and check the outcome on the device or in ServerHost.Data. SignIn always signs out
 * first and starts from the home screen, and SignOut signs out through the UI whenever
 * StaticUtilities.UserSignedIn is set. Every test that signs in signs out again in finally, so the
 * next test starts signed out. Tests that change members, cards or transactions take a JSON
 * snapshot with KeepServerMembers first and restore it after signing out. The last theory calls
 * SharedClient directly, without the UI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using TemplateApp.Controls;
using TemplateApp.Models;
using TemplateApp.Server;
using TemplateApp.SqliteRepositories;
using TemplateApp.Utilities;
using TemplateApp.WebClients;
using Xunit;

namespace TemplateApp.Tests
{
    /// <summary>
    /// The loyalty jobs on the device: sign-in and the rewards card, sign-out, the delete request,
    /// registration, the profile, clubs, transaction history and the points planet.
    /// </summary>
    [Collection("App")]
    public class LoyaltyTests
    {
        /// <summary>
        /// Two member cards in the server data, with 18 and 11 digits. They begin with the two card
        /// prefixes used in the last theory, 63632602999 and 401224.
        /// </summary>
        const string SmithCard = "636326029990010011";
        const string GarciaCard = "40122400033";

        readonly AppFixture app;

        public LoyaltyTests(AppFixture app)
        {
            this.app = app;
        }

        /// <summary>
        /// Gives null when the view is not on screen.
        /// </summary>
        static string Text(string id)
        {
            return ((TextView)DeviceHost.FindViewByIdName(id))?.Text;
        }

        /// <summary>
        /// Fails through RequireView when the field is missing.
        /// </summary>
        static void Type(string id, string text)
        {
            DeviceHost.TypeText(DeviceHost.RequireView(id), text);
        }

        static void OpenRewards()
        {
            DeviceHost.Tap("ivBtnDrawerMenu");
            // Drawer item 0 opens the rewards screen, which the assertion confirms.
            DeviceHost.Pick(DeviceHost.RequireView("left_navigation_drawer"), 0);
            Assert.IsType<MyRewardsActivity>(DeviceHost.FrontActivity);
        }

        /// <summary>
        /// Signing out first means every sign-in starts from the signed-out form on the home path.
        /// </summary>
        void SignIn(string number, string lastName, bool saveCard = false)
        {
            SignOut();
            OpenRewards();
            Type("txt_card_number", number);
            Type("txt_last_name", lastName);
            if (saveCard)
            {
                DeviceHost.Tap("chk_save_card");
            }
            DeviceHost.Tap("btn_go");
            // The sign-in ends in a continuation that the settling does not always wait for.
            for (int i = 0; i < 50 && DeviceHost.FindViewByIdName("lbl_error_start")?.Visibility == ViewStates.Visible; i++)
            {
                DeviceHost.Wait(100);
            }
        }

        void SignOut()
        {
            app.Home();
            // Only a signed-in user sees btn_signOut. Its confirmation dialog is accepted, then
            // the app returns home.
            if (StaticUtilities.UserSignedIn)
            {
                OpenRewards();
                DeviceHost.Tap("btn_signOut");
                DeviceHost.ClickDialogButton(DialogButtonType.Positive);
                app.Home();
            }
        }

        /// <summary>
        /// Keeps the server's members, cards and transactions and gives back what puts them back.
        /// </summary>
        static Action KeepServerMembers()
        {
            // Serialising to JSON copies the lists. Later edits to the objects in them, such as
            // points or an email, do not reach the snapshot.
            ServerData data = ServerHost.Data;
            string members, cards, transactions;
            lock (data)
            {
                members = JsonConvert.SerializeObject(data.Members);
                cards = JsonConvert.SerializeObject(data.Cards);
                transactions = JsonConvert.SerializeObject(data.Transactions);
            }
            // The restore builds new lists and swaps them into ServerData under the lock,
            // replacing the lists the test changed.
            return () =>
            {
                lock (data)
                {
                    data.Members = JsonConvert.DeserializeObject<List<MemberRecord>>(members);
                    data.Cards = JsonConvert.DeserializeObject<List<CardRecord>>(cards);
                    data.Transactions = JsonConvert.DeserializeObject<List<TransactionRecord>>(transactions);
                }
            };
        }

        static T Planet<T>() where T : PlanetMenu
        {
            var layout = (ViewGroup)DeviceHost.RequireView("button_layout");
            // OfType<T> also accepts subclasses. Single throws unless exactly one planet of that
            // kind is shown.
            return Enumerable.Range(0, layout.ChildCount).Select(layout.GetChildAt).OfType<T>().Single();
        }

        static bool Drew(View view, string text)
        {
            return view.LastDrawing.Drawn.Any(item => item.Text == text);
        }

        static void TouchPlanet(PlanetMenu menu)
        {
            // The planet is the first bitmap in its last drawing.
            RectF planet = menu.LastDrawing.Drawn.First(item => item.Bitmap != null).Bounds;
            DeviceHost.Touch(menu, planet.CenterX(), planet.CenterY());
        }

        /// <summary>
        /// Shows the planet's moons if they are hidden and taps the moon with that title.
        /// </summary>
        static void TapMoon(PlanetMenu menu, string title)
        {
            // Moon labels are drawn with a space on each side. If the label is not drawn, the
            // moons are hidden and the planet is touched to show them.
            if (!Drew(menu, " " + title + " "))
            {
                TouchPlanet(menu);
            }
            List<Canvas.DrawnItem> drawn = menu.LastDrawing.Drawn;
            int label = drawn.FindIndex(item => item.Text == " " + title + " ");
            // A moon's bitmap is the last bitmap drawn before its label. If the label is still
            // missing, FindIndex gives -1, Take yields nothing and Last throws.
            RectF moon = drawn.Take(label).Last(item => item.Bitmap != null).Bounds;
            DeviceHost.Touch(menu, moon.CenterX(), moon.CenterY());
        }

        [Fact]
        public void SignInWithCardShowsTheCardAndASavedCardFillsTheFormNextTime()
        {
            try
            {
                SignIn(SmithCard, "Smith", saveCard: true);

                Assert.True(StaticUtilities.UserSignedIn);
                Assert.Equal(SmithCard, Text("txt_my_rewards"));
                // The barcode image holds a UPC-A value built from the card, not the card number
                // itself.
                Assert.Equal("barcode UPC_A: 429990100116", ((ImageView)DeviceHost.RequireView("QrCode")).ImageBitmap.Source);
                Assert.Equal("SYRALIA Bucks: 12", Text("txt_syralia_bux"));

                SignOut();
                OpenRewards();
                // Because the card was saved, the form fills in its number after sign-out.
                Assert.Equal(SmithCard, Text("txt_card_number"));
            }
            finally
            {
                SignOut();
                // Clears the saved card so later tests see an empty number field.
                DeviceSpecRepository.UpSertDeviceSpec("SavedCardNumber", "");
            }
        }

        [Fact]
        public void SignInWithPhoneNumberShowsThatMembersCard()
        {
            try
            {
                SignIn("(469) 555-0133", "garcia");

                Assert.Equal(GarciaCard, Text("txt_my_rewards"));
                // A phone-number sign-in stores that member's point balance in the device spec.
                Assert.Equal("430", DeviceSpecRepository.ReadDeviceSpecByKeyName("UserCardPointBalance").KeyValue);

                SignOut();
                OpenRewards();
                // Without saveCard, the number field is empty after sign-out.
                Assert.Equal("", Text("txt_card_number"));
            }
            finally
            {
                SignOut();
            }
        }

        /// <summary>
        /// Empty numbers are reported as required. Letters, wrong lengths or unknown formats are
        /// invalid, and a blank or one-letter last name is invalid. A wrong last name, an unknown
        /// card or an unknown phone number fails as an invalid login.
        /// </summary>
        [Theory]
        [InlineData("", "Smith", "Number is required")]
        [InlineData("6363a2602999", "Smith", "Number is invalid")]
        [InlineData("123456789012345678", "Smith", "Number is invalid")]
        [InlineData("63632602999001001", "Smith", "Number is invalid")]
        [InlineData("12345", "Smith", "Number is invalid")]
        [InlineData(SmithCard, "", "Last name is invalid")]
        [InlineData(SmithCard, "S", "Last name is invalid")]
        [InlineData(SmithCard, "Smyth", "Invalid login")]
        [InlineData("636326029990040049", "Smith", "Invalid login")]
        [InlineData("9725550122", "Smith", "Invalid login")]
        public void SignInMistakesKeepTheFormWithAMessage(string number, string lastName, string message)
        {
            try
            {
                SignIn(number, lastName);

                Assert.False(StaticUtilities.UserSignedIn);
                // The reason comes first, followed by a fixed line pointing below.
                Assert.StartsWith(message + "\n", Text("lbl_rewards_sign_in_message"));
                Assert.EndsWith("Please see below for more information", Text("lbl_rewards_sign_in_message"));
            }
            finally
            {
                SignOut();
            }
        }

        /// <summary>
        /// Dashes, en and em dashes, spaces, parentheses and outer spaces are dropped. A 20-digit
        /// entry still finds the 18-digit Smith card, and the last name is trimmed. A dotted phone
        /// number is rejected as invalid.
        /// </summary>
        [Theory]
        [InlineData("6363-2602 9990 (0100) 11", "Smith", SmithCard)]
        [InlineData(" 6363\u20132602\u20149990 0100 11 ", "Smith", SmithCard)]
        [InlineData("63632602999001001199", " Smith ", SmithCard)]
        [InlineData("401-224-000-33", "Garcia", GarciaCard)]
        [InlineData("214.555.0111", "Smith", null)]
        public void CardNumberIsNormalisedBeforeItIsChecked(string typed, string lastName, string card)
        {
            try
            {
                SignIn(typed, lastName);

                if (card == null)
                {
                    Assert.Equal("Number is invalid\nPlease see below for more information", Text("lbl_rewards_sign_in_message"));
                }
                else
                {
                    Assert.Equal(card, Text("txt_my_rewards"));
                }
            }
            finally
            {
                SignOut();
            }
        }

        [Theory]
        [InlineData(SmithCard, "Smith", "barcode UPC_A: 429990100116")]
        [InlineData("636326029995012345", "Smith", "barcode UPC_A: 429995123455")]
        [InlineData(GarciaCard, "Garcia", "barcode UPC_A: 401224000331")]
        public void CardBarcodeIsRebuiltForItsKindOfCard(string card, string lastName, string barcode)
        {
            Action putBack = KeepServerMembers();
            try
            {
                lock (ServerHost.Data)
                {
                    // Adds the card to customer 1001, the member signed in as Smith, when the
                    // server lacks it. KeepServerMembers removes it again afterwards.
                    if (ServerHost.Data.FindCard(card) == null)
                    {
                        ServerHost.Data.Cards.Add(new CardRecord { CardId = ServerHost.Data.NextId(), CardNumber = card, ProgramId = 1, CustId = 1001 });
                    }
                }

                SignIn(card, lastName);

                Assert.Equal(card, Text("txt_my_rewards"));
                Assert.Equal(barcode, ((ImageView)DeviceHost.RequireView("QrCode")).ImageBitmap.Source);
            }
            finally
            {
                SignOut();
                putBack();
            }
        }

        [Fact]
        public void SignOutAsksFirstAndNoKeepsTheMemberSignedIn()
        {
            try
            {
                SignIn(SmithCard, "Smith");
                // The device id identifies this device's link to the member on the server.
                int deviceId = int.Parse(DeviceSpecRepository.ReadDeviceSpecByKeyName("device_id").KeyValue);

                DeviceHost.Tap("btn_signOut");
                Assert.Equal("Really Sign Out?", ((AlertDialog)DeviceHost.OpenDialog).Message);
                // Declining the confirmation leaves the member signed in and the card shown.
                DeviceHost.ClickDialogButton(DialogButtonType.Negative);
                Assert.True(StaticUtilities.UserSignedIn);
                Assert.Equal(SmithCard, Text("txt_my_rewards"));

                DeviceHost.Tap("btn_signOut");
                DeviceHost.ClickDialogButton(DialogButtonType.Positive);

                Assert.False(StaticUtilities.UserSignedIn);
                Assert.NotNull(DeviceHost.FindViewByIdName("btn_go"));
                lock (ServerHost.Data)
                {
                    // Signing out marks the device-member link inactive instead of removing it, so
                    // Single still finds it.
                    Assert.False(ServerHost.Data.DeviceMembers.Single(l => l.DeviceId == deviceId && l.LoyaltyNumber == SmithCard).Active);
                }
            }
            finally
            {
                SignOut();
            }
        }

        [Fact]
        public void DeleteRequestEmailsTheServerAndSignsOut()
        {
            try
            {
                SignIn(GarciaCard, "Garcia", saveCard: true);
                // The email count before the request, so the new email can be taken with Skip.
                int emails = ServerHost.Data.Emails.Count;

                DeviceHost.Tap("btn_delete");
                DeviceHost.ClickDialogButton(DialogButtonType.Positive);

                lock (ServerHost.Data)
                {
                    EmailRecord email = ServerHost.Data.Emails.Skip(emails).Single();
                    // The delete request is sent as email type 10, with the card number and the
                    // member's email from the server record.
                    Assert.Equal(10, email.EmailType);
                    Assert.Contains("Card Number: " + GarciaCard, email.BodyText);
                    Assert.Equal("maria.garcia@example.com", email.UserEmail);
                }
                Assert.Equal("Delete Request Submitted", DeviceHost.Toasts.Last());
                Assert.False(StaticUtilities.UserSignedIn);
                // Even though the card was saved at sign-in, the number field is empty after the
                // delete request.
                Assert.Equal("", Text("txt_card_number"));
            }
            finally
            {
                SignOut();
                DeviceSpecRepository.UpSertDeviceSpec("SavedCardNumber", "");
            }
        }

        /// <summary>
        /// The default month 3 and day 5 become the server birthdate "03/05".
        /// </summary>
        void FillRegistration(string card, string phone, string month = "3", string email = "alex.brown@example.com")
        {
            SignOut();
            OpenRewards();
            DeviceHost.Tap("btn_reg_go");
            Assert.IsType<RegisterActivity>(DeviceHost.FrontActivity);
            Type("RegCardNum", card);
            Type("RegEmail", email);
            Type("RegFirstName", "Alex");
            Type("RegLastName", "Brown");
            Type("RegZip", "75201");
            Type("RegPhone", phone);
            Type("RegBirthMonth", month);
            Type("RegBirthDay", "5");
            DeviceHost.Tap("RegSubmitButton");
        }

        /// <summary>
        /// With an empty card the server issues one new card starting 63632602999. With an unused
        /// card number, that card is used.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("636326029990050052")]
        public void RegisterSignsInTheNewMemberWithSignupPoints(string card)
        {
            Action putBack = KeepServerMembers();
            try
            {
                FillRegistration(card, "2145550177");

                Assert.Equal("Registered Account", DeviceHost.Toasts.Last());
                Assert.True(StaticUtilities.UserSignedIn);
                string shown = Text("txt_my_rewards");
                lock (ServerHost.Data)
                {
                    CardRecord issued = ServerHost.Data.FindCard(shown);
                    MemberRecord member = ServerHost.Data.FindMember(issued.CustId);
                    Assert.Equal("Brown", member.LastName);
                    Assert.Equal("03/05", member.Birthdate);
                    // A new member's card starts with 100 sign-up points.
                    Assert.Equal(100, issued.Points);
                    if (card != "")
                    {
                        Assert.Equal(card, shown);
                    }
                    else
                    {
                        Assert.Single(ServerHost.Data.Cards, c => c.CardNumber == shown);
                        Assert.StartsWith("63632602999", shown);
                    }
                }
            }
            finally
            {
                SignOut();
                putBack();
            }
        }

        [Theory]
        [InlineData("", "2145550177", "13", "alex.brown@example.com", "Invalid Birth Month")]
        [InlineData("", "2145550111", "3", "alex.brown@example.com", "Phone Number already used by another member")]
        [InlineData("", "2145550177", "3", "abc", "Email Address is not formatted correctly")]
        [InlineData(SmithCard, "2145550177", "3", "alex.brown@example.com", "Card is already registered")]
        [InlineData("636326029990099999", "2145550177", "3", "alex.brown@example.com", "Invalid Card Number")]
        public void RegistrationMistakesShowAToastAndCreateNoMember(string card, string phone, string month, string email, string message)
        {
            // The member count before the attempt; a failed registration must leave it unchanged.
            int members = ServerHost.Data.Members.Count;
            try
            {
                FillRegistration(card, phone, month, email);

                Assert.Equal(message, DeviceHost.Toasts.Last());
                Assert.IsType<RegisterActivity>(DeviceHost.FrontActivity);
                // After the error the submit button reads REGISTER again.
                Assert.Equal("REGISTER", Text("RegSubmitButton"));
                Assert.False(StaticUtilities.UserSignedIn);
                Assert.Equal(members, ServerHost.Data.Members.Count);
            }
            finally
            {
                SignOut();
            }
        }

        [Fact]
        public void EditProfileShowsTheServersRecordAndSavesAChange()
        {
            Action putBack = KeepServerMembers();
            try
            {
                SignIn(SmithCard, "Smith");
                lock (ServerHost.Data)
                {
                    // Changing the server email after sign-in shows that the profile screen loads
                    // from the server.
                    ServerHost.Data.FindMember(1001).Email = "jane.s@example.com";
                }
                app.Home();
                TapMoon(Planet<LoyaltyPlanetMenu>(), "Profile");
                Assert.Equal("jane.s@example.com", Text("txtEmailAddress"));
                Assert.Equal("07", Text("txtBirthMonth"));

                Type("txtEmailAddress", "abc");
                DeviceHost.Tap("btnUpdateProfile");
                Assert.Equal("Email Address is not formatted correctly", DeviceHost.Toasts.Last());
                // An invalid email is refused on the device and never reaches the server.
                Assert.Equal("jane.s@example.com", ServerHost.Data.FindMember(1001).Email);

                Type("txtEmailAddress", "jane.s@example.com");
                Type("txtCity", "Austin");
                DeviceHost.Tap("btnUpdateProfile");
                Assert.Equal("Updated Profile", DeviceHost.Toasts.Last());
                Assert.Equal("Austin", ServerHost.Data.FindMember(1001).City);

                // Opening the profile again shows the saved city as the server returns it.
                app.Home();
                TapMoon(Planet<LoyaltyPlanetMenu>(), "Profile");
                Assert.Equal("Austin", Text("txtCity"));
            }
            finally
            {
                SignOut();
                putBack();
            }
        }

        [Fact]
        public void EditProfileRefusedByTheServerShowsAMessageAndTurnsTheButtonBack()
        {
            Action putBack = KeepServerMembers();
            try
            {
                SignIn(SmithCard, "Smith");
                app.Home();
                TapMoon(Planet<LoyaltyPlanetMenu>(), "Profile");
                lock (ServerHost.Data)
                {
                    // The member is removed after the profile has loaded, so the server refuses
                    // the update.
                    ServerHost.Data.Members.RemoveAll(m => m.CustId == 1001);
                }

                Type("txtCity", "Austin");
                DeviceHost.Tap("btnUpdateProfile");

                Assert.Equal("Failed to Update Profile, Contact Support", DeviceHost.Toasts.Last());
                // After the refusal the button reads UPDATE again.
                Assert.Equal("UPDATE", Text("btnUpdateProfile"));
            }
            finally
            {
                SignOut();
                putBack();
            }
        }

        [Fact]
        public void RegisterShowsAMessageInsteadOfCrashingWhenALaterServerCallFails()
        {
            Action putBack = KeepServerMembers();
            // The original list is kept so that finally can put it back before sign-out.
            List<ProgramRecord> programs = ServerHost.Data.Programs;
            int crashes = DeviceHost.Crashes.Count;
            try
            {
                // The sign-up points lookup fails on the server; the calls before it answer.
                lock (ServerHost.Data)
                {
                    ServerHost.Data.Programs = null;
                }
                FillRegistration("", "2145550177");

                // No new crash is recorded; the failure ends in a toast instead.
                Assert.Equal(crashes, DeviceHost.Crashes.Count);
                Assert.Equal("Registration Failed, Contact Support", DeviceHost.Toasts.Last());
            }
            finally
            {
                lock (ServerHost.Data)
                {
                    ServerHost.Data.Programs = programs;
                }
                SignOut();
                putBack();
            }
        }

        [Fact]
        public void AnEmptyStoredPromoLevelIsRefreshedAndTheCarWashCardShown()
        {
            try
            {
                SignIn(SmithCard, "Smith");
                // An empty stored promo level makes the rewards screen fetch it again. The loop
                // polls up to 5 s for the value 12.
                DeviceSpecRepository.UpSertDeviceSpec("UserCarWashPromoLevel", "");
                app.Home();
                OpenRewards();

                for (int i = 0; i < 50 && DeviceSpecRepository.ReadDeviceSpecByKeyName("UserCarWashPromoLevel").KeyValue != "12"; i++)
                {
                    DeviceHost.Wait(100);
                }
                Assert.Equal("12", DeviceSpecRepository.ReadDeviceSpecByKeyName("UserCarWashPromoLevel").KeyValue);
                Assert.Contains("carwash_card.png", ((ImageView)DeviceHost.RequireView("img_car_wash_card")).Drawable?.ToString());
            }
            finally
            {
                SignOut();
            }
        }

        [Fact]
        public void ABorderedCompleteClubRingSitsInItsCircleBelowTheBanner()
        {
            app.Home();
            Activity home = DeviceHost.FrontActivity;

            List<Canvas.DrawnItem> drawn = UiThread.Invoke(() =>
            {
                // Draws a complete, bordered ring straight onto a 300×200 bitmap on the UI thread
                // and records the drawing calls.
                var ring = new ProgressCircle(home, null) { hasBorder = true, progress = 1 };
                var canvas = new Canvas(Bitmap.CreateBitmap(300, 200, Bitmap.Config.Argb8888));
                ring.Draw(canvas);
                return canvas.Drawn;
            });

            // Height 200 keeps 30 for the banner, so the circle spans 30 to 200 and the arc is inset
            // by 7.5% of the circle's height.
            RectF circle = drawn.Single(d => d.Kind == "circle").Bounds;
            RectF arc = drawn.Single(d => d.Kind == "arc").Bounds;
            Assert.Equal(new[] { 30f, 200f }, new[] { circle.Top, circle.Bottom });
            Assert.Equal(new[] { 43f, 187f }, new[] { arc.Top, arc.Bottom });
        }

        [Fact]
        public void ClubsPlanetOpensSignInThenTheMembersClubsOrThePrompt()
        {
            List<PlanetMoonRecord> layout = ServerHost.Data.PlanetLayout;
            try
            {
                // With a points planet the home leaves the clubs planet out, so the server's layout
                // drops it and the app starts again to load it.
                lock (ServerHost.Data)
                {
                    ServerHost.Data.PlanetLayout = layout.Where(r => !r.PlanetName.Equals("points", StringComparison.OrdinalIgnoreCase)).ToList();
                }
                SignOut();
                // Goes back and home again so the layout without the points planet is shown.
                DeviceHost.Back();
                app.Home();

                // A signed-out member who touches the clubs planet gets the rewards sign-in
                // screen.
                TouchPlanet(Planet<ClubsPlanetMenu>());
                Assert.IsType<MyRewardsActivity>(DeviceHost.FrontActivity);

                SignIn(SmithCard, "Smith");
                app.Home();
                TouchPlanet(Planet<ClubsPlanetMenu>());
                Assert.IsType<ClubsActivity>(DeviceHost.FrontActivity);
                Assert.Equal("Car Wash Club: buy 5, get 1 free", Text("txtFeatureDesc"));
                // The Smith member's two clubs show their current and required counts, 8/10 and
                // 3/12.
                Assert.Equal(new[] { "8/10", "3/12" }, DeviceHost.FindViewsByIdName("txtCurrentRequiredActivity").Select(v => ((TextView)v).Text));

                // The Johnson member belongs to no club, so no progress image is shown, only the
                // prompt.
                SignIn("636326029990020025", "Johnson");
                app.Home();
                TouchPlanet(Planet<ClubsPlanetMenu>());
                Assert.IsType<ClubsActivity>(DeviceHost.FrontActivity);
                Assert.Null(DeviceHost.FindViewByIdName("progressClubImage"));
                Assert.Contains("not in any clubs", DeviceHost.DescribeScreen());
            }
            finally
            {
                lock (ServerHost.Data)
                {
                    // Puts the original layout back before signing out and returning home.
                    ServerHost.Data.PlanetLayout = layout;
                }
                SignOut();
                DeviceHost.Back();
                app.Home();
            }
        }

        [Fact]
        public void TransactionHistoryShowsSixMonthsAndReloadsForNewDates()
        {
            try
            {
                SignIn(SmithCard, "Smith");
                app.Home();
                TapMoon(Planet<LoyaltyPlanetMenu>(), "Transaction History");

                // The default start is the first day of the month six months back, shown as, for
                // example, "January 01, 2000".
                DateTime start = new DateTime(DateTime.Now.AddMonths(-6).Year, DateTime.Now.AddMonths(-6).Month, 1);
                Assert.Equal(start.ToString("MMMM dd, yyyy"), Text("TransactionHistory_StartDate"));
                // Four transactions fall in the default range; moving the start back to 2000
                // brings in a fifth.
                Assert.Equal(4, DeviceHost.FindViewsByIdName("textview_transaction_store_name").Count);

                DeviceHost.Tap("TransactionHistory_StartDateLayout");
                Type("DatePickerDialog_DatePicker", "2000-01-01");
                DeviceHost.Tap("DatePickerDialog_Button_Done");
                Assert.Equal(5, DeviceHost.FindViewsByIdName("textview_transaction_store_name").Count);

                // The end picker does not go below the day after the start.
                DeviceHost.Tap("TransactionHistory_EndDateLayout");
                // An end date before the start is raised to the day after the start, January 02,
                // 2000. That range holds no transactions.
                Type("DatePickerDialog_DatePicker", "1999-06-01");
                DeviceHost.Tap("DatePickerDialog_Button_Done");
                Assert.Equal("January 02, 2000", Text("TransactionHistory_EndDate"));
                Assert.Empty(DeviceHost.FindViewsByIdName("textview_transaction_store_name"));
            }
            finally
            {
                SignOut();
            }
        }

        [Fact]
        public void PointsPlanetRedrawsTheBalanceAfterTheRefreshPicksUpAServerChange()
        {
            Action putBack = KeepServerMembers();
            try
            {
                SignIn(SmithCard, "Smith");
                app.Home();
                PointsPlanetMenu points = Planet<PointsPlanetMenu>();
                // The planet draws the balance as text, 1250 at first.
                Assert.True(Drew(points, "1250"));

                lock (ServerHost.Data)
                {
                    ServerHost.Data.FindCard(SmithCard).Points = 1300;
                }
                // Polls every 0.5 s for up to 35 s until the refresh redraws the new balance.
                for (int waited = 0; waited < 35000 && !Drew(points, "1300"); waited += 500)
                {
                    DeviceHost.Wait(500);
                }

                Assert.True(Drew(points, "1300"));
            }
            finally
            {
                SignOut();
                putBack();
            }
        }

        /// <summary>
        /// Cards match whatever the case of the last name. A phone number finds a member only when
        /// the prefix list includes that member's card prefix. An unknown card or a wrong last name
        /// finds nobody.
        /// </summary>
        [Theory]
        [InlineData(SmithCard, null, "SMITH", null, SmithCard)]
        [InlineData(null, "2145550111", "Smith", "63632602999\n401224", SmithCard)]
        [InlineData(null, "2145550111", "Smith", "401224", null)]
        [InlineData(null, "4695550133", "Garcia", "63632602999\n401224", GarciaCard)]
        [InlineData("636326029990040049", null, "Smith", null, null)]
        [InlineData(GarciaCard, null, "Smith", null, null)]
        public async Task ServerFindsTheMemberByCardOrPhoneNameAndPrefixes(string card, string phone, string lastName, string prefixes, string found)
        {
            // Calls the web client directly, so no sign-in state on the device is involved.
            CardMemberUser member = await SharedClient.ValidatePostGresCredentials(new ValidateCardRequest
            {
                CardNumber = card,
                AlternateId = phone,
                LastName = lastName,
                CardNumberPrefixes = prefixes?.Split('\n').ToList()
            });

            // A member with an empty card number counts as not found.
            Assert.Equal(found, string.IsNullOrEmpty(member?.CardNumber) ? null : member.CardNumber);
        }
    }
}
