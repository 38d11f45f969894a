// Stand-in for the Android platform: Android.Graphics.Color as Xamarin.Android binds it (an ARGB struct).
using System;

namespace Android.Graphics
{
    /// <summary>
    /// A colour held as 8-bit alpha, red, green and blue, convertible to the packed ARGB int Android uses.
    /// </summary>
    public struct Color : IEquatable<Color>
    {
        private int color;

        public Color(int argb)
        {
            color = argb;
        }

        public Color(byte r, byte g, byte b)
            : this(r, g, b, (byte)255)
        {
        }

        public Color(byte r, byte g, byte b, byte a)
        {
            color = (a << 24) | (r << 16) | (g << 8) | b;
        }

        public Color(int r, int g, int b)
            : this(r, g, b, 255)
        {
        }

        public Color(int r, int g, int b, int a)
            : this((byte)r, (byte)g, (byte)b, (byte)a)
        {
        }

        public byte A
        {
            get { return (byte)((color >> 24) & 0xFF); }
            set { color = (color & 0x00FFFFFF) | (value << 24); }
        }

        public byte R
        {
            get { return (byte)((color >> 16) & 0xFF); }
            set { color = (int)((color & 0xFF00FFFF) | (uint)(value << 16)); }
        }

        public byte G
        {
            get { return (byte)((color >> 8) & 0xFF); }
            set { color = (int)((color & 0xFFFF00FF) | (uint)(value << 8)); }
        }

        public byte B
        {
            get { return (byte)(color & 0xFF); }
            set { color = (int)((color & 0xFFFFFF00) | value); }
        }

        public int ToArgb()
        {
            return color;
        }

        public static implicit operator int(Color color)
        {
            return color.color;
        }

        public static bool operator ==(Color left, Color right)
        {
            return left.color == right.color;
        }

        public static bool operator !=(Color left, Color right)
        {
            return left.color != right.color;
        }

        public bool Equals(Color other)
        {
            return color == other.color;
        }

        public override bool Equals(object obj)
        {
            return obj is Color other && Equals(other);
        }

        public override int GetHashCode()
        {
            return color;
        }

        public override string ToString()
        {
            return $"Color [A={A}, R={R}, G={G}, B={B}]";
        }

        public static Color Argb(int alpha, int red, int green, int blue)
        {
            return new Color(red, green, blue, alpha);
        }

        public static Color Rgb(int red, int green, int blue)
        {
            return new Color(red, green, blue);
        }

        public static int GetAlphaComponent(int color) { return (color >> 24) & 0xFF; }
        public static int GetRedComponent(int color) { return (color >> 16) & 0xFF; }
        public static int GetGreenComponent(int color) { return (color >> 8) & 0xFF; }
        public static int GetBlueComponent(int color) { return color & 0xFF; }

        /// <summary>
        /// Parses "#RRGGBB", "#AARRGGBB" or one of Android's colour names; anything else throws
        /// IllegalArgumentException (an ArgumentException here), as on Android.
        /// </summary>
        public static Color ParseColor(string colorString)
        {
            if (string.IsNullOrEmpty(colorString))
            {
                throw new ArgumentException("Unknown color");
            }
            if (colorString[0] == '#')
            {
                string hex = colorString.Substring(1);
                if ((hex.Length == 6 || hex.Length == 8)
                    && uint.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out uint value))
                {
                    if (hex.Length == 6)
                    {
                        value |= 0xFF000000;
                    }
                    return new Color((int)value);
                }
                throw new ArgumentException("Unknown color");
            }
            switch (colorString.ToLowerInvariant())
            {
                // These names give the System.Drawing values below; Android's parseColor maps
                // green to 0xFF00FF00, gray, darkgray and lightgray to 0xFF888888, 0xFF444444 and
                // 0xFFCCCCCC, and transparent to 0.
                case "black": return Black;
                case "darkgray": case "darkgrey": return DarkGray;
                case "gray": case "grey": return Gray;
                case "lightgray": case "lightgrey": return LightGray;
                case "white": return White;
                case "red": return Red;
                case "green": return Green;
                case "blue": return Blue;
                case "yellow": return Yellow;
                case "cyan": case "aqua": return Cyan;
                case "magenta": case "fuchsia": return Magenta;
                case "transparent": return Transparent;
                // Android also accepts lime, maroon, navy, olive, purple, silver and teal, which
                // throw here.
                default: throw new ArgumentException("Unknown color");
            }
        }

        // Named colours with the values of System.Drawing / Xamarin.Android's Color.
        public static Color Transparent { get { return new Color(0x00FFFFFF); } }
        public static Color Black { get { return new Color(unchecked((int)0xFF000000)); } }
        public static Color White { get { return new Color(unchecked((int)0xFFFFFFFF)); } }
        public static Color Gray { get { return new Color(unchecked((int)0xFF808080)); } }
        public static Color DarkGray { get { return new Color(unchecked((int)0xFFA9A9A9)); } }
        public static Color LightGray { get { return new Color(unchecked((int)0xFFD3D3D3)); } }
        public static Color Red { get { return new Color(unchecked((int)0xFFFF0000)); } }
        public static Color Green { get { return new Color(unchecked((int)0xFF008000)); } }
        public static Color Blue { get { return new Color(unchecked((int)0xFF0000FF)); } }
        public static Color Yellow { get { return new Color(unchecked((int)0xFFFFFF00)); } }
        public static Color Cyan { get { return new Color(unchecked((int)0xFF00FFFF)); } }
        public static Color Magenta { get { return new Color(unchecked((int)0xFFFF00FF)); } }
        public static Color Orange { get { return new Color(unchecked((int)0xFFFFA500)); } }
    }
}
