using Android.Content;
using Android.Util;
using TemplateApp.Controls.Planets;

namespace TemplateApp.Controls
{
	/// <summary>
	/// Menu whose center button is a LoyaltyPlanet; it sets no moon buttons, so the base menu's
	/// moon array stays empty.
	/// </summary>
	class LoyaltyPlanetMenu : PlanetMenu
	{
		public LoyaltyPlanetMenu(Context context) :
			base(context)
		{
			Initialize();
		}

		public LoyaltyPlanetMenu(Context context, IAttributeSet attrs) :
			base(context, attrs)
		{
			Initialize();
		}

		public LoyaltyPlanetMenu(Context context, IAttributeSet attrs, int defStyle) :
			base(context, attrs, defStyle)
		{
			Initialize();
		}

		void Initialize()
		{
			// Runs after the base constructor, so the center button exists before the first draw
			// or touch.
			centerButton = new LoyaltyPlanet(Resources, this);
		}
	}
}
