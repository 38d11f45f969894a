/*
 * These tests cover the inbox, message storage, the feedback form and the link planets. They drive
 * the running app through DeviceHost and check the results against the in-process server data in
 * ServerHost.Data. A message test adds messages on the server, opens the inbox from the drawer and
 * reads the rows and their unread icons. It then undoes its changes in a finally block through
 * PutBack. Tests that edit server lists lock ServerHost.Data while they do it, and most tests
 * begin with app.Home().
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using TemplateApp.Activities;
using TemplateApp.Controls;
using TemplateApp.Server;
using TemplateApp.SqliteEntities;
using TemplateApp.SqliteRepositories;
using TemplateApp.Utilities;
using Xunit;

namespace TemplateApp.Tests
{
    /// <summary>
    /// xUnit does not run tests of the same collection in parallel, and they share the AppFixture.
    /// The device and server state carry over from one test to the next, so each test cleans up
    /// after itself.
    /// </summary>
    [Collection("App")]
    public class InboxTests
    {
        readonly AppFixture app;

        public InboxTests(AppFixture app)
        {
            this.app = app;
        }

        /// <summary>
        /// The app asks for messages sent from one second after the newest it has, so each test
        /// message is sent at least a second after the one before.
        /// </summary>
        static MessageRecord Send(List<MessageRecord> sent, string title, string body, int? promoId = null, string image = "")
        {
            // Sleeps 1100 ms, a bit over the second that the summary requires.
            Thread.Sleep(1100);
            // The returned record goes into sent so that PutBack can remove exactly these records
            // from the server afterwards.
            MessageRecord message = ServerHost.Data.AddMessage(title, body, promoId, image);
            sent.Add(message);
            return message;
        }

        /// <summary>
        /// Undoes a test's messages on both sides: the server records in sent, and every stored row
        /// on the device whose title matches one of theirs.
        /// </summary>
        static void PutBack(List<MessageRecord> sent)
        {
            // Locks the same object the other tests lock while they change server lists.
            lock (ServerHost.Data)
            {
                // A server record is removed when List.Contains finds it in sent.
                ServerHost.Data.Messages.RemoveAll(sent.Contains);
            }
            // A stored message is matched to a sent one only by title. Any copies with the same
            // title are deleted too, such as the second send in the delete test.
            foreach (Message stored in MessagesRepository.GetAllMessages().Where(m => sent.Any(s => s.Title == m.Title)))
            {
                MessagesRepository.DeleteMessage(stored);
            }
        }

        static void OpenInbox()
        {
            // Drawer item 1 opens the notifications screen, which the assertion confirms.
            DeviceHost.Tap("ivBtnDrawerMenu");
            DeviceHost.Pick(DeviceHost.FindViewByIdName("left_navigation_drawer"), 1);
            Assert.IsType<NotificationsActivity>(DeviceHost.FrontActivity);
        }

        static List<string> Rows()
        {
            // Returns the text of every messageText view, in the order the list shows them.
            return DeviceHost.FindViewsByIdName("messageText").Select(v => ((TextView)v).Text).ToList();
        }

        static int Row(string title)
        {
            // Matching on the title plus a newline keeps a title that is a prefix of another from
            // matching it. An inbox row reads, for example, "Inbox test pizza\nPizza is on". Gives
            // -1 when no row matches, and the tests use that to check that a message is gone.
            return Rows().FindIndex(t => t.StartsWith(title + "\n"));
        }

        static bool Unread(int row)
        {
            // Assumes the icon views line up with the text views. Row i's icon is the i-th
            // messageIconImageView.
            return ((ImageView)DeviceHost.FindViewsByIdName("messageIconImageView")[row]).ImageResourceId == Resource.Drawable.message_icon_unread;
        }

        static PlanetMenu Planet(Type type)
        {
            // Reads the view tree on the UI thread. It returns null when no child has exactly this
            // type, because subclasses do not count.
            return UiThread.Invoke(() =>
            {
                var layout = (Android.Views.ViewGroup)DeviceHost.FindViewByIdName("button_layout");
                return Enumerable.Range(0, layout.ChildCount).Select(i => layout.GetChildAt(i)).OfType<PlanetMenu>().SingleOrDefault(p => p.GetType() == type);
            });
        }

        /// <summary>
        /// Touches the middle of the planet, or of its moon with that title after showing the moons.
        /// </summary>
        static void TouchPlanet(PlanetMenu planet, string moonTitle = null)
        {
            // box(i) gives the bounds of the i-th bitmap in the planet's last drawing. The code
            // takes bitmap 0 as the planet and 1 plus a moon's index as that moon.
            Func<int, RectF> box = index => UiThread.Invoke(() => planet.LastDrawing.Drawn.Where(d => d.Kind == "bitmap").ElementAt(index).Bounds);
            // When no moon has the title, FindIndex gives -1, so moon is 0 and the planet itself
            // is touched.
            int moon = moonTitle == null ? 0 : 1 + Array.FindIndex(planet.moonButtons, m => m.Title == moonTitle);
            // Only the first moon's hidden flag is checked. When moons are hidden, a touch on the
            // planet reveals them first.
            if (moon > 0 && planet.moonButtons[0].hidden)
            {
                DeviceHost.Touch(planet, box(0).CenterX(), box(0).CenterY());
            }
            // box is evaluated again after the first touch, so the bounds come from the drawing
            // that shows the moons.
            DeviceHost.Touch(planet, box(moon).CenterX(), box(moon).CenterY());
        }

        [Fact]
        public void InboxListsMessagesNewestFirstAndOpeningOneMarksItReadAndShowsItsPromotion()
        {
            app.Home();
            var sent = new List<MessageRecord>();
            try
            {
                Send(sent, "Inbox test welcome", "Hello there", image: "msg_inbox.png");
                // The pizza message is sent after the welcome and carries promo 301, so it should
                // be listed directly above the welcome and offer a promotion.
                Send(sent, "Inbox test pizza", "Pizza is on", promoId: 301);
                OpenInbox();
                int pizza = Row("Inbox test pizza");
                Assert.Equal(pizza + 1, Row("Inbox test welcome"));
                // A newly arrived message starts out unread.
                Assert.True(Unread(pizza));

                // Picking a row opens its message dialog and marks only that row read. The welcome
                // row below stays unread.
                DeviceHost.Pick(DeviceHost.FindViewByIdName("Notifications_List"), pizza);

                var dialog = (AlertDialog)DeviceHost.OpenDialog;
                Assert.Equal("Inbox test pizza", dialog.Title);
                Assert.Equal("Pizza is on", dialog.Message);
                Assert.False(Unread(pizza));
                Assert.True(Unread(pizza + 1));
                // The neutral button shows the linked promotion. For promo 301 that is the coupon
                // page titled "$1 Off Any Pizza".
                DeviceHost.ClickDialogButton(DialogButtonType.Neutral);
                Assert.Equal("$1 Off Any Pizza", ((TextView)DeviceHost.FindViewByIdName("couponTitle")).Text);
                DeviceHost.Back();

                DeviceHost.Pick(DeviceHost.FindViewByIdName("Notifications_List"), pizza + 1);
                Assert.Equal("Inbox test welcome", DeviceHost.OpenDialog.Title);
                // The message's image file is shown under the Images/ path.
                Assert.Contains("Images/msg_inbox.png", DeviceHost.DescribeScreen());
                // A message without a promo has no neutral button.
                Assert.Null(((AlertDialog)DeviceHost.OpenDialog).ButtonText(DialogButtonType.Neutral));
                DeviceHost.ClickDialogButton(DialogButtonType.Positive);
                Assert.Null(DeviceHost.OpenDialog);

                // Leaving and opening the inbox again shows that the read state was stored.
                app.Home();
                OpenInbox();
                Assert.False(Unread(Row("Inbox test welcome")));
            }
            finally
            {
                PutBack(sent);
            }
        }

        [Fact]
        public void ADeletedMessageGoesAndDoesNotComeBackWhenTheServerSendsItAgain()
        {
            app.Home();
            var sent = new List<MessageRecord>();
            try
            {
                MessageRecord message = Send(sent, "Inbox test delete", "Delete me");
                OpenInbox();
                DeviceHost.Pick(DeviceHost.FindViewByIdName("Notifications_List"), Row("Inbox test delete"));

                // The negative dialog button deletes the message from the list.
                DeviceHost.ClickDialogButton(DialogButtonType.Negative);

                Assert.Equal(-1, Row("Inbox test delete"));
                // A new server record with the same title and body. After the refresh it still
                // must not show.
                Send(sent, message.Title, message.Body);
                DeviceHost.Tap("header_refresh_button");
                Assert.Equal(-1, Row("Inbox test delete"));
            }
            finally
            {
                PutBack(sent);
            }
        }

        [Fact]
        public void AMessageAddedOnTheServerAppearsInTheOpenInboxAfterTheRefresh()
        {
            app.Home();
            var sent = new List<MessageRecord>();
            try
            {
                OpenInbox();
                // Sent after the inbox is already open, so only a refresh can bring it in.
                Send(sent, "Inbox test refresh", "Arrived later");

                // Polls once a second for up to 35 s. If the row never appears, Row gives -1 and
                // the indexing in Unread fails the test.
                for (int waited = 0; waited < 35000 && Row("Inbox test refresh") < 0; waited += 1000)
                {
                    DeviceHost.Wait(1000);
                }

                Assert.True(Unread(Row("Inbox test refresh")));
            }
            finally
            {
                PutBack(sent);
            }
        }

        /// <summary>
        /// Builds an unsaved message with body "Body", image a.png and promo -1 by default, so
        /// cases differ only in what they pass.
        /// </summary>
        static Message Stored(int notificationId, string title, string image = "a.png", int promo = -1)
        {
            return new Message { NotificationId = notificationId, Title = title, Body = "Body", ImageFileName = image, LinkedPromoId = promo };
        }

        /// <summary>
        /// Cases: same id with a different title is refused, and id 0 with a different title is
        /// kept. The same title, image and promo is refused, while a different image or promo is
        /// kept. The same id is still refused after the first message is deleted.
        /// </summary>
        [Theory]
        [InlineData(1, "Other title", "a.png", -1, false, false)]
        [InlineData(0, "Other title", "a.png", -1, false, true)]
        [InlineData(2, "Same", "a.png", -1, false, false)]
        [InlineData(2, "Same", "b.png", -1, false, true)]
        [InlineData(2, "Same", "a.png", 301, false, true)]
        [InlineData(1, "Other title", "a.png", -1, true, false)]
        public void AMessageIsStoredUnlessItsIdOrAllItsContentIsAlreadyStored(int idOffset, string title, string image, int promo, bool firstDeleted, bool stored)
        {
            app.Home();
            // A per-run tag on every title keeps these rows apart from any others.
            string tag = " " + Guid.NewGuid().ToString("N");
            // Random values step by 3, so each run owns three ids (id, id+1, id+2) that no other
            // value's block overlaps. For example, Next giving 5 yields id 900015, the first
            // message 900016 and the second 900016 or 900017.
            int id = 900000 + new Random().Next(90000) * 3;
            Message first = Stored(id + 1, "Same" + tag);
            Assert.NotEqual(-1, MessagesRepository.InsertMessage(first));
            if (firstDeleted)
            {
                MessagesRepository.DeleteMessage(first);
            }

            // Offset 0 sends NotificationId 0; any other offset sends id plus that offset.
            int result = MessagesRepository.InsertMessage(Stored(idOffset == 0 ? 0 : id + idOffset, title + tag, image, promo));

            // InsertMessage returns -1 when it refuses the message.
            Assert.Equal(stored, result != -1);
            // Expects one row when the second message is refused even if the first was deleted, so
            // GetAllMessages still counts the deleted first row.
            Assert.Equal(stored ? 2 : 1, MessagesRepository.GetAllMessages().Count(m => m.Title.EndsWith(tag)));
            foreach (Message m in MessagesRepository.GetAllMessages().Where(m => m.Title.EndsWith(tag)))
            {
                MessagesRepository.DeleteMessage(m);
            }
        }

        [Fact]
        public void LoadsRunningAtOnceStoreAMessageOnce()
        {
            app.Home();
            string title = "Concurrent " + Guid.NewGuid().ToString("N");

            // Eight inserts of the same content with id 0 at once. Single checks that only one row
            // survived.
            Parallel.For(0, 8, i => MessagesRepository.InsertMessage(Stored(0, title)));

            Assert.Single(MessagesRepository.GetAllMessages(), m => m.Title == title);
            MessagesRepository.DeleteMessage(MessagesRepository.GetAllMessages().Single(m => m.Title == title));
        }

        /// <summary>
        /// Types the four fields, then submits the form.
        /// </summary>
        static void FillFeedback(string name, string phone, string email, string message)
        {
            DeviceHost.TypeText(DeviceHost.RequireView("txtName"), name);
            DeviceHost.TypeText(DeviceHost.RequireView("txtPhone"), phone);
            DeviceHost.TypeText(DeviceHost.RequireView("txtEmail"), email);
            DeviceHost.TypeText(DeviceHost.RequireView("txtMessage"), message);
            DeviceHost.Tap("btnSubmit");
        }

        [Fact]
        public void FeedbackFromThePlanetEmailsTheServerThanksAndCloses()
        {
            app.Home();
            // The email count before the test, so the new email can be taken with Skip.
            int emails = ServerHost.Data.Emails.Count;
            // Touching the planet itself, with no moon, opens the feedback form.
            TouchPlanet(Planet(typeof(FeedbackPlanetMenu)));
            Assert.IsType<FeedbackActivity>(DeviceHost.FrontActivity);
            Assert.Equal("Phone or email is required for reply", ((TextView)DeviceHost.FindViewByIdName("txtFeedbackInstructions")).Text);

            FillFeedback("Jane Smith", "2145550199", "jane.smith@example.com", "Great coffee!");

            Assert.IsType<MainActivity>(DeviceHost.FrontActivity);
            Assert.Equal("Thanks for your feedback!", DeviceHost.Toasts.Last());
            // The device id from the device spec must appear in the email.
            DeviceSpecRepository.TryGetDeviceSpecValue("device_id", out string deviceId);
            lock (ServerHost.Data)
            {
                // Single requires exactly one new email. Removing it leaves the server list as it
                // was before the test.
                EmailRecord email = ServerHost.Data.Emails.Skip(emails).Single();
                ServerHost.Data.Emails.Remove(email);
                Assert.Equal((3, 1, deviceId, "feedback@templatestores.example"), (email.EmailType, email.CompanyId, email.DeviceId, email.RecipientAddress));
                Assert.Equal(("Jane Smith", "2145550199", "jane.smith@example.com"), (email.UserName, email.UserPhone, email.UserEmail));
                // The body lists device, app version, account and the user's fields, each on its
                // own line, with the comments last.
                Assert.Equal("Device ID: " + deviceId + "\nApp Version: 1.0\nAccount ID: 1\nName: Jane Smith\nPhone: 2145550199\nEmail: jane.smith@example.com\nComments: Great coffee!", email.BodyText);
            }
        }

        /// <summary>
        /// A whitespace-only message counts as missing. Several errors are joined by newlines in
        /// the order phone, email, message.
        /// </summary>
        [Theory]
        [InlineData("", "", "", "Message is required")]
        [InlineData("5551234", "", "Hi", "Invalid phone number")]
        [InlineData("", "jane@example", "Hi", "Invalid email")]
        [InlineData("5551234", "jane.example.com", "  ", "Invalid phone number\nInvalid email\nMessage is required")]
        public void FeedbackMistakesShowInTheResultsAndSendNothing(string phone, string email, string message, string results)
        {
            app.Home();
            int emails = ServerHost.Data.Emails.Count;
            // Reaches the form through the "Send Feedback" moon rather than the planet.
            TouchPlanet(Planet(typeof(FeedbackPlanetMenu)), "Send Feedback");

            FillFeedback("Jane", phone, email, message);

            Assert.IsType<FeedbackActivity>(DeviceHost.FrontActivity);
            Assert.Equal(results, ((TextView)DeviceHost.FindViewByIdName("txtResults")).Text);
            Assert.Equal(emails, ServerHost.Data.Emails.Count);
        }

        [Fact]
        public void FeedbackWithoutNetworkShowsTheNoInternetDialogAndSendsNothing()
        {
            app.Home();
            int emails = ServerHost.Data.Emails.Count;
            TouchPlanet(Planet(typeof(FeedbackPlanetMenu)));
            // The network goes off after the form opens and before submit. The finally block turns
            // it back on for later tests.
            DeviceHost.SetNetwork(false);
            try
            {
                FillFeedback("Jane", "", "", "Hello");

                // The presence of Btn_Confirm_Button is taken as the no-internet dialog being
                // shown.
                Assert.NotNull(DeviceHost.FindViewByIdName("Btn_Confirm_Button"));
                Assert.IsType<FeedbackActivity>(DeviceHost.FrontActivity);
                Assert.Equal(emails, ServerHost.Data.Emails.Count);
            }
            finally
            {
                DeviceHost.SetNetwork(true);
            }
        }

        [Theory]
        [InlineData(typeof(PatronOnTheGoPlanetMenu), null, "POTG Url", "https://order.templatestores.example/")]
        [InlineData(typeof(AccountWebsitePlanetMenu), null, "Account Website Url", "https://account.templatestores.example/")]
        [InlineData(typeof(WashClubPlanetMenu), null, "Wash Club Url", "https://wash.templatestores.example/club")]
        [InlineData(typeof(ExternalLinkPlanetMenu), null, "ExternalLink URL", "https://link.templatestores.example/")]
        [InlineData(typeof(CouponsPlanetMenu), "Lottery", "Coupon Moon Three", "https://lottery.templatestores.example/")]
        public void ALinkShowsOnlyWhenConfiguredAndOpensItsUrlInTheBrowser(Type planetType, string moonTitle, string setting, string url)
        {
            app.Home();
            PlanetMenu planet = Planet(planetType);
            // Before the server has the setting, the planet is absent or has no moon with that
            // title.
            Assert.True(planet == null || !planet.moonButtons.Any(m => m.Title == moonTitle));

            HomeTests.WithServer(app, data =>
            {
                // A planet needs one config key holding its URL. The coupon moon needs a Text key
                // for its title and a URL key.
                if (moonTitle == null)
                {
                    data.Config[setting] = url;
                }
                else
                {
                    data.Config[setting + " Text"] = moonTitle;
                    data.Config[setting + " URL"] = url;
                }
            }, () =>
            {
                HomeTests.Relaunch(app);
                // The external intent count before the touch, so the new intent can be taken with
                // Skip.
                int intents = DeviceHost.ExternalIntents.Count;

                TouchPlanet(Planet(planetType), moonTitle);

                // The app stays on the home screen and hands the URL to the browser as one
                // ACTION_VIEW intent.
                Assert.IsType<MainActivity>(DeviceHost.FrontActivity);
                Intent intent = DeviceHost.ExternalIntents.Skip(intents).Single();
                Assert.Equal((Intent.ActionView, url), (intent.Action, intent.DataString));
            });
        }
    }
}
