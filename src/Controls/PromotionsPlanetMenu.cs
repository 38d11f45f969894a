using Android.Content;
using Android.Util;
using TemplateApp.Controls.Planets;

namespace TemplateApp.Controls
{
	/// <summary>
	/// Menu whose center button is a Promotions planet; it sets no moon buttons, so the base menu's
	/// moon array stays empty.
	/// </summary>
	class PromotionsPlanetMenu : PlanetMenu
	{
		public PromotionsPlanetMenu(Context context) :
			base(context)
		{
			Initialize();
		}

		public PromotionsPlanetMenu(Context context, IAttributeSet attrs) :
			base(context, attrs)
		{
			Initialize();
		}

		public PromotionsPlanetMenu(Context context, IAttributeSet attrs, int defStyle) :
			base(context, attrs, defStyle)
		{
			Initialize();
		}

		void Initialize()
		{
			// Runs after the base constructor, so the center button exists before the first draw
			// or touch.
			centerButton = new Promotions(Resources, this);
		}
	}
}
