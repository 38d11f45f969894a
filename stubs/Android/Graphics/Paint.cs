// Stand-in for the Android platform: Android.Graphics.Paint, with plain text metrics.
using System;

namespace Android.Graphics
{
    /// <summary>
    /// Colour, text size, alignment, typeface and style used by Canvas calls. Text is measured
    /// with fixed per-character widths (a fraction of TextSize), so the app's hit-testing has
    /// stable numbers.
    /// </summary>
    public class Paint : Java.Lang.Object
    {
        /// <summary>
        /// Java enum Paint.Align, bound as a class with shared instances (compared by reference).
        /// </summary>
        public sealed class Align : Java.Lang.Object
        {
            public static readonly Align Left = new Align("LEFT");
            public static readonly Align Center = new Align("CENTER");
            public static readonly Align Right = new Align("RIGHT");

            private readonly string name;

            private Align(string name)
            {
                this.name = name;
            }

            public string Name()
            {
                return name;
            }

            public override string ToString()
            {
                return name;
            }
        }

        /// <summary>
        /// Java enum Paint.Style.
        /// </summary>
        public sealed class Style : Java.Lang.Object
        {
            public static readonly Style Fill = new Style("FILL");
            public static readonly Style Stroke = new Style("STROKE");
            public static readonly Style FillAndStroke = new Style("FILL_AND_STROKE");

            private readonly string name;

            private Style(string name)
            {
                this.name = name;
            }

            public string Name()
            {
                return name;
            }

            public override string ToString()
            {
                return name;
            }
        }

        public Paint()
        {
        }

        public Paint(PaintFlags flags)
        {
            Flags = (int)flags;
        }

        public Paint(Paint paint)
        {
            Set(paint);
        }

        public Color Color { get; set; } = Color.Black;

        public float TextSize { get; set; } = 12f;

        public Align TextAlign { get; set; } = Align.Left;

        public Typeface Typeface { get; set; }

        public int Flags { get; set; }

        public float StrokeWidth { get; set; }

        public bool AntiAlias
        {
            get { return (Flags & (int)PaintFlags.AntiAlias) != 0; }
            set { Flags = value ? Flags | (int)PaintFlags.AntiAlias : Flags & ~(int)PaintFlags.AntiAlias; }
        }

        public int Alpha
        {
            get { return Color.A; }
            set { Color c = Color; c.A = (byte)Math.Max(0, Math.Min(255, value)); Color = c; }
        }

        /// <summary>
        /// Stand-in only: the shadow set by SetShadowLayer (radius 0 means none).
        /// </summary>
        public float ShadowLayerRadius { get; private set; }
        public float ShadowLayerDx { get; private set; }
        public float ShadowLayerDy { get; private set; }
        public Color ShadowLayerColor { get; private set; }

        private Style style = Style.Fill;

        public void Set(Paint src)
        {
            Color = src.Color;
            TextSize = src.TextSize;
            TextAlign = src.TextAlign;
            Typeface = src.Typeface;
            Flags = src.Flags;
            StrokeWidth = src.StrokeWidth;
            style = src.style;
            ShadowLayerRadius = src.ShadowLayerRadius;
            ShadowLayerDx = src.ShadowLayerDx;
            ShadowLayerDy = src.ShadowLayerDy;
            ShadowLayerColor = src.ShadowLayerColor;
        }

        public Style GetStyle()
        {
            return style;
        }

        public void SetStyle(Style style)
        {
            this.style = style ?? Style.Fill;
        }

        public void SetARGB(int a, int r, int g, int b)
        {
            Color = new Color(r, g, b, a);
        }

        public Typeface SetTypeface(Typeface typeface)
        {
            Typeface = typeface;
            return typeface;
        }

        public void SetShadowLayer(float radius, float dx, float dy, Color shadowColor)
        {
            ShadowLayerRadius = radius;
            ShadowLayerDx = dx;
            ShadowLayerDy = dy;
            ShadowLayerColor = shadowColor;
        }

        public void ClearShadowLayer()
        {
            ShadowLayerRadius = 0;
        }

        public float MeasureText(string text)
        {
            return text == null ? throw new ArgumentNullException(nameof(text)) : MeasureText(text, 0, text.Length);
        }

        public float MeasureText(string text, int start, int end)
        {
            float em = 0;
            for (int i = start; i < end; i++)
            {
                em += CharWidth(text[i]);
            }
            if (Typeface != null && Typeface.IsBold)
            {
                em *= 1.05f;
            }
            return em * TextSize;
        }

        /// <summary>
        /// Bounds of the inked text relative to the origin at the baseline: top is negative
        /// (cap or x-height), bottom is the descent when the text has descenders.
        /// </summary>
        public void GetTextBounds(string text, int start, int end, Rect bounds)
        {
            if (end <= start)
            {
                bounds.Set(0, 0, 0, 0);
                return;
            }
            bool tall = false, descends = false;
            for (int i = start; i < end; i++)
            {
                char c = text[i];
                if (char.IsUpper(c) || char.IsDigit(c) || "bdfhklt|/\\()[]{}!?'\"#$%&@".IndexOf(c) >= 0)
                {
                    tall = true;
                }
                if ("gjpqy|,;()[]{}".IndexOf(c) >= 0)
                {
                    descends = true;
                }
            }
            int top = -(int)Math.Ceiling((tall ? 0.72f : 0.53f) * TextSize);
            int bottom = descends ? (int)Math.Ceiling(0.21f * TextSize) : 0;
            bounds.Set(0, top, (int)Math.Ceiling(MeasureText(text, start, end)), bottom);
        }

        /// <summary>
        /// Ascent of the font (negative), as FontMetrics.Ascent.
        /// </summary>
        public float Ascent()
        {
            return -0.93f * TextSize;
        }

        public float Descent()
        {
            return 0.24f * TextSize;
        }

        private static float CharWidth(char c)
        {
            if (c == '\n' || c == '\r')
            {
                return 0f;
            }
            if (" il.,:;|!'ftjI".IndexOf(c) >= 0)
            {
                return 0.28f;
            }
            if ("mwMW".IndexOf(c) >= 0)
            {
                return 0.85f;
            }
            if (char.IsDigit(c))
            {
                return 0.56f;
            }
            if (char.IsUpper(c))
            {
                return 0.68f;
            }
            return 0.52f;
        }
    }

    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1,
        FilterBitmap = 2,
        Dither = 4,
        UnderlineText = 8,
        StrikeThruText = 16,
        FakeBoldText = 32
    }
}
