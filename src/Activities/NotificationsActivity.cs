using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TemplateApp.Adapters;
using TemplateApp.Models;
using TemplateApp.SqliteEntities;
using TemplateApp.SqliteRepositories;
using TemplateApp.Utilities;

namespace TemplateApp.Activities
{
    /// <summary>
    /// Inbox of the messages stored on the device, newest first, without the deleted ones; read
    /// again after each auto refresh. Tapping a message marks it read and opens it.
    /// </summary>
    [Activity(Label = "NotificationsActivity", Theme = "@style/AppTheme", ParentActivity = typeof(MainActivity), ScreenOrientation = ScreenOrientation.Portrait)]
    public class NotificationsActivity : NeedsInternetActivity
    {
        List<MessageEntryManager> messageManagers;

        protected override string PageTitle => "Notifications";

        protected override async Task GetDataForActivity()
        {
            await DataLoader.LoadNewMessages().ConfigureAwait(false);
        }

        protected override void LoadActivityContent()
        {
            SetContentView(Resource.Layout.activity_notifications);

            StaticUtilities.SetUpSubActivity(this, NavigateUpEventHandler, RefreshButtonPressed);

            ShowMessages();

            AutoRefresh.OnRefresh -= RefreshMessages;
            AutoRefresh.OnRefresh += RefreshMessages;
        }

        protected override void OnDestroy()
        {
            AutoRefresh.OnRefresh -= RefreshMessages;
            base.OnDestroy();
        }

        /// <summary>
        /// Loads the new messages itself, as the refresh pass awaits only its last loader.
        /// </summary>
        private async Task RefreshMessages()
        {
            await DataLoader.LoadNewMessages().ConfigureAwait(false);
            RunOnUiThread(() =>
            {
                if (FindViewById(Resource.Id.Notifications_List) != null)
                {
                    ShowMessages();
                }
            });
        }

        /// <summary>
        /// Lists the stored messages that are not deleted.
        /// </summary>
        public void ShowMessages()
        {
            messageManagers = new List<MessageEntryManager>();

            foreach (Message message in MessagesRepository.GetNonDeletedMessages())
            {
                messageManagers.Add(new MessageEntryManager() { message = message, context = this });
            }

            TextView emptyText = FindViewById<TextView>(Resource.Id.Notifications_EmptyText);
            emptyText.Text = "No Messages";
            emptyText.SetTextColor(LoadedData.TextColorOverBackground);
            emptyText.Visibility = messageManagers.Count == 0 ? ViewStates.Visible : ViewStates.Gone;

            RecyclerView messageList = FindViewById<RecyclerView>(Resource.Id.Notifications_List);
            messageList.SetLayoutManager(new LinearLayoutManager(this));
            messageList.SetAdapter(new InboxMessagesAdapter(messageManagers));
        }

        /// <summary>
        /// One inbox row's message and the screen that lists it.
        /// </summary>
        public class MessageEntryManager
        {
            public Message message { get; set; }

            public NotificationsActivity context { get; set; }

            /// <summary>
            /// Marks the message read and shows its text and image; Delete removes it from the
            /// inbox and View Promotion opens the linked coupon's or deal's details dialog.
            /// </summary>
            public void ShowDetailsDialog(object sender, EventArgs e)
            {
                message.Read = true;
                MessagesRepository.UpdateMessage(message);

                AlertDialog.Builder builder = new AlertDialog.Builder(context);
                builder.SetTitle(message.Title);
                builder.SetMessage(message.Body);
                if (!string.IsNullOrEmpty(message.ImageFileName))
                {
                    ImageView image = new ImageView(context);
                    image.ApplyWebImage(message.ImageFileName);
                    builder.SetView(image);
                }
                builder.SetPositiveButton("Close", (s, args) => { });
                builder.SetNegativeButton("Delete", (s, args) =>
                {
                    MessagesRepository.DeleteMessage(message);
                    context.ShowMessages();
                });
                Promotion promotion = message.GetLinkedPromotion();
                if (promotion != null)
                {
                    builder.SetNeutralButton("View Promotion", (s, args) =>
                    {
                        DealsCouponsActivity.PromotionManager manager = promotion is Coupon ? new DealsCouponsActivity.CouponManager() : new DealsCouponsActivity.DealManager();
                        manager.promotion = promotion;
                        manager.context = context;
                        manager.ShowDetailsDialog(s, args);
                    });
                }
                builder.Create().Show();

                context.ShowMessages();
            }
        }
    }
}
