// Stand-in for the Android platform: Android.Views.IMenu, IMenuItem and MenuInflater.
using System;
using Android.Content;

namespace Android.Views
{
    /// <summary>
    /// An options menu.
    /// </summary>
    public interface IMenu
    {
        int Size();

        IMenuItem GetItem(int index);
    }

    /// <summary>
    /// An item of a menu, or the action bar's Up button (Android.Resource.Id.Home).
    /// </summary>
    public interface IMenuItem
    {
        int ItemId { get; }

        int GroupId { get; }

        string TitleFormatted { get; }
    }

    /// <summary>
    /// A menu item made by the device (the Up button).
    /// </summary>
    internal sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        public MenuItem(int itemId, string title)
        {
            ItemId = itemId;
            TitleFormatted = title;
        }

        public int ItemId { get; }

        public int GroupId
        {
            get { return 0; }
        }

        public string TitleFormatted { get; }
    }

    /// <summary>
    /// Inflates menus (the app has none).
    /// </summary>
    public class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context)
        {
        }

        public void Inflate(int menuRes, IMenu menu)
        {
        }
    }
}
