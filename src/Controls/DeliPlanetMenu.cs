/*
 * A PlanetMenu whose center button is a Deli planet. Every constructor path calls Initialize.
 */
using Android.Content;
using Android.Util;
using Android.Graphics;
using Android.Widget;
using TemplateApp.Controls.Planets;

namespace TemplateApp.Controls
{
    class DeliPlanetMenu : PlanetMenu
    {
        public DeliPlanetMenu(Context context) : base(context)
        {
            Initialize();
        }

        public DeliPlanetMenu(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public DeliPlanetMenu(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        /// <summary>
        /// Runs after PlanetMenu's constructor, so the Deli button set here is the final
        /// centerButton.
        /// </summary>
        private void Initialize()
        {
            centerButton = new Deli(Resources, this);
        }
    }
}
