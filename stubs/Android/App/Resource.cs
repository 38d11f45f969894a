// Stand-in for the Android platform: the framework's own resource ids (Android.Resource).
namespace Android
{
    /// <summary>
    /// Framework resource ids the app uses.
    /// </summary>
    public sealed class Resource
    {
        /// <summary>Framework view ids.</summary>
        public sealed class Id
        {
            public const int Home = 16908332;
            public const int Content = 16908290;
            public const int Text1 = 16908308;
            public const int Button1 = 16908313;
            public const int Button2 = 16908314;
            public const int Button3 = 16908315;
        }

        /// <summary>Framework layouts.</summary>
        public sealed class Layout
        {
            public const int SimpleListItem1 = 17367043;
            public const int SimpleSpinnerItem = 17367048;
            public const int SimpleSpinnerDropDownItem = 17367049;
        }
    }
}
