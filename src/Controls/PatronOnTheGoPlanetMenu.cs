using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using TemplateApp.Controls.Planets;

namespace TemplateApp.Controls
{
    /// <summary>
    /// Menu whose center button is a PatronOnTheGo planet; it sets no moon buttons, so the base
    /// menu's moon array stays empty.
    /// </summary>
    class PatronOnTheGoPlanetMenu : PlanetMenu
    {
        public PatronOnTheGoPlanetMenu(Context context) :
            base(context)
        {
            Initialize();
        }

        public PatronOnTheGoPlanetMenu(Context context, IAttributeSet attrs) :
            base(context, attrs)
        {
            Initialize();
        }

        public PatronOnTheGoPlanetMenu(Context context, IAttributeSet attrs, int defStyle) :
            base(context, attrs, defStyle)
        {
            Initialize();
        }

        void Initialize()
        {
            // Runs after the base constructor, so the center button exists before the first draw
            // or touch, which dereference it without checks.
            centerButton = new PatronOnTheGo(Resources, this);
        }


    }
}
