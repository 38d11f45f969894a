using Android.Content.Res;
using Android.Views;

namespace TemplateApp.Controls.Planets
{
    /// <summary>
    /// Center of the promotion moons (coupons, daily deals, in-store promos); a tap only toggles them.
    /// </summary>
    class Promotions : PlanetButton
    {
        public Promotions(Resources resources, View ParentView) :
            base(Resource.Drawable.promotions, Resource.Drawable.promotions_selected, resources, ParentView) {}
    }
}
