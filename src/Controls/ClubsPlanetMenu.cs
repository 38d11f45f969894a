/*
 * A PlanetMenu whose center button is a Clubs planet. The code, XML and styled-XML constructors
 * all call Initialize.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Android.Util;
using TemplateApp.Controls.Planets;

namespace TemplateApp.Controls
{
    class ClubsPlanetMenu : PlanetMenu
    {
        public ClubsPlanetMenu(Context context) : base(context)
        {
            Initialize();
        }

        public ClubsPlanetMenu(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public ClubsPlanetMenu(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        /// <summary>
        /// Runs last in every constructor, so centerButton is the Clubs planet once the menu is
        /// built.
        /// </summary>
        private void Initialize()
        {
           centerButton = new TemplateApp.Controls.Planets.Clubs(Resources, this);
        }    
    }
}
