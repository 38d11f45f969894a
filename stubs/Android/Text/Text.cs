// Stand-in for the Android platform: Android.Text (text change events, input types) and Android.Text.Method.
using System;

namespace Android.Text
{
    /// <summary>
    /// Argument of TextChanged and BeforeTextChanged.
    /// </summary>
    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string text, int start, int before, int after)
        {
            Text = text;
            Start = start;
            BeforeCount = before;
            AfterCount = after;
        }

        public string Text { get; }

        public int Start { get; }

        public int BeforeCount { get; }

        public int AfterCount { get; }
    }

    /// <summary>
    /// Argument of AfterTextChanged.
    /// </summary>
    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable)
        {
            Editable = editable;
        }

        public IEditable Editable { get; }
    }

    /// <summary>
    /// Editable text.
    /// </summary>
    public interface IEditable
    {
    }

    /// <summary>
    /// Kinds of text a field takes.
    /// </summary>
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        ClassDatetime = 4,
        TextVariationEmailAddress = 32,
        TextVariationPassword = 128,
        NumberVariationPassword = 16,
        DatetimeVariationDate = 16,
        TextFlagCapWords = 8192,
        TextFlagMultiLine = 131072
    }
}

namespace Android.Text.Method
{
    /// <summary>
    /// How a TextView moves through its text (links, scrolling).
    /// </summary>
    public interface IMovementMethod
    {
    }

    /// <summary>
    /// Makes links in a text clickable.
    /// </summary>
    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static IMovementMethod Instance { get; } = new LinkMovementMethod();
    }

    /// <summary>
    /// Scrolls a text.
    /// </summary>
    public class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod
    {
    }
}
