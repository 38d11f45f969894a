using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using TemplateApp.Controls.Planets;

namespace TemplateApp.Controls
{
	/// <summary>
	/// Menu whose center button is a Locations planet; it sets no moon buttons, so the base menu's
	/// moon array stays empty.
	/// </summary>
	class LocationsPlanetMenu : PlanetMenu
	{
		public LocationsPlanetMenu(Context context) :
			base(context)
        {
			Initialize();
        }

		public LocationsPlanetMenu(Context context, IAttributeSet attrs) :
			base(context, attrs)
        {
			Initialize();
        }

		public LocationsPlanetMenu(Context context, IAttributeSet attrs, int defStyle) :
			base(context, attrs, defStyle)
        {
			Initialize();
        }

		void Initialize()
		{
			// Runs after the base constructor, so the center button exists before the first draw
			// or touch.
			centerButton = new Locations(Resources, this);
		}
	}
}
