// Stand-in for the Android platform: Android.Content.Intent and ActivityFlags.
using System;
using Android.OS;

namespace Android.Content
{
    /// <summary>
    /// A request to start an activity: a class of the app, or an action with data for another app.
    /// </summary>
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";

        private readonly System.Collections.Generic.List<string> categories = new System.Collections.Generic.List<string>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        /// <summary>
        /// The context argument is ignored and only the type is kept, where Android builds a
        /// ComponentName from the context's package and the class.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public Intent(Intent original)
        {
            Action = original.Action;
            Data = original.Data;
            Component = original.Component;
            Flags = original.Flags;
            categories.AddRange(original.categories);
            if (original.Extras != null)
            {
                Extras = new Bundle(original.Extras);
            }
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string DataString
        {
            get { return Data?.ToString(); }
        }

        /// <summary>The activity class to start (stands in for the ComponentName).</summary>
        public Type Component { get; set; }

        public ActivityFlags Flags { get; set; }

        public System.Collections.Generic.ICollection<string> Categories
        {
            // Gives the live list, empty when no category was added, where Android's getCategories
            // gives null in that case.
            get { return categories; }
        }

        /// <summary>The extras, or null when none were put.</summary>
        public Bundle Extras { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddCategory(string category)
        {
            // Adding the same category twice lists it twice in this stub, unlike Android, which
            // holds categories in a set.
            categories.Add(category);
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetClass(Context packageContext, Type type)
        {
            Component = type;
            return this;
        }

        private Bundle EnsureExtras()
        {
            if (Extras == null)
            {
                Extras = new Bundle();
            }
            return Extras;
        }

        public Intent PutExtras(Bundle extras)
        {
            EnsureExtras().PutAll(extras);
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            EnsureExtras().PutString(name, value);
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            EnsureExtras().PutInt(name, value);
            return this;
        }

        public Intent PutExtra(string name, bool value)
        {
            EnsureExtras().PutBoolean(name, value);
            return this;
        }

        public Intent PutExtra(string name, long value)
        {
            EnsureExtras().PutLong(name, value);
            return this;
        }

        public string GetStringExtra(string name)
        {
            return Extras?.GetString(name);
        }

        public int GetIntExtra(string name, int defaultValue)
        {
            return Extras == null ? defaultValue : Extras.GetInt(name, defaultValue);
        }

        public bool GetBooleanExtra(string name, bool defaultValue)
        {
            return Extras == null ? defaultValue : Extras.GetBoolean(name, defaultValue);
        }

        public bool HasExtra(string name)
        {
            return Extras != null && Extras.ContainsKey(name);
        }

        public override string ToString()
        {
            // Shows either the component with its flags or the action with its data, never both.
            // Flags are shown by enum name, unlike Android, which lists act, dat, flg in hex and
            // cmp together.
            return Component != null
                ? "Intent { cmp=" + Component.FullName + (Flags != 0 ? " flags=" + Flags : "") + " }"
                : "Intent { act=" + Action + (Data != null ? " dat=" + Data : "") + " }";
        }
    }

    /// <summary>
    /// Intent flags that shape the activity stack.
    /// </summary>
    [Flags]
    public enum ActivityFlags
    {
        NoHistory = 0x40000000,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        MultipleTask = 0x08000000,
        ClearTop = 0x04000000,
        ForwardResult = 0x02000000,
        PreviousIsTop = 0x01000000,
        ExcludeFromRecents = 0x00800000,
        BroughtToFront = 0x00400000,
        ReorderToFront = 0x00020000,
        NoAnimation = 0x00010000,
        ClearTask = 0x00008000,
        TaskOnHome = 0x00004000
    }

    /// <summary>
    /// Argument of a dialog button's click.
    /// </summary>
    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    /// <summary>
    /// The callback of a dialog button.
    /// </summary>
    public interface IDialogInterfaceOnClickListener
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    /// <summary>
    /// A dialog as seen by its listeners.
    /// </summary>
    public interface IDialogInterface
    {
        void Dismiss();

        void Cancel();
    }
}
