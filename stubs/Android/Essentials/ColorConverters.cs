// Stand-in for Xamarin.Essentials (ColorConverters and the Android ColorExtensions).
using System;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Turns hex strings into System.Drawing colours, as Xamarin.Essentials does:
    /// "#rgb", "#argb", "#rrggbb" and "#aarrggbb", with or without '#'.
    /// </summary>
    public static class ColorConverters
    {
        public static System.Drawing.Color FromHex(string hex)
        {
            // Undefined
            if (hex.Length < 3)
            {
                throw new ArgumentException(nameof(hex));
            }
            int idx = (hex[0] == '#') ? 1 : 0;
            switch (hex.Length - idx)
            {
                case 3:
                    return System.Drawing.Color.FromArgb((int)ToHexD(hex[idx]), (int)ToHexD(hex[idx + 1]), (int)ToHexD(hex[idx + 2]));
                case 4:
                    return System.Drawing.Color.FromArgb((int)ToHexD(hex[idx]), (int)ToHexD(hex[idx + 1]), (int)ToHexD(hex[idx + 2]), (int)ToHexD(hex[idx + 3]));
                case 6:
                    return System.Drawing.Color.FromArgb(Pair(hex, idx), Pair(hex, idx + 2), Pair(hex, idx + 4));
                case 8:
                    return System.Drawing.Color.FromArgb(Pair(hex, idx), Pair(hex, idx + 2), Pair(hex, idx + 4), Pair(hex, idx + 6));
                default:
                    throw new ArgumentException(nameof(hex));
            }
        }

        private static int Pair(string hex, int idx)
        {
            return (int)(ToHex(hex[idx]) << 4 | ToHex(hex[idx + 1]));
        }

        private static uint ToHex(char c)
        {
            ushort x = c;
            if (x >= '0' && x <= '9')
            {
                return (uint)(x - '0');
            }
            x |= 0x20;
            if (x >= 'a' && x <= 'f')
            {
                return (uint)(x - 'a' + 10);
            }
            return 0;
        }

        private static uint ToHexD(char c)
        {
            uint j = ToHex(c);
            return (j << 4) | j;
        }
    }

    /// <summary>
    /// Converts between System.Drawing colours and Android's colour struct.
    /// </summary>
    public static class ColorExtensions
    {
        public static Android.Graphics.Color ToPlatformColor(this System.Drawing.Color color)
        {
            return new Android.Graphics.Color(color.R, color.G, color.B, color.A);
        }

        public static System.Drawing.Color ToSystemColor(this Android.Graphics.Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}
