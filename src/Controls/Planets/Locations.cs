using Android.Content.Res;
using Android.Views;

namespace TemplateApp.Controls.Planets
{
    /// <summary>
    /// Center of the location moons (list, map, favorites); a tap only toggles them.
    /// </summary>
    class Locations : PlanetButton
    {
        public Locations(Resources resources, View ParentView) :
            base(Resource.Drawable.locations, Resource.Drawable.locations_selected, resources, ParentView) {}
    }
}
