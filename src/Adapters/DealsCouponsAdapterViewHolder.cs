/*
 * A RecyclerView view holder that wraps an inflated row and carries a promotion manager set on it;
 * it looks up no child views itself.
 */
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using TemplateApp.Activities;

namespace TemplateApp.Adapters
{
    class DealsCouponsAdapterViewHolder : RecyclerView.ViewHolder
    {
        public DealsCouponsActivity.PromotionManager promotionManager { get; set; }

        public DealsCouponsAdapterViewHolder(View itemView) : base(itemView) { }
    }
}
