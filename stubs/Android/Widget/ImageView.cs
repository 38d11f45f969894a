// Stand-in for the Android platform: Android.Widget.ImageView and ImageButton.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// A view showing an image: a resource, a bitmap or a drawable.
    /// </summary>
    public class ImageView : View
    {
        public ImageView(Context context)
            : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            int src = AttributeValues.Reference(attrs, "src");
            if (src != 0)
            {
                try
                {
                    SetImageResource(src);
                }
                catch (System.IO.FileNotFoundException)
                {
                    ImageResourceId = src;
                }
            }
            AdjustViewBounds = AttributeValues.Bool(attrs, "adjustViewBounds", false);
        }

        protected ImageView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public Drawable Drawable { get; private set; }

        /// <summary>Stand-in only: the resource id last given to SetImageResource, or 0.</summary>
        public int ImageResourceId { get; private set; }

        /// <summary>Stand-in only: the bitmap last shown (SetImageBitmap or a bitmap drawable), or null.</summary>
        public Bitmap ImageBitmap
        {
            get { return (Drawable as BitmapDrawable)?.Bitmap; }
        }

        public bool AdjustViewBounds { get; set; }

        public void SetAdjustViewBounds(bool adjustViewBounds)
        {
            AdjustViewBounds = adjustViewBounds;
        }

        public ScaleType GetScaleType()
        {
            return scaleType;
        }

        private ScaleType scaleType = ScaleType.FitCenter;

        public void SetScaleType(ScaleType scaleType)
        {
            this.scaleType = scaleType;
        }

        public virtual void SetImageResource(int resId)
        {
            Drawable = resId == 0 ? null : AndroidX.Core.Content.Resources.ResourcesCompat.GetDrawable(Resources, resId, null);
            ImageResourceId = resId;
            RequestLayout();
            Invalidate();
        }

        public virtual void SetImageBitmap(Bitmap bm)
        {
            Drawable = bm == null ? null : new BitmapDrawable(Resources, bm);
            ImageResourceId = 0;
            RequestLayout();
            Invalidate();
        }

        public virtual void SetImageDrawable(Drawable drawable)
        {
            Drawable = drawable;
            ImageResourceId = 0;
            RequestLayout();
            Invalidate();
        }

        /// <summary>
        /// Does nothing in this stub, unlike Android, which tints the shown image with the given
        /// color.
        /// </summary>
        public void SetColorFilter(Color color)
        {
        }

        /// <summary>
        /// Also empty here, where Android removes any color filter from the image.
        /// </summary>
        public void ClearColorFilter()
        {
        }

        /// <summary>As large as its image, scaled to the width it gets when AdjustViewBounds.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Measuring is simplified here: Android also takes the scale type and the maximum
            // width and height into account, which this stub ignores.
            int imageWidth = Math.Max(0, Drawable?.IntrinsicWidth ?? 0);
            int imageHeight = Math.Max(0, Drawable?.IntrinsicHeight ?? 0);
            int width = ResolveSize(Math.Max(imageWidth + PaddingLeft + PaddingRight, SuggestedMinimumWidth), widthMeasureSpec);
            int wantedHeight = imageHeight;
            if (AdjustViewBounds && imageWidth > 0)
            {
                wantedHeight = (int)((long)imageHeight * Math.Max(0, width - PaddingLeft - PaddingRight) / imageWidth);
            }
            int height = ResolveSize(Math.Max(wantedHeight + PaddingTop + PaddingBottom, SuggestedMinimumHeight), heightMeasureSpec);
            SetMeasuredDimension(width, height);
        }

        /// <summary>How an image is fitted (a Java enum bound as a class).</summary>
        public sealed class ScaleType : Java.Lang.Object
        {
            public static readonly ScaleType Center = new ScaleType("CENTER");
            public static readonly ScaleType CenterCrop = new ScaleType("CENTER_CROP");
            public static readonly ScaleType CenterInside = new ScaleType("CENTER_INSIDE");
            public static readonly ScaleType FitCenter = new ScaleType("FIT_CENTER");
            public static readonly ScaleType FitEnd = new ScaleType("FIT_END");
            public static readonly ScaleType FitStart = new ScaleType("FIT_START");
            public static readonly ScaleType FitXy = new ScaleType("FIT_XY");
            public static readonly ScaleType Matrix = new ScaleType("MATRIX");

            private readonly string name;

            private ScaleType(string name)
            {
                this.name = name;
            }

            public override string ToString()
            {
                return name;
            }
        }
    }

    /// <summary>
    /// A clickable image.
    /// </summary>
    public class ImageButton : ImageView
    {
        public ImageButton(Context context)
            : base(context)
        {
            Clickable = true;
            Focusable = true;
        }

        public ImageButton(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Clickable = true;
            Focusable = true;
        }

        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            Clickable = true;
            Focusable = true;
        }
    }
}
