/*
 * Narrows the deals and coupons screen to one store. GetDataForActivity picks the location whose
 * id matches the locationId string extra, fetches that location's deals and coupons, then runs the
 * base loading. GetDealsList and GetCouponsList keep only the shared deals and coupons whose
 * PromoId appears in that location's store deal or coupon id lists.
 */
using Android.App;
using Android.Content.PM;
using System.Collections.Generic;
using System.Threading.Tasks;
using TemplateApp.Models;
using TemplateApp.Utilities;
using TemplateApp.WebClients;

namespace TemplateApp
{
    [Activity(Label = "StoreDealsCouponsActivity", Theme = "@style/AppTheme", ParentActivity = (typeof(NearMeActivity)), ScreenOrientation = ScreenOrientation.Portrait)]
    public class StoreDealsCouponsActivity : DealsCouponsActivity
    {
        private Location location;

        protected override async Task GetDataForActivity()
        {
            var locationId = System.Convert.ToInt32(Intent.GetStringExtra("locationId"));

            // The loop checks every location without stopping, so when ids repeat, the last match
            // wins.
            foreach (Location l in LoadedData.locations)
            {
                if (locationId == l.LocationId)
                {
                    location = l;
                }
            }

            await SharedClient.GetOneLocationDealsAndCoupons(location.LocationId).ConfigureAwait(false);

            await base.GetDataForActivity().ConfigureAwait(false);
        }

        protected override List<Deal> GetDealsList()
        {
            List<Deal> deals = new List<Deal>();

            foreach (Deal d in LoadedData.deals)
            {
                // A deal is kept when its PromoId is in the store's deal id list.
                if (location.StoreDealIds.Contains(d.PromoId))
                {
                    deals.Add(d);
                }
            }

            return deals;
        }

        protected override List<Coupon> GetCouponsList()
        {
            List<Coupon> coupons = new List<Coupon>();

            foreach (Coupon c in LoadedData.coupons)
            {
                if (location.StoreCouponIds.Contains(c.PromoId))
                {
                    coupons.Add(c);
                }
            }

            return coupons;
        }
    }
}
