// Stand-in for the Android platform: Android.Views.ContextThemeWrapper (base of Activity).
using System;
using Android.Content;

namespace Android.Views
{
    /// <summary>
    /// A context with a theme.
    /// </summary>
    public class ContextThemeWrapper : ContextWrapper
    {
        public virtual void SetTheme(int resid)
        {
        }
    }
}
