using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using System.Collections.Generic;
using System.Threading.Tasks;
using TemplateApp.Adapters;
using TemplateApp.SqliteEntities;
using TemplateApp.SqliteRepositories;
using TemplateApp.Utilities;

namespace TemplateApp.Activities
{
    /// <summary>
    /// Inbox of the messages stored on the device, newest first, without the deleted ones. A
    /// message is shown as unread on the visit that first lists it and as read from then on.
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

            messageManagers = new List<MessageEntryManager>();

            foreach (Message message in MessagesRepository.GetNonDeletedMessages())
            {
                messageManagers.Add(new MessageEntryManager() { message = message });
            }

            TextView emptyText = FindViewById<TextView>(Resource.Id.Notifications_EmptyText);
            emptyText.Text = "No Messages";
            emptyText.SetTextColor(LoadedData.TextColorOverBackground);
            emptyText.Visibility = messageManagers.Count == 0 ? ViewStates.Visible : ViewStates.Gone;

            RecyclerView messageList = FindViewById<RecyclerView>(Resource.Id.Notifications_List);
            messageList.SetLayoutManager(new LinearLayoutManager(this));
            messageList.SetAdapter(new InboxMessagesAdapter(messageManagers));

            foreach (MessageEntryManager manager in messageManagers)
            {
                if (!manager.message.Read)
                {
                    // A copy is written, so the rows of this visit still show the message unread.
                    // UpdateMessage writes only the read flag of the row with this Id.
                    MessagesRepository.UpdateMessage(new Message() { Id = manager.message.Id, Read = true });
                }
            }
        }

        /// <summary>
        /// One inbox row's message.
        /// </summary>
        public class MessageEntryManager
        {
            public Message message { get; set; }
        }
    }
}
