using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using TemplateApp.Controls.Planets;

namespace TemplateApp.Controls
{
	/// <summary>
	/// Menu whose center button is a Feedback planet; it sets no moon buttons, so the base menu's
	/// moon array stays empty.
	/// </summary>
	class FeedbackPlanetMenu : PlanetMenu
	{
		public FeedbackPlanetMenu(Context context) :
			base(context)
        {
			Initialize();
        }

		public FeedbackPlanetMenu(Context context, IAttributeSet attrs) :
			base(context, attrs)
        {
			Initialize();
        }

		public FeedbackPlanetMenu(Context context, IAttributeSet attrs, int defStyle) :
			base(context, attrs, defStyle)
        {
			Initialize();
        }

		void Initialize()
        {
			// Runs after the base constructor, so the center button exists before the first draw
			// or touch.
			centerButton = new Feedback(Resources, this);
		}

	}
}
