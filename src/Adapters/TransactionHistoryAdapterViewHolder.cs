/*
 * Caches the seven text views of a transaction row, finding each by ID once in the constructor, so
 * binding does not search the view tree again.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace TemplateApp.Adapters
{
    class TransactionHistoryAdapterViewHolder : RecyclerView.ViewHolder
    {
        public TextView StoreName { get; set; }
        public TextView Date { get; set; }
        public TextView Time { get; set; }
        public TextView Points { get; set; }
        public TextView TransactionType { get; set; }
        public TextView TransactionId { get; set; }
        public TextView SalesAmount { get; set; }

        public TableLayout row { get; set; }

        public TransactionHistoryAdapterViewHolder(View itemView) : base(itemView)
        {
            // The inflated row's root view must be a TableLayout, or this cast throws
            // InvalidCastException.
            row = (TableLayout)ItemView;
            // Each lookup searches the whole row, so these IDs must be unique within the
            // transaction row layout.
            StoreName = row.FindViewById<TextView>(Resource.Id.textview_transaction_store_name);
            Date = row.FindViewById<TextView>(Resource.Id.textview_transaction_date_platform);
            Time = row.FindViewById<TextView>(Resource.Id.textview_transaction_time);
            Points = row.FindViewById<TextView>(Resource.Id.textview_transaction_points_platform);
            TransactionType = row.FindViewById<TextView>(Resource.Id.textview_transaction_type);
            TransactionId = row.FindViewById<TextView>(Resource.Id.textview_transaction_id);
            SalesAmount = row.FindViewById<TextView>(Resource.Id.textview_transaction_sales_amount);
        }
    }
}
