using System;
using Android.Graphics;
using Android.Views;

namespace TemplateApp.Controls
{
    /// <summary>
    /// Center button of a planet menu, drawn from its own bitmap, or from its selected bitmap while
    /// highlighted, scaled to a square of twice the radius.
    /// </summary>
    public class PlanetButton : CircleButton
    {
        protected Android.Content.Res.Resources resources;

        protected Bitmap bitmap;
        protected Bitmap highlightBitmap;

        public PlanetButton(int imageResourceId, int highlightedImageResourceId, Android.Content.Res.Resources resources, View parentView) : base(0, 0, parentView)
        {
            this.resources = resources;

            using (var options = new BitmapFactory.Options())
            {
                bitmap = BitmapFactory.DecodeResource(resources, imageResourceId, options);
                highlightBitmap = BitmapFactory.DecodeResource(resources, highlightedImageResourceId, options);
            }
        }

        public override void Dispose()
        {
            bitmap?.Dispose();
            highlightBitmap?.Dispose();
            base.Dispose();
        }

        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);

            // The transform is set on the menu's first draw, before the planet is drawn.
            if (Transform != null)
            {
                using (Paint paint = new Paint())
                {
                    if (highlighted)
                    {
                        canvas.DrawBitmap(highlightBitmap, Transform, paint);
                    }
                    else
                    {
                        canvas.DrawBitmap(bitmap, Transform, paint);
                    }
                }
            }
            else if (System.Diagnostics.Debugger.IsAttached)
            {
                Console.WriteLine("ERROR: Planet Button Transform is null");
            }
        }

        public override void setTransform(float xPos, float yPos, float pRadius)
        {
            position = new float[] { xPos, yPos };
            radius = pRadius;
            // Scale first, then translate, so the bitmap's top-left lands on the corner of the
            // circle's bounding box. Example: radius 90 on a 300px bitmap gives scale 0.6.
            Transform = new Matrix();
            Transform.SetScale(radius * 2 / bitmap.Width, radius * 2 / bitmap.Height);
            Transform.PostTranslate(position[0] - radius, position[1] - radius);
        }
    }
}
