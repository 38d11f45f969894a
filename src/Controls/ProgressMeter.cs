/*
 * Draws a horizontal progress bar: a shadowed background rectangle with a fill rectangle on top
 * whose width follows the progress fraction. SetProgress stores the value and invalidates the view
 * so OnDraw repaints, and the colors come from LoadedData.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

using TemplateApp.Utilities;

namespace TemplateApp.Controls
{
    public class ProgressMeter : View
    {
        /// <summary>
        /// Fraction of completion; at 1 or above the fill switches to the completed color.
        /// </summary>
        public float progress = 0;
        public bool hasBorder;
        public ProgressMeter(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public void SetProgress(float pProg)
        {
            progress = pProg;
            Invalidate();
        }

        public ProgressMeter(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {

        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            var left = 0.0f;
            // The bar covers 97.5% of the width and 90% of the height from the top-left corner,
            // leaving margins on the right and bottom edges, the sides the shadow is cast toward
            // with its offset of 5.
            var right = canvas.Width * 0.975f;
            var top = 0f;
            var bottom = canvas.Height * 0.9f;

            // Create background
            using (var paint = new Paint())
            {
                paint.Color = LoadedData.ProgressBackgroundColor;
                paint.SetShadowLayer(5f, 5f, 5f, Color.Black);
                // Because left is 0, right serves as the bar's width here.
                canvas.DrawRect(left, top, left + right, top + bottom, paint);

                // Create progress marker
                using (var paint2 = new Paint())
                {
                    paint2.Color = progress < 1 ? LoadedData.ProgressColorNotComplete : LoadedData.ProgressBarColorComplete;
                    var hborder = 0.0f;
                    if (hasBorder)
                    {
                        hborder = 0.1f * canvas.Height;
                    }
                    // A border insets the fill by 10% of the height on every side. For example,
                    // width 400, height 100 and progress 0.5 fill x 10 to 185 and y 10 to 80.
                    // Progress above 1 fills the bar and no further.
                    canvas.DrawRect(left + hborder, top + hborder, left + (right * System.Math.Min(progress, 1f)) - hborder, (top + bottom) - hborder, paint2);
                }
            }
        }
    }
}
