// Stand-in for the Android platform: Android.Graphics.Fonts (the app imports the namespace;
// FontStyle is the one type kept so that the namespace exists).
namespace Android.Graphics.Fonts
{
    /// <summary>
    /// A font's weight and slant.
    /// </summary>
    public sealed class FontStyle : Java.Lang.Object
    {
        public const int FontWeightNormal = 400;
        public const int FontWeightBold = 700;
        public const int FontSlantUpright = 0;
        public const int FontSlantItalic = 1;

        public FontStyle()
            : this(FontWeightNormal, FontSlantUpright)
        {
        }

        public FontStyle(int weight, int slant)
        {
            Weight = weight;
            Slant = slant;
        }

        public int Weight { get; }

        public int Slant { get; }
    }
}
