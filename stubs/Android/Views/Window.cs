// Stand-in for the Android platform: Android.Views.Window (an activity's or dialog's window).
using System;
using Android.Content;

namespace Android.Views
{
    /// <summary>
    /// A window: its flags and its decor view, which holds the content view.
    /// </summary>
    public class Window : Java.Lang.Object
    {
        private readonly DecorLayout decor;

        internal Window(Context context)
        {
            Context = context;
            decor = new DecorLayout(context) { Id = Android.Resource.Id.Content };
            decor.Parent = new ViewRoot(this);
        }

        public Context Context { get; }

        public WindowManagerFlags Flags { get; private set; }

        public SoftInput SoftInputMode { get; private set; }

        public View DecorView
        {
            get { return decor; }
        }

        internal ViewGroup ContentParent
        {
            get { return decor; }
        }

        internal ViewRoot Root
        {
            get { return (ViewRoot)decor.Parent; }
        }

        /// <summary>The content view, or null before SetContentView.</summary>
        internal View ContentView
        {
            get { return decor.ChildCount > 0 ? decor.GetChildAt(0) : null; }
        }

        public void AddFlags(WindowManagerFlags flags)
        {
            Flags |= flags;
        }

        public void ClearFlags(WindowManagerFlags flags)
        {
            Flags &= ~flags;
        }

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask)
        {
            Flags = (Flags & ~mask) | (flags & mask);
        }

        public void SetSoftInputMode(SoftInput mode)
        {
            SoftInputMode = mode;
        }

        public void SetContentView(View view)
        {
            decor.RemoveAllViews();
            if (view != null)
            {
                decor.AddView(view, view.LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            }
        }

        public View FindViewById(int id)
        {
            return decor.FindViewById(id);
        }

        /// <summary>The window's top view; lays its content out like a FrameLayout.</summary>
        private sealed class DecorLayout : ViewGroup
        {
            public DecorLayout(Context context)
                : base(context)
            {
            }
        }
    }
}
