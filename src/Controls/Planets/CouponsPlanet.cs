/*
 * Planet button showing the coupons images; clicks use the base handling unchanged.
 */
using Android.Content.Res;
using Android.Views;

namespace TemplateApp.Controls.Planets
{
    class CouponsPlanet : PlanetButton
    {
        public CouponsPlanet(Resources resources, View ParentView) : 
            base(Resource.Drawable.coupons, Resource.Drawable.coupons_selected, resources, ParentView) {}
    }
}
