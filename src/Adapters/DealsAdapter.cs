using Android.Views;
using AndroidX.RecyclerView.Widget;
using System.Collections.Generic;
using TemplateApp.Utilities;

namespace TemplateApp.Adapters
{
    /// <summary>
    /// Binds deal rows (daily deals and in-store promos); each row is filled by its deal manager.
    /// </summary>
    class DealsAdapter : RecyclerView.Adapter
    {
        private List<DealsCouponsActivity.PromotionManager> promotionManagers;

        public DealsAdapter(List<DealsCouponsActivity.PromotionManager> promotionManagers)
        {
            this.promotionManagers = promotionManagers;
        }

        public override int ItemCount => promotionManagers.Count;

        /// <summary>
        /// Every manager in one list inflates the same row layout, so the first one supplies the
        /// row. Rows are only created while the list has items.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new DealsCouponsAdapterViewHolder(promotionManagers[0].GetEmptyView().AdjustForScreen());
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ((DealsCouponsAdapterViewHolder)holder).promotionManager = promotionManagers[position];
            View row = holder.ItemView;
            promotionManagers[position].FillPromotionView(ref row);
        }
    }
}
