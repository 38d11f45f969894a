// Stand-in for the Android platform: Android.Util (display metrics, attribute sets, units).
using System;

namespace Android.Util
{
    /// <summary>
    /// The screen of the stand-in phone: 1080x1920 px at density 3 (xxhdpi).
    /// </summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 3f;

        public float ScaledDensity { get; set; } = 3f;

        public int DensityDpi { get; set; } = 480;

        public int WidthPixels { get; set; } = 1080;

        public int HeightPixels { get; set; } = 1920;

        public float Xdpi { get; set; } = 480f;

        public float Ydpi { get; set; } = 480f;
    }

    /// <summary>
    /// The attributes of a view element in a layout.
    /// </summary>
    public interface IAttributeSet
    {
        int AttributeCount { get; }

        string GetAttributeName(int index);

        string GetAttributeValue(int index);

        string GetAttributeValue(string namespaceUri, string name);
    }

    /// <summary>
    /// Units of TypedValue.
    /// </summary>
    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
        Pt = 3,
        In = 4,
        Mm = 5
    }

    /// <summary>
    /// android.util.TypedValue: unit conversion.
    /// </summary>
    public class TypedValue : Java.Lang.Object
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip:
                    return value * metrics.Density;
                case ComplexUnitType.Sp:
                    return value * metrics.ScaledDensity;
                case ComplexUnitType.Pt:
                    return value * metrics.Xdpi / 72f;
                case ComplexUnitType.In:
                    return value * metrics.Xdpi;
                case ComplexUnitType.Mm:
                    return value * metrics.Xdpi / 25.4f;
                default:
                    return value;
            }
        }
    }
}
