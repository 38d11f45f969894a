// Stand-in for the Android platform: Android.App.Application.
using System;
using Android.Content;

namespace Android.App
{
    /// <summary>
    /// The app's process-wide context.
    /// </summary>
    public class Application : ContextWrapper
    {
        private static Application instance;

        /// <summary>The application context, available from the first use on (even in static initialisers).</summary>
        public static Context Context
        {
            get
            {
                if (instance == null)
                {
                    instance = new Application();
                }
                return instance;
            }
        }

        public override Context ApplicationContext
        {
            get { return this; }
        }
    }
}
