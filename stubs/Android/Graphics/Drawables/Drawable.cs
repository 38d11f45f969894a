// Stand-in for the Android platform: Android.Graphics.Drawables (Drawable, BitmapDrawable, ColorDrawable).
using System;

namespace Android.Graphics.Drawables
{
    /// <summary>
    /// Something drawable within Bounds. IntrinsicWidth/Height are -1 when it has no size of its own.
    /// </summary>
    public abstract class Drawable : Java.Lang.Object
    {
        private Rect bounds = new Rect();

        public virtual int IntrinsicWidth
        {
            get { return -1; }
        }

        public virtual int IntrinsicHeight
        {
            get { return -1; }
        }

        public Rect Bounds
        {
            get { return bounds; }
            set { bounds = new Rect(value); }
        }

        /// <summary>
        /// Stand-in only: the colour given to SetTint (null when never tinted).
        /// </summary>
        public Color? Tint { get; private set; }

        public void SetBounds(int left, int top, int right, int bottom)
        {
            bounds = new Rect(left, top, right, bottom);
        }

        public virtual void SetTint(int tintColor)
        {
            Tint = new Color(tintColor);
        }

        public virtual Drawable Mutate()
        {
            return this;
        }

        public abstract void Draw(Canvas canvas);
    }

    /// <summary>
    /// A drawable showing a bitmap; its intrinsic size is the bitmap's.
    /// </summary>
    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public BitmapDrawable(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }

        public override int IntrinsicWidth
        {
            get { return Bitmap?.Width ?? -1; }
        }

        public override int IntrinsicHeight
        {
            get { return Bitmap?.Height ?? -1; }
        }

        public override void Draw(Canvas canvas)
        {
            if (Bitmap != null)
            {
                canvas.DrawBitmap(Bitmap, null, Bounds, null);
            }
        }

        public override string ToString()
        {
            return Bitmap?.ToString() ?? "BitmapDrawable";
        }
    }

    /// <summary>
    /// A drawable filled with one colour.
    /// </summary>
    public class ColorDrawable : Drawable
    {
        public ColorDrawable()
        {
        }

        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }

        public override void Draw(Canvas canvas)
        {
            using (Paint paint = new Paint { Color = Color })
            {
                canvas.DrawRect(Bounds, paint);
            }
        }

        public override string ToString()
        {
            return $"#{(uint)Color.ToArgb():X8}";
        }
    }
}
