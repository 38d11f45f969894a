using Android.Content.Res;
using Android.Views;

namespace TemplateApp.Controls.Planets
{
    /// <summary>
    /// Center of the loyalty moons (card, profile, clubs, notifications); a tap only toggles them.
    /// </summary>
    class LoyaltyPlanet : PlanetButton
    {
        public LoyaltyPlanet(Resources resources, View ParentView) :
            base(Resource.Drawable.loyalty, Resource.Drawable.loyalty_selected, resources, ParentView) {}
    }
}
