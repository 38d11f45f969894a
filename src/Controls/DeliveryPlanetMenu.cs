using Android.Content;
using Android.Util;
using TemplateApp.Controls.Planets;

namespace TemplateApp.Controls
{
	/// <summary>
	/// Menu whose center button is a Delivery planet; it sets no moon buttons, so the base menu's
	/// moon array stays empty.
	/// </summary>
	class DeliveryPlanetMenu : PlanetMenu
	{
		public DeliveryPlanetMenu(Context context) :
			base(context)
        {
			Initialize();
        }

		public DeliveryPlanetMenu(Context context, IAttributeSet attrs) :
			base(context, attrs)
        {
			Initialize();
        }

		public DeliveryPlanetMenu(Context context, IAttributeSet attrs, int defStyle) :
			base(context, attrs, defStyle)
        {
			Initialize();
        }

		void Initialize()
        {
			// Runs after the base constructor, so it replaces whatever center button the base set
			// up.
			centerButton = new Delivery(Resources, this);
		}
	}
}
