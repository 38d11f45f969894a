// Stand-in for the Android platform: Android.Views.View, its background and drawing.
using System;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Views
{
    /// <summary>
    /// Background and drawing of a view. The device draws each custom view (one whose class
    /// overrides OnDraw) into its own recording Canvas after layout.
    /// </summary>
    public partial class View
    {
        private Drawable background;

        public Drawable Background
        {
            get { return background; }
            set
            {
                background = value;
                BackgroundResourceId = 0;
                Invalidate();
            }
        }

        /// <summary>Stand-in only: the resource id given to SetBackgroundResource, or 0.</summary>
        public int BackgroundResourceId { get; private set; }

        /// <summary>Stand-in only: the colour of a colour background, or null.</summary>
        public Color? BackgroundColor
        {
            get { return (background as ColorDrawable)?.Color; }
        }

        public void SetBackgroundColor(Color color)
        {
            Background = new ColorDrawable(color);
        }

        public void SetBackgroundResource(int resid)
        {
            Background = resid == 0 ? null : AndroidX.Core.Content.Resources.ResourcesCompat.GetDrawable(Resources, resid, null);
            BackgroundResourceId = resid;
        }

        public void SetBackgroundDrawable(Drawable d)
        {
            Background = d;
        }

        /// <summary>Stand-in only: what the last drawing of this view drew, or null.</summary>
        public Canvas LastDrawing { get; internal set; }

        /// <summary>Draws the background, then the view's content.</summary>
        public virtual void Draw(Canvas canvas)
        {
            OnDraw(canvas);
        }

        protected virtual void OnDraw(Canvas canvas)
        {
        }
    }
}
