/*
 * A PlanetMenu whose center button is a Careers planet. Each of the three view constructors calls
 * Initialize.
 */
using Android.Content;
using Android.Util;
using TemplateApp.Controls.Planets;

namespace TemplateApp.Controls
{
    class CareersPlanetMenu : PlanetMenu
    {
        public CareersPlanetMenu(Context context) : base(context)
        {
            Initialize();
        }

        public CareersPlanetMenu(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public CareersPlanetMenu(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        /// <summary>
        /// Called after the base constructor has finished, so this assignment replaces any earlier
        /// centerButton value.
        /// </summary>
        private void Initialize()
        {
            centerButton = new TemplateApp.Controls.Planets.Careers(Resources, this);
        }        
    }
}
