using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using TemplateApp.Controls.Planets;
using TemplateApp.Utilities;
using TemplateApp.WebClients;

namespace TemplateApp.Controls
{
    /// <summary>
    /// Centered points display with no moons. It redraws on every auto refresh, so the points total
    /// is redrawn.
    /// </summary>
    public class PointDisplayPlanetMenu : PlanetMenu
    {
        public PointDisplayPlanetMenu(Context context, IAttributeSet attrs) :
            base(context, attrs)
        {
            Initialize();
        }

        public PointDisplayPlanetMenu(Context context, IAttributeSet attrs, int defStyle) :
            base(context, attrs, defStyle)
        {
            Initialize();
        }

        void Initialize()
        {
            gravity = PlanetMenuGravity.CENTER;
            centerButton = new PointDisplayPlanet(Resources, this);

            // An empty array, not null, so the base loops over moons run safely.
            moonButtons = new MoonButton[0];
        }

        /// <summary>
        /// The static event holds a reference to this view, so the view subscribes only while it is
        /// in a window, and this finalizer cannot run while the view is still subscribed.
        /// </summary>
        ~PointDisplayPlanetMenu()
        {
            AutoRefresh.OnRefresh -= RefreshPointsTotal;
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            AutoRefresh.OnRefresh += RefreshPointsTotal;
        }

        protected override void OnDetachedFromWindow()
        {
            AutoRefresh.OnRefresh -= RefreshPointsTotal;
            base.OnDetachedFromWindow();
        }

        // The refresh pass may run on a pool thread, so the redraw is posted to the UI thread.
        async System.Threading.Tasks.Task RefreshPointsTotal()
        {
            PostInvalidate();
        }

        public void InvalidateEventResponder(object sender, EventArgs e)
        {
            Invalidate();
        }
    }
}
