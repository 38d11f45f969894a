/*
 * A PlanetMenu whose center button is a CouponsPlanet. Its three constructors each call
 * Initialize.
 */
using Android.Content;
using Android.Util;
using TemplateApp.Controls.Planets;

namespace TemplateApp.Controls
{
    class CouponsPlanetMenu : PlanetMenu
    {
        public CouponsPlanetMenu(Context context) : base(context)
        {
            Initialize();
        }

        public CouponsPlanetMenu(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public CouponsPlanetMenu(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        /// <summary>
        /// Runs after the base constructor, so the assignment here decides the final centerButton.
        /// </summary>
        private void Initialize()
        {
            centerButton = new CouponsPlanet(Resources, this);
        }
    }
}
