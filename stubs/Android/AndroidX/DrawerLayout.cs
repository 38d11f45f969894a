// Stand-in for AndroidX DrawerLayout (AndroidX.DrawerLayout.Widget).
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace AndroidX.DrawerLayout.Widget
{
    /// <summary>
    /// Holds the content and the drawer views. An open drawer is visible; a closed one is
    /// invisible, as DrawerLayout lays out a closed drawer off-screen and hides it.
    /// </summary>
    public class DrawerLayout : ViewGroup
    {
        private readonly HashSet<View> open = new HashSet<View>();

        public DrawerLayout(Context context)
            : base(context)
        {
        }

        public DrawerLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public DrawerLayout(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        public void OpenDrawer(View drawerView)
        {
            OpenDrawer(drawerView, true);
        }

        public void OpenDrawer(View drawerView, bool animate)
        {
            open.Add(drawerView);
            drawerView.Visibility = ViewStates.Visible;
        }

        public void CloseDrawer(View drawerView)
        {
            CloseDrawer(drawerView, true);
        }

        public void CloseDrawer(View drawerView, bool animate)
        {
            open.Remove(drawerView);
            drawerView.Visibility = ViewStates.Invisible;
        }

        public void CloseDrawers()
        {
            foreach (View drawerView in new List<View>(open))
            {
                CloseDrawer(drawerView);
            }
        }

        public bool IsDrawerOpen(View drawer)
        {
            return open.Contains(drawer);
        }
    }
}
