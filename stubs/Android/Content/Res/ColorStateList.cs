// Stand-in for the Android platform: Android.Content.Res.ColorStateList.
using System;
using Android.Graphics;

namespace Android.Content.Res
{
    /// <summary>
    /// Colours by state; here one colour for all states.
    /// </summary>
    public class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int[][] states, int[] colors)
        {
            DefaultColor = colors != null && colors.Length > 0 ? colors[colors.Length - 1] : 0;
        }

        private ColorStateList(int color)
        {
            DefaultColor = color;
        }

        public int DefaultColor { get; }

        public static ColorStateList ValueOf(Color color)
        {
            return new ColorStateList(color.ToArgb());
        }

        public override string ToString()
        {
            return "ColorStateList{" + DefaultColor.ToString("X8") + "}";
        }
    }
}
