using Android.Views;
using AndroidX.RecyclerView.Widget;
using System.Collections.Generic;
using TemplateApp.Utilities;

namespace TemplateApp.Adapters
{
    /// <summary>
    /// Binds deli coupon rows; each row is filled by its deli coupon manager.
    /// </summary>
    class DeliCouponAdapter : RecyclerView.Adapter
    {
        private List<DeliHotColdCouponsActivity.DeliPromotionManager> promotionManagers;

        public DeliCouponAdapter(List<DeliHotColdCouponsActivity.DeliPromotionManager> promotionManagers)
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
            View row = holder.ItemView;
            promotionManagers[position].FillPromotionView(ref row);
        }
    }
}
