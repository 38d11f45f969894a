// Stand-in for the Android platform: Android.Net.Uri and the connectivity service.
using System;

namespace Android.Net
{
    /// <summary>
    /// A URI as text with its scheme.
    /// </summary>
    public class Uri : Java.Lang.Object
    {
        private readonly string text;

        private Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public static Uri FromParts(string scheme, string ssp, string fragment)
        {
            return new Uri(scheme + ":" + ssp + (fragment == null ? "" : "#" + fragment));
        }

        public string Scheme
        {
            get
            {
                int colon = text?.IndexOf(':') ?? -1;
                return colon > 0 ? text.Substring(0, colon) : null;
            }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
