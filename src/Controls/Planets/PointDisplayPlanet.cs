using Android.Content.Res;
using Android.Views;

namespace TemplateApp.Controls.Planets
{
    /// <summary>
    /// The points planet on its own, for the centered points display that has no moons.
    /// </summary>
    class PointDisplayPlanet : PointsPlanet
    {
        public PointDisplayPlanet(Resources resources, View parentView) :
            base(resources, parentView) {}
    }
}
