/*
 * Draws a circular progress indicator: a background disc, a pie wedge whose sweep is the progress
 * fraction, and a club image over the disc once progress reaches 1 or a config flag is set.
 * SetProgress stores the value and invalidates the view so OnDraw repaints. LoadImageBitmap must
 * have fetched the image before it can appear. At completion the circle shrinks below a top strip,
 * 15% of the height, that holds a congratulations banner. Colors and the image scale come from
 * LoadedData, and Dispose releases both bitmaps.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using System;
using System.Net;
using TemplateApp.Utilities;

namespace TemplateApp.Controls
{
    public class ProgressCircle : View
    {
        /// <summary>
        /// Fraction of completion; 1 or more switches to the completed colors, the banner strip and
        /// the image.
        /// </summary>
        public double progress = 0;
        public bool hasBorder;
        public bool showImage;
        public string imageUrl;

        /// <summary>
        /// Decoded from a drawable on the first completed draw and reused on later draws.
        /// </summary>
        private Bitmap congratsBitmap = null;
        /// <summary>
        /// Set only by LoadImageBitmap; while null, no club image is drawn.
        /// </summary>
        private Bitmap fullProgressImage = null;

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            congratsBitmap?.Dispose();
            fullProgressImage?.Dispose();
        }

        public ProgressCircle(Context context, IAttributeSet attrs) : base(context, attrs) { Initialize(); }
        public ProgressCircle(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Initialize(); }


        private void Initialize()
        {
        }

        public void SetProgress(double pProg)
        {
            progress = pProg;
            Invalidate();
        }

        /// <summary>
        /// Downloads synchronously, so the calling thread waits until it finishes. Any exception
        /// puts the launcher icon in place of the image, while an empty download leaves no image at
        /// all.
        /// </summary>
        public void LoadImageBitmap(string imageUrl)
        {
            //Shave this off while we load it again
            if (fullProgressImage != null)
            {
                fullProgressImage.Dispose();
                fullProgressImage = null;
            }

            using (var webClient = new WebClient())
            {
                try
                {
                    var bits = webClient.DownloadData(imageUrl);
                    if (bits != null && bits.Length > 0)
                    {
                        fullProgressImage = BitmapFactory.DecodeByteArray(bits, 0, bits.Length);
                    }
                }
                catch (Exception)
                {
                    fullProgressImage = BitmapFactory.DecodeResource(Resources, Resource.Mipmap.ic_launcher);
                }
            }
        }


        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            // When complete, the top 15% of the height is kept for the banner and the circle fits
            // below it. For height 200: minor 30, radius 85, centerY 115.
            var minor = progress < 1 ? 0 : canvas.Height * 0.15f;
            var radius = (canvas.Height - minor) * 0.5f;
            var centerY = minor + radius;
            int top, bottom;
            if (hasBorder)
            {
                // With a border the arc is inset vertically to 7.5%–92.5% of the circle's height,
                // below any banner strip, while its width stays the full diameter.
                top = Convert.ToInt32(minor + (canvas.Height - minor) * 0.075);
                bottom = Convert.ToInt32(minor + (canvas.Height - minor) * 0.925);
            }
            else
            {
                top = Convert.ToInt32(canvas.Height * 0.05);
                bottom = Convert.ToInt32(canvas.Height * 0.95);
                // Without a border the arc's box runs from the bottom of any banner strip to the
                // full height.
                top = Convert.ToInt32(minor);
                bottom = Convert.ToInt32(canvas.Height);
            }


            var left = canvas.Width / 2 - radius;
            var rtop = (float)top;
            var right = canvas.Width / 2 + radius;
            var rbottom = (float)bottom;

            // Create background
            using (var paint = new Paint())
            {
                paint.Color = LoadedData.ProgressBackgroundColor;
                canvas.DrawCircle(canvas.Width / 2, centerY, radius, paint);
            }

            // Create progress marker
            using (var paint = new Paint())
            {
                paint.Color = progress < 1 ? LoadedData.ProgressColorNotComplete : LoadedData.ProgressCircleColorComplete;
                // Android angles run clockwise from three o'clock, so starting at 270 minus the
                // sweep makes every wedge end at twelve o'clock. For progress 0.25 the wedge runs
                // from 180 to 270 and fills the upper-left quarter.
                canvas.DrawArc(left, rtop, right, rbottom, 270 - Convert.ToInt32(360 * progress), Convert.ToInt32(360 * progress), true, paint);
            }

            if (progress >= 1 || LoadedData.AlwaysShowClubImage)
            {
                var newscale = 0.6f;
                // A value that fails to parse is ignored and the default of 0.6 stays.
                if (LoadedData.configAttributes.ContainsKey("Club Image Scale"))
                {
                    try
                    {
                        newscale = Convert.ToSingle(LoadedData.configAttributes["Club Image Scale"], System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch { }
                }
                if (fullProgressImage != null)
                {
                    using (var matrix = new Matrix())
                    {
                        //Main image scale is always in the middle
                        var sc = new float[] { newscale * canvas.Height / fullProgressImage.Width, newscale * canvas.Height / fullProgressImage.Height };
                        var so = new float[] { (canvas.Width - (newscale * canvas.Height)) / 2, ((1.0f - newscale) * radius) + rtop * 0.5f };
                        matrix.SetScale(sc[0], sc[1]);
                        matrix.PostTranslate(so[0], so[1]);
                        canvas.DrawBitmap(fullProgressImage, matrix, new Paint());
                    }
                }

                if (progress >= 1)
                {
                    //Add a congrats banner for yea
                    if (congratsBitmap == null)
                    {
                        using (var options = new BitmapFactory.Options())
                        {
                            congratsBitmap = BitmapFactory.DecodeResource(Resources, Resource.Drawable.congratsbanner, options);
                        }
                    }
                    using (var matrix = new Matrix())
                    {
                        // Uniform scaling makes the banner newscale times the height wide,
                        // centered horizontally at the very top.
                        var s = newscale * canvas.Height / congratsBitmap.Width;
                        var o = new float[] { (canvas.Width - (congratsBitmap.Width * s)) / 2, 0 };
                        matrix.SetScale(s, s);
                        matrix.PostTranslate(o[0], o[1]);
                        using (var paint = new Paint())
                        {
                            canvas.DrawBitmap(congratsBitmap, matrix, new Paint());
                        }
                    }
                }
            }
        }
    }

}
