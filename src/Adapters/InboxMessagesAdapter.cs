/*
 * Binds a list of message entries to RecyclerView rows, showing each message's title and body, its
 * received date and time, and a read or unread icon. OnCreateViewHolder inflates a row for each
 * new holder, and OnBindViewHolder fills that row from the entry at the given position. The list
 * is held by reference, so changes made to it elsewhere appear once the adapter is notified.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using System.Collections.Generic;
using System.Text;
using TemplateApp.Activities;
using TemplateApp.Utilities;
using static TemplateApp.Activities.NotificationsActivity;

namespace TemplateApp.Adapters
{
    class InboxMessagesAdapter : RecyclerView.Adapter
    {
        private List<MessageEntryManager> messageManagers;

        public InboxMessagesAdapter(List<MessageEntryManager> messageManagers)
        {
            this.messageManagers = messageManagers;
        }

        ~InboxMessagesAdapter()
        {
            messageManagers = null;
            System.GC.Collect();
        }

        public override int ItemCount => messageManagers.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            UpdateMessageView(ref holder, messageManagers[position]);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            RecyclerView.ViewHolder holder = new InboxMessageAdapterViewHolder(GenerateMessageListEntry(parent));
            // The position is read when the click happens, not when the holder is created, so a
            // recycled holder opens the entry it is bound to at that moment.
            holder.ItemView.Click += (sender, e) => messageManagers[holder.AdapterPosition].ShowDetailsDialog(sender, e);
            return holder;
        }

        private View GenerateMessageListEntry(View parent)
        {
            // The row is inflated with no parent, so it is not attached here; RecyclerView
            // attaches it when it lays the holder out.
            return LayoutInflater.From(parent.Context).Inflate(Resource.Layout.message_list_entry, null).AdjustForScreen();
        }

        private void UpdateMessageView(ref RecyclerView.ViewHolder holder, MessageEntryManager mem)
        {
            View row = holder.ItemView;
            // Both branches set the same text; only the colour differs, black for unread and an
            // opaque mid grey (150, 150, 150) for read.
            if (mem.message.Read == false)
            {
                row.FindViewById<TextView>(Resource.Id.messageText).Text = mem.message.Title + "\n" + mem.message.Body;
                row.FindViewById<TextView>(Resource.Id.messageText).SetTextColor(Color.Black);
            }
            else
            {
                row.FindViewById<TextView>(Resource.Id.messageText).Text = mem.message.Title + "\n" + mem.message.Body;
                row.FindViewById<TextView>(Resource.Id.messageText).SetTextColor(new Color(150, 150, 150, 255));
            }
            // Builds two lines: the date as MM/dd/yy, then the time on a 12-hour clock with an
            // AM/PM marker from "hh:mm tt".
            StringBuilder dateString = new StringBuilder("");
            dateString.AppendLine(mem.message.ReceivedDate.ToString("MM/dd/yy"));
            dateString.Append(mem.message.ReceivedDate.ToString("hh:mm tt"));
            row.FindViewById<TextView>(Resource.Id.messageDate).Text = dateString.ToString();
            // The read flag is checked again to pick the icon, an open-message icon for read and
            // an unread icon otherwise.
            if (mem.message.Read)
            {
                row.FindViewById<ImageView>(Resource.Id.messageIconImageView).ApplyImageFromResource(Resource.Drawable.message_icon);
            }
            else
            {
                row.FindViewById<ImageView>(Resource.Id.messageIconImageView).ApplyImageFromResource(Resource.Drawable.message_icon_unread);
            }
        }
    }
}
