/*
 * Fills RecyclerView rows with a transaction's store name, date, time, points, type, ID and net
 * amount. Each holder finds its text views once when created, and binding only rewrites their text
 * with labelled strings.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using System.Collections.Generic;
using TemplateApp.Models;
using TemplateApp.Utilities;

namespace TemplateApp.Adapters
{
    class TransactionHistoryAdapter : RecyclerView.Adapter
    {
        private Context context;
        private List<Transaction> transactions;

        public TransactionHistoryAdapter(Context context, List<Transaction> transactions)
        {
            this.context = context;
            this.transactions = transactions;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            UpdateTransactionHistoryListEntry(ref holder, transactions[position]);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new TransactionHistoryAdapterViewHolder(GenerateTransactionHistoryListEntry(parent));
        }

        public override int ItemCount => transactions.Count;

        private void UpdateTransactionHistoryListEntry(ref RecyclerView.ViewHolder holder, Transaction transaction)
        {
            // The cast is valid because OnCreateViewHolder only creates holders of this type.
            TransactionHistoryAdapterViewHolder viewHolder = (TransactionHistoryAdapterViewHolder)holder;

            viewHolder.StoreName.Text = "STORE NAME: " + transaction.StoreName;

            viewHolder.Date.Text = "DATE: " + transaction.Date.ToString("MM/dd/yyyy");

            viewHolder.Time.Text = "TIME: " + transaction.Date.ToString("hh:mm tt");

            // The sign of the points picks the label: zero or more counts as earned, and a
            // negative value is shown as spent with its sign removed, so -50 reads "POINTS SPENT:
            // 50".
            if (transaction.Points >= 0)
            {
                viewHolder.Points.Text = string.Format("POINTS EARNED: {0}", transaction.Points);
            }
            else
            {
                viewHolder.Points.Text = string.Format("POINTS SPENT: {0}", transaction.Points * -1);
            }

            viewHolder.TransactionType.Text = "TYPE: " + transaction.TransactionType;

            viewHolder.TransactionId.Text = "ID: " + transaction.TransactionID;

            // Shows the net amount with two decimals; for example, an amount of 20 with a 5.5
            // discount gives "AMOUNT: $14.50".
            viewHolder.SalesAmount.Text = string.Format("AMOUNT: ${0:0.00}", transaction.Amount - transaction.DiscountAmount);
        }

        private View GenerateTransactionHistoryListEntry(View parent)
        {
            return LayoutInflater.From(parent.Context).Inflate(Resource.Layout.transaction_history_list_entry, null).AdjustForScreen();
        }
    }
}
