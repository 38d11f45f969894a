// Stand-in for the Android platform: Android.Graphics.Typeface.
namespace Android.Graphics
{
    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3
    }

    /// <summary>
    /// A font: its family (or the asset/file it was loaded from) and its style. No glyphs.
    /// </summary>
    public class Typeface : Java.Lang.Object
    {
        public static readonly Typeface Default = new Typeface("sans-serif", TypefaceStyle.Normal);
        public static readonly Typeface DefaultBold = new Typeface("sans-serif", TypefaceStyle.Bold);
        public static readonly Typeface SansSerif = new Typeface("sans-serif", TypefaceStyle.Normal);
        public static readonly Typeface Serif = new Typeface("serif", TypefaceStyle.Normal);
        public static readonly Typeface Monospace = new Typeface("monospace", TypefaceStyle.Normal);

        private Typeface(string familyName, TypefaceStyle style)
        {
            FamilyName = familyName;
            Style = style;
        }

        /// <summary>
        /// Stand-in only: the family name, or "asset:PATH" / "file:PATH" for loaded fonts.
        /// </summary>
        public string FamilyName { get; }

        public TypefaceStyle Style { get; }

        public bool IsBold
        {
            get { return (Style & TypefaceStyle.Bold) != 0; }
        }

        public bool IsItalic
        {
            get { return (Style & TypefaceStyle.Italic) != 0; }
        }

        public static Typeface Create(string familyName, TypefaceStyle style)
        {
            return new Typeface(familyName ?? "sans-serif", style);
        }

        public static Typeface Create(Typeface family, TypefaceStyle style)
        {
            return new Typeface(family?.FamilyName ?? "sans-serif", style);
        }

        public static Typeface DefaultFromStyle(TypefaceStyle style)
        {
            return new Typeface("sans-serif", style);
        }

        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path)
        {
            return new Typeface("asset:" + path, TypefaceStyle.Normal);
        }

        public static Typeface CreateFromFile(string path)
        {
            return new Typeface("file:" + path, TypefaceStyle.Normal);
        }

        public override string ToString()
        {
            return Style == TypefaceStyle.Normal ? FamilyName : FamilyName + " " + Style;
        }
    }
}
