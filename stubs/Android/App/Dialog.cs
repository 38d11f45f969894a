// Stand-in for the Android platform: Android.App.Dialog and AlertDialog with its Builder.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    /// <summary>
    /// A window over the activity. Show makes it the device's open dialog; Dismiss closes it and
    /// raises DismissEvent (posted to the UI thread, as on Android).
    /// </summary>
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        public Dialog(Context context)
        {
            Context = context;
            Window = new Window(context);
        }

        /// <summary>
        /// The theme id is ignored in this stub; Android applies that theme to the dialog's window.
        /// </summary>
        public Dialog(Context context, int themeResId)
            : this(context)
        {
        }

        public Context Context { get; }

        public Window Window { get; }

        public bool IsShowing { get; private set; }

        public bool Cancelable { get; private set; } = true;

        public string Title { get; private set; }

        public event EventHandler DismissEvent;

        public event EventHandler CancelEvent;

        public event EventHandler ShowEvent;

        public LayoutInflater LayoutInflater
        {
            get { return LayoutInflater.From(Context); }
        }

        public virtual void SetContentView(View view)
        {
            Window.SetContentView(view);
        }

        public virtual void SetContentView(int layoutResID)
        {
            Window.SetContentView(LayoutInflater.Inflate(layoutResID, Window.ContentParent, false));
        }

        public View FindViewById(int id)
        {
            return Window.FindViewById(id);
        }

        public T FindViewById<T>(int id)
            where T : View
        {
            return (T)Window.FindViewById(id);
        }

        public virtual void SetTitle(string title)
        {
            Title = title;
        }

        public void SetCancelable(bool flag)
        {
            Cancelable = flag;
        }

        /// <summary>
        /// Does nothing in this stub, so a touch outside never cancels the dialog; on Android,
        /// passing true makes a touch outside a showing, cancelable dialog cancel it.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel)
        {
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        private bool created;

        /// <summary>Builds the content on the first show.</summary>
        internal virtual void EnsureCreated()
        {
            if (!created)
            {
                created = true;
                OnCreate(null);
            }
        }

        public virtual void Show()
        {
            if (IsShowing)
            {
                return;
            }
            EnsureCreated();
            IsShowing = true;
            DeviceHost.AddDialog(this);
            if (ShowEvent != null)
            {
                UiThread.Post(() => ShowEvent?.Invoke(this, EventArgs.Empty));
            }
        }

        public virtual void Dismiss()
        {
            if (!IsShowing)
            {
                return;
            }
            IsShowing = false;
            DeviceHost.RemoveDialog(this);
            UiThread.Post(() => DismissEvent?.Invoke(this, EventArgs.Empty));
        }

        public virtual void Hide()
        {
            IsShowing = false;
            DeviceHost.RemoveDialog(this);
        }

        /// <summary>
        /// This stub raises CancelEvent at once and only while the dialog is showing; Android posts
        /// the cancel message to the dialog's handler, so cancel listeners run later.
        /// </summary>
        public virtual void Cancel()
        {
            if (IsShowing)
            {
                CancelEvent?.Invoke(this, EventArgs.Empty);
            }
            Dismiss();
        }

        /// <summary>The back button: cancels a cancelable dialog.</summary>
        public virtual void OnBackPressed()
        {
            if (Cancelable)
            {
                Cancel();
            }
        }
    }

    /// <summary>
    /// A dialog with a title, a message, an optional view and up to three buttons.
    /// </summary>
    public class AlertDialog : Dialog
    {
        private readonly Dictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> buttons = new Dictionary<int, (string, EventHandler<DialogClickEventArgs>)>();
        private readonly Dictionary<int, Button> buttonViews = new Dictionary<int, Button>();
        private View customView;
        private TextView messageView;
        private TextView titleView;

        protected AlertDialog(Context context)
            : base(context)
        {
        }

        /// <summary>
        /// The theme id is ignored in this stub; Android builds the dialog with that theme.
        /// </summary>
        protected AlertDialog(Context context, int themeResId)
            : base(context)
        {
        }

        public string Message { get; private set; }

        public void SetMessage(string message)
        {
            Message = message;
            if (messageView != null)
            {
                messageView.Text = message ?? "";
                messageView.Visibility = string.IsNullOrEmpty(message) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        public override void SetTitle(string title)
        {
            base.SetTitle(title);
            if (titleView != null)
            {
                titleView.Text = title ?? "";
                titleView.Visibility = string.IsNullOrEmpty(title) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        public void SetView(View view)
        {
            customView = view;
        }

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
        {
            buttons[whichButton] = (text, handler);
            if (buttonViews.TryGetValue(whichButton, out Button view))
            {
                view.Text = text ?? "";
                view.Visibility = ViewStates.Visible;
            }
        }

        public void SetButton(DialogButtonType whichButton, string text, EventHandler<DialogClickEventArgs> handler)
        {
            SetButton((int)whichButton, text, handler);
        }

        /// <summary>The old one-button form: the positive button.</summary>
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler)
        {
            SetButton((int)DialogButtonType.Positive, text, handler);
        }

        public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler)
        {
            SetButton((int)DialogButtonType.Negative, text, handler);
        }

        public void SetButton3(string text, EventHandler<DialogClickEventArgs> handler)
        {
            SetButton((int)DialogButtonType.Neutral, text, handler);
        }

        /// <summary>
        /// Because this stub builds the views on demand, it returns buttons even before the dialog
        /// is shown; Android returns null until the dialog has been created.
        /// </summary>
        public Button GetButton(int whichButton)
        {
            EnsureCreated();
            return buttonViews.TryGetValue(whichButton, out Button view) ? view : null;
        }

        /// <summary>Stand-in only: the text of a button, or null when the dialog has none there.</summary>
        public string ButtonText(DialogButtonType which)
        {
            return buttons.TryGetValue((int)which, out var button) ? button.Text : null;
        }

        /// <summary>Builds the dialog's views: title, message, the custom view, then the buttons.</summary>
        internal override void EnsureCreated()
        {
            if (messageView != null)
            {
                return;
            }
            var root = new LinearLayout(Context) { Orientation = Orientation.Vertical };
            titleView = new TextView(Context) { Text = Title ?? "", Visibility = string.IsNullOrEmpty(Title) ? ViewStates.Gone : ViewStates.Visible };
            messageView = new TextView(Context) { Text = Message ?? "", Visibility = string.IsNullOrEmpty(Message) ? ViewStates.Gone : ViewStates.Visible };
            root.AddView(titleView);
            root.AddView(messageView);
            if (customView != null)
            {
                if (customView.Parent is ViewGroup oldParent)
                {
                    oldParent.RemoveView(customView);
                }
                root.AddView(customView);
            }
            var bar = new LinearLayout(Context) { Orientation = Orientation.Horizontal };
            foreach (DialogButtonType which in new[] { DialogButtonType.Neutral, DialogButtonType.Negative, DialogButtonType.Positive })
            {
                int key = (int)which;
                var button = new Button(Context) { Id = ButtonId(which) };
                // In this stub, a button set with null or empty text is still shown; Android hides
                // a button that has neither text nor an icon.
                button.Visibility = buttons.ContainsKey(key) ? ViewStates.Visible : ViewStates.Gone;
                button.Text = buttons.TryGetValue(key, out var spec) ? spec.Text ?? "" : "";
                // In this stub, the click handler and Dismiss run at once, inside the click;
                // Android posts both the click message and the dismiss to the dialog's handler.
                button.Click += (sender, e) =>
                {
                    if (buttons.TryGetValue(key, out var current))
                    {
                        current.Handler?.Invoke(this, new DialogClickEventArgs(key));
                    }
                    Dismiss();
                };
                buttonViews[key] = button;
                bar.AddView(button);
            }
            root.AddView(bar);
            Window.SetContentView(root);
            base.EnsureCreated();
        }

        private static int ButtonId(DialogButtonType which)
        {
            switch (which)
            {
                case DialogButtonType.Positive:
                    return Android.Resource.Id.Button1;
                case DialogButtonType.Negative:
                    return Android.Resource.Id.Button2;
                default:
                    return Android.Resource.Id.Button3;
            }
        }

        /// <summary>
        /// Builds an AlertDialog.
        /// </summary>
        public class Builder : Java.Lang.Object
        {
            private readonly Context context;
            private readonly List<Action<AlertDialog>> steps = new List<Action<AlertDialog>>();
            private bool cancelable = true;

            public Builder(Context context)
            {
                this.context = context;
            }

            /// <summary>
            /// The theme id is ignored in this stub; Android builds the dialog with that theme.
            /// </summary>
            public Builder(Context context, int themeResId)
                : this(context)
            {
            }

            public Context Context
            {
                get { return context; }
            }

            public Builder SetTitle(string title)
            {
                steps.Add(d => d.SetTitle(title));
                return this;
            }

            public Builder SetTitle(int titleId)
            {
                return SetTitle(context.GetString(titleId));
            }

            public Builder SetMessage(string message)
            {
                steps.Add(d => d.SetMessage(message));
                return this;
            }

            public Builder SetMessage(int messageId)
            {
                return SetMessage(context.GetString(messageId));
            }

            public Builder SetView(View view)
            {
                steps.Add(d => d.SetView(view));
                return this;
            }

            public Builder SetView(int layoutResId)
            {
                steps.Add(d => d.SetView(LayoutInflater.From(context).Inflate(layoutResId, null)));
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                steps.Add(d => d.SetButton((int)DialogButtonType.Positive, text, handler));
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                steps.Add(d => d.SetButton((int)DialogButtonType.Negative, text, handler));
                return this;
            }

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                steps.Add(d => d.SetButton((int)DialogButtonType.Neutral, text, handler));
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                this.cancelable = cancelable;
                return this;
            }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(context);
                foreach (Action<AlertDialog> step in steps)
                {
                    step(dialog);
                }
                dialog.SetCancelable(cancelable);
                return dialog;
            }

            public AlertDialog Show()
            {
                AlertDialog dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }

    /// <summary>
    /// The buttons of an AlertDialog.
    /// </summary>
    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3
    }
}
