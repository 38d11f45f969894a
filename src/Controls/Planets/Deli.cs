/*
 * Planet button showing the deli images, with the base click handling unchanged.
 */
using Android.Content.Res;
using Android.Views;

namespace TemplateApp.Controls.Planets
{
    class Deli : PlanetButton
	{
        public Deli(Resources resources, View ParentView) :
            base(Resource.Drawable.deli, Resource.Drawable.deli_selected, resources, ParentView) { }
    }
}
