/*
 * A bare RecyclerView view holder that wraps a message row and keeps no view references.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace TemplateApp.Adapters
{
    class InboxMessageAdapterViewHolder : RecyclerView.ViewHolder
    {
        public InboxMessageAdapterViewHolder(View itemView) : base(itemView) { }
    }
}
