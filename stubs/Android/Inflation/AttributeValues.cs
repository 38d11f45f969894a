// Stand-in for the Android platform: reading the attributes of a layout element (an AttributeSet
// over the XML element, and the parsing of dimensions, colours, references and texts).
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Android.Content.Res;
using Android.Util;

namespace Android.Views
{
    /// <summary>
    /// The attributes of one element of a layout file.
    /// </summary>
    internal sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        private readonly XAttribute[] attributes;

        public XmlAttributeSet(XElement element)
        {
            Element = element;
            attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToArray();
        }

        public XElement Element { get; }

        public int AttributeCount
        {
            get { return attributes.Length; }
        }

        public string GetAttributeName(int index)
        {
            return attributes[index].Name.LocalName;
        }

        public string GetAttributeValue(int index)
        {
            return attributes[index].Value;
        }

        public string GetAttributeValue(string namespaceUri, string name)
        {
            XAttribute attribute = namespaceUri == null
                ? Element.Attribute(name)
                : Element.Attribute(XName.Get(name, namespaceUri));
            return attribute?.Value;
        }
    }

    /// <summary>
    /// Reads android: attributes as dimensions, colours, booleans, references and texts.
    /// </summary>
    internal static class AttributeValues
    {
        public const string AndroidNamespace = "http://schemas.android.com/apk/res/android";

        public static string Get(IAttributeSet attrs, string name)
        {
            return attrs?.GetAttributeValue(AndroidNamespace, name);
        }

        public static int Dimension(IAttributeSet attrs, string name, int fallback)
        {
            return ParseDimension(Get(attrs, name), fallback);
        }

        /// <summary>match_parent -1, wrap_content -2, dp/sp at density 3, px as is, @dimen/x looked up.</summary>
        public static int ParseDimension(string value, int fallback)
        {
            float? px = ParseDimensionPx(value);
            return px.HasValue ? (int)Math.Round(px.Value) : fallback;
        }

        public static float? ParseDimensionPx(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }
            value = value.Trim();
            if (value == "match_parent" || value == "fill_parent")
            {
                return -1;
            }
            if (value == "wrap_content")
            {
                return -2;
            }
            if (value.StartsWith("@dimen/", StringComparison.Ordinal))
            {
                return ParseDimensionPx(AppResources.GetValue("dimen", value.Substring("@dimen/".Length)));
            }
            DisplayMetrics metrics = AppResources.Resources.DisplayMetrics;
            string[] units = { "dip", "dp", "sp", "px", "pt", "in", "mm" };
            foreach (string unit in units)
            {
                if (value.EndsWith(unit, StringComparison.Ordinal)
                    && float.TryParse(value.Substring(0, value.Length - unit.Length), NumberStyles.Float, CultureInfo.InvariantCulture, out float number))
                {
                    switch (unit)
                    {
                        case "dip":
                        case "dp":
                            return TypedValue.ApplyDimension(ComplexUnitType.Dip, number, metrics);
                        case "sp":
                            return TypedValue.ApplyDimension(ComplexUnitType.Sp, number, metrics);
                        case "pt":
                            return TypedValue.ApplyDimension(ComplexUnitType.Pt, number, metrics);
                        case "in":
                            return TypedValue.ApplyDimension(ComplexUnitType.In, number, metrics);
                        case "mm":
                            return TypedValue.ApplyDimension(ComplexUnitType.Mm, number, metrics);
                        default:
                            return number;
                    }
                }
            }
            return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float plain) ? plain : (float?)null;
        }

        public static bool Bool(IAttributeSet attrs, string name, bool fallback)
        {
            string value = Get(attrs, name);
            if (value != null && value.StartsWith("@bool/", StringComparison.Ordinal))
            {
                value = AppResources.GetValue("bool", value.Substring("@bool/".Length));
            }
            return bool.TryParse(value, out bool result) ? result : fallback;
        }

        public static int Int(IAttributeSet attrs, string name, int fallback)
        {
            string value = Get(attrs, name);
            if (value != null && value.StartsWith("@integer/", StringComparison.Ordinal))
            {
                value = AppResources.GetValue("integer", value.Substring("@integer/".Length));
            }
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int result) ? result : fallback;
        }

        /// <summary>The text of an attribute, with @string/x looked up.</summary>
        public static string Text(IAttributeSet attrs, string name)
        {
            return AppResources.ResolveText(Get(attrs, name));
        }

        /// <summary>The id an attribute refers to (@+id/x, @drawable/y...), or 0.</summary>
        public static int Reference(IAttributeSet attrs, string name)
        {
            return AppResources.ResolveReference(Get(attrs, name));
        }

        /// <summary>A colour as ARGB: #RGB, #ARGB, #RRGGBB, #AARRGGBB, @color/x, @android:color/x; null when not a colour.</summary>
        public static int? Color(IAttributeSet attrs, string name)
        {
            return ParseColor(Get(attrs, name));
        }

        public static int? ParseColor(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }
            value = value.Trim();
            if (value.StartsWith("@color/", StringComparison.Ordinal))
            {
                return ParseColor(AppResources.GetValue("color", value.Substring("@color/".Length)));
            }
            if (value.StartsWith("@android:color/", StringComparison.Ordinal))
            {
                switch (value.Substring("@android:color/".Length))
                {
                    case "white":
                        return unchecked((int)0xFFFFFFFF);
                    case "black":
                        return unchecked((int)0xFF000000);
                    case "transparent":
                        return 0;
                    default:
                        return null;
                }
            }
            if (value[0] != '#')
            {
                return null;
            }
            string hex = value.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            }
            if (hex.Length == 6)
            {
                hex = "FF" + hex;
            }
            if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint argb))
            {
                return null;
            }
            return unchecked((int)argb);
        }
    }
}
