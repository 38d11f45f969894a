// Stand-in for the Android platform: Android.Graphics.Canvas. Nothing is rasterised; every draw
// call is recorded (with its position in canvas coordinates and its colour) in Drawn, which the
// device prints and hit-tests.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Android.Graphics
{
    /// <summary>
    /// Records draw calls. Width/Height come from the bitmap it draws into. Translate, Save and
    /// Restore move the origin of later records.
    /// </summary>
    public class Canvas : Java.Lang.Object
    {
        /// <summary>
        /// Stand-in only: one recorded draw call. Bounds is in canvas coordinates (for text:
        /// the measured text box around the baseline; for bitmaps: the mapped bitmap rectangle).
        /// </summary>
        public sealed class DrawnItem
        {
            public string Kind { get; internal set; }
            public string Text { get; internal set; }
            public float X { get; internal set; }
            public float Y { get; internal set; }
            public RectF Bounds { get; internal set; }
            public Color Color { get; internal set; }
            public Bitmap Bitmap { get; internal set; }

            public override string ToString()
            {
                string box = $"{F(Bounds.Left)},{F(Bounds.Top)}-{F(Bounds.Right)},{F(Bounds.Bottom)}";
                string color = $"#{(uint)Color.ToArgb():X8}";
                switch (Kind)
                {
                    case "text":
                        return $"text \"{Text}\" at {F(X)},{F(Y)} [{box}] {color}";
                    case "bitmap":
                        return $"bitmap {Bitmap?.Source} {Bitmap?.Width}x{Bitmap?.Height} [{box}]";
                    default:
                        return $"{Kind} [{box}] {color}{(Text == null ? "" : " " + Text)}";
                }
            }

            private static string F(float value)
            {
                return Math.Round(value).ToString(CultureInfo.InvariantCulture);
            }
        }

        private readonly Stack<float[]> saved = new Stack<float[]>();
        private float dx, dy;

        public Canvas()
        {
        }

        public Canvas(Bitmap bitmap)
        {
            // Any bitmap is accepted here, while Android throws IllegalStateException when the
            // bitmap passed to the constructor is immutable, as decoded bitmaps are by default.
            Bitmap = bitmap;
        }

        /// <summary>
        /// Stand-in only: the bitmap this canvas draws into (null for new Canvas()).
        /// </summary>
        public Bitmap Bitmap { get; private set; }

        /// <summary>
        /// Stand-in only: everything drawn so far, in order.
        /// </summary>
        public List<DrawnItem> Drawn { get; } = new List<DrawnItem>();

        public int Width
        {
            get { return Bitmap?.Width ?? 0; }
        }

        public int Height
        {
            get { return Bitmap?.Height ?? 0; }
        }

        public void SetBitmap(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public int Save()
        {
            saved.Push(new[] { dx, dy });
            return saved.Count;
        }

        public void Restore()
        {
            if (saved.Count == 0)
            {
                throw new InvalidOperationException("Underflow in restore - more restores than saves");
            }
            float[] state = saved.Pop();
            dx = state[0];
            dy = state[1];
        }

        public void Translate(float x, float y)
        {
            dx += x;
            dy += y;
        }

        public void DrawColor(Color color)
        {
            // Record shifts these bounds by the current translation, while on Android drawColor
            // fills the whole clip wherever the origin has been moved.
            Record("color", null, 0, 0, new RectF(0, 0, Width, Height), color, null);
        }

        public void DrawCircle(float cx, float cy, float radius, Paint paint)
        {
            Record("circle", null, cx, cy, new RectF(cx - radius, cy - radius, cx + radius, cy + radius), paint.Color, null);
        }

        public void DrawArc(float left, float top, float right, float bottom, float startAngle, float sweepAngle, bool useCenter, Paint paint)
        {
            string angles = string.Format(CultureInfo.InvariantCulture, "start {0} sweep {1}", startAngle, sweepAngle);
            // useCenter is not recorded, so a wedge and an open arc give the same record.
            Record("arc", angles, left, top, new RectF(left, top, right, bottom), paint.Color, null);
        }

        public void DrawArc(RectF oval, float startAngle, float sweepAngle, bool useCenter, Paint paint)
        {
            DrawArc(oval.Left, oval.Top, oval.Right, oval.Bottom, startAngle, sweepAngle, useCenter, paint);
        }

        public void DrawRect(float left, float top, float right, float bottom, Paint paint)
        {
            Record("rect", null, left, top, new RectF(left, top, right, bottom), paint.Color, null);
        }

        public void DrawRect(RectF rect, Paint paint)
        {
            DrawRect(rect.Left, rect.Top, rect.Right, rect.Bottom, paint);
        }

        public void DrawRect(Rect rect, Paint paint)
        {
            DrawRect(rect.Left, rect.Top, rect.Right, rect.Bottom, paint);
        }

        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint)
        {
            Record("line", null, startX, startY, new RectF(startX, startY, stopX, stopY), paint.Color, null);
        }

        /// <summary>
        /// Records the text with its baseline origin; the bounds follow paint's alignment.
        /// </summary>
        public void DrawText(string text, float x, float y, Paint paint)
        {
            float width = paint.MeasureText(text);
            float left = x;
            if (paint.TextAlign == Paint.Align.Center)
            {
                left = x - width / 2;
            }
            else if (paint.TextAlign == Paint.Align.Right)
            {
                left = x - width;
            }
            Record("text", text, x, y, new RectF(left, y + paint.Ascent(), left + width, y + paint.Descent()), paint.Color, null);
        }

        public void DrawBitmap(Bitmap bitmap, Matrix matrix, Paint paint)
        {
            RectF bounds = new RectF(0, 0, bitmap.Width, bitmap.Height);
            matrix?.MapRect(bounds);
            Record("bitmap", null, bounds.Left, bounds.Top, bounds, paint?.Color ?? Color.Black, bitmap);
        }

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
        {
            Record("bitmap", null, left, top, new RectF(left, top, left + bitmap.Width, top + bitmap.Height), paint?.Color ?? Color.Black, bitmap);
        }

        public void DrawBitmap(Bitmap bitmap, Rect src, RectF dst, Paint paint)
        {
            // src is ignored: the record holds the whole bitmap mapped to dst, whereas Android
            // draws only the src part of the bitmap into dst.
            Record("bitmap", null, dst.Left, dst.Top, new RectF(dst.Left, dst.Top, dst.Right, dst.Bottom), paint?.Color ?? Color.Black, bitmap);
        }

        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint)
        {
            DrawBitmap(bitmap, src, new RectF(dst), paint);
        }

        private void Record(string kind, string text, float x, float y, RectF bounds, Color color, Bitmap bitmap)
        {
            bounds.Offset(dx, dy);
            Drawn.Add(new DrawnItem
            {
                Kind = kind,
                Text = text,
                X = x + dx,
                Y = y + dy,
                Bounds = bounds,
                Color = color,
                Bitmap = bitmap
            });
        }
    }
}
