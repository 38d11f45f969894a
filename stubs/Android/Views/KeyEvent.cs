// Stand-in for the Android platform: Android.Views.KeyEvent.
using System;

namespace Android.Views
{
    /// <summary>
    /// A key press (only passed along with editor actions).
    /// </summary>
    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }
    }

    /// <summary>Actions of a key event.</summary>
    public enum KeyEventActions
    {
        Down = 0,
        Up = 1
    }

    /// <summary>Key codes.</summary>
    public enum Keycode
    {
        Back = 4,
        Enter = 66
    }
}
