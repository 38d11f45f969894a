// Stand-in for the Android platform: Android.Views.View (identity, state, events, plain measure and layout).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    /// <summary>
    /// A view of the tree: id, visibility, enabled state, padding, layout parameters, click and
    /// touch events, and a plain measure/layout/draw pass driven by the device.
    /// </summary>
    public partial class View : Java.Lang.Object
    {
        public const int NoId = -1;

        private ViewStates visibility = ViewStates.Visible;
        private ViewGroup.LayoutParams layoutParameters;
        private ViewTreeObserver viewTreeObserver;
        private IOnTouchListener touchListener;
        private bool measuredDimensionSet;

        public View(Context context)
        {
            Context = context;
        }

        /// <summary>
        /// The attribute set is ignored here; Android's View constructor reads the standard
        /// attributes itself, while in this stub LayoutInflater applies id, padding, background and
        /// the rest only after construction.
        /// </summary>
        public View(Context context, IAttributeSet attrs)
            : this(context)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr)
            : this(context)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : this(context)
        {
        }

        protected View(IntPtr javaReference, JniHandleOwnership transfer)
        {
            Context = Android.App.Application.Context;
        }

        public Context Context { get; }

        public Resources Resources
        {
            get { return Context?.Resources ?? AppResources.Resources; }
        }

        public virtual int Id { get; set; } = NoId;

        public Java.Lang.Object Tag { get; set; }

        public IViewParent Parent { get; internal set; }

        public View RootView
        {
            get
            {
                View view = this;
                while (view.Parent is View parent)
                {
                    view = parent;
                }
                return view;
            }
        }

        public virtual ViewStates Visibility
        {
            get { return visibility; }
            set
            {
                if (visibility != value)
                {
                    visibility = value;
                    RequestLayout();
                }
            }
        }

        /// <summary>True when this view and all its parents are visible and it is attached to a window.</summary>
        public bool IsShown
        {
            get
            {
                View view = this;
                while (true)
                {
                    if (view.Visibility != ViewStates.Visible)
                    {
                        return false;
                    }
                    if (view.Parent is View parent)
                    {
                        view = parent;
                    }
                    else
                    {
                        return view.Parent is ViewRoot;
                    }
                }
            }
        }

        public virtual bool Enabled { get; set; } = true;

        public virtual bool Clickable { get; set; }

        public virtual bool LongClickable { get; set; }

        public virtual bool Focusable { get; set; }

        public virtual bool FocusableInTouchMode { get; set; }

        public virtual bool Selected { get; set; }

        public virtual bool Activated { get; set; }

        public virtual bool Pressed { get; set; }

        public float Alpha { get; set; } = 1f;

        public string ContentDescription { get; set; }

        public virtual ViewGroup.LayoutParams LayoutParameters
        {
            get { return layoutParameters; }
            set
            {
                layoutParameters = value;
                RequestLayout();
            }
        }

        public int PaddingLeft { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        public virtual void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
            RequestLayout();
        }

        public ViewTreeObserver ViewTreeObserver
        {
            get
            {
                View root = RootView;
                if (root.viewTreeObserver == null)
                {
                    root.viewTreeObserver = new ViewTreeObserver();
                }
                return root.viewTreeObserver;
            }
        }

        public View FindViewById(int id)
        {
            return FindViewTraversal(id);
        }

        public T FindViewById<T>(int id)
            where T : View
        {
            return (T)FindViewTraversal(id);
        }

        internal virtual View FindViewTraversal(int id)
        {
            return id == Id ? this : null;
        }

        public View FindViewWithTag(Java.Lang.Object tag)
        {
            return FindViewWithTagTraversal(tag);
        }

        internal virtual View FindViewWithTagTraversal(Java.Lang.Object tag)
        {
            // Tags are compared by their ToString text here, where Android compares them with
            // Equals.
            return tag != null && Equals(tag.ToString(), Tag?.ToString()) ? this : null;
        }

        public bool Post(Action action)
        {
            UiThread.Post(action);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            UiThread.PostDelayed(action, delayMillis);
            return true;
        }

        // ---- window ----

        /// <summary>True from when the view's window shows (its activity first resumes, or the view is added to a shown tree) until the window goes (its activity is destroyed) or the view is removed.</summary>
        public bool IsAttachedToWindow { get; private set; }

        protected virtual void OnAttachedToWindow()
        {
        }

        protected virtual void OnDetachedFromWindow()
        {
        }

        internal virtual void DispatchAttachedToWindow()
        {
            IsAttachedToWindow = true;
            OnAttachedToWindow();
        }

        internal virtual void DispatchDetachedFromWindow()
        {
            OnDetachedFromWindow();
            IsAttachedToWindow = false;
        }

        // ---- events ----

        public event EventHandler Click;

        public event EventHandler<LongClickEventArgs> LongClick;

        public event EventHandler<TouchEventArgs> Touch;

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        internal bool HasClickHandler
        {
            get { return Click != null || clickListener != null; }
        }

        private IOnClickListener clickListener;

        public void SetOnClickListener(IOnClickListener listener)
        {
            clickListener = listener;
            Clickable = true;
        }

        public void SetOnTouchListener(IOnTouchListener listener)
        {
            touchListener = listener;
        }

        /// <summary>Calls the click handlers, in the order they were added.</summary>
        public virtual bool PerformClick()
        {
            bool handled = false;
            if (clickListener != null)
            {
                clickListener.OnClick(this);
                handled = true;
            }
            if (Click != null)
            {
                Click(this, EventArgs.Empty);
                handled = true;
            }
            return handled;
        }

        public virtual bool PerformLongClick()
        {
            if (LongClick == null)
            {
                return false;
            }
            var args = new LongClickEventArgs(true);
            LongClick(this, args);
            return args.Handled;
        }

        /// <summary>Hands a touch to the touch listener, then to OnTouchEvent.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (Enabled && touchListener != null && touchListener.OnTouch(this, e))
            {
                return true;
            }
            if (Enabled && Touch != null)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled)
                {
                    return true;
                }
            }
            return OnTouchEvent(e);
        }

        /// <summary>A clickable view clicks when released; a disabled one swallows the touch.</summary>
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            // A release clicks whenever the view is still pressed; Android also cancels the press
            // when the pointer moves out of the view and raises a long click after a hold, neither
            // of which happens here.
            bool clickable = Clickable || HasClickHandler || LongClickable;
            if (!Enabled)
            {
                return clickable;
            }
            if (!clickable)
            {
                return false;
            }
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    Pressed = true;
                    break;
                case MotionEventActions.Up:
                    if (Pressed)
                    {
                        Pressed = false;
                        PerformClick();
                    }
                    break;
                case MotionEventActions.Cancel:
                    Pressed = false;
                    break;
            }
            return true;
        }

        /// <summary>
        /// FocusChange is raised with true on every call here, even for a view that cannot take
        /// focus, and no other view loses focus; Android gives focus only to a focusable, visible,
        /// enabled view and notifies only on an actual change.
        /// </summary>
        public bool RequestFocus()
        {
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            return Focusable || FocusableInTouchMode;
        }

        public void ClearFocus()
        {
            FocusChange?.Invoke(this, new FocusChangeEventArgs(false));
        }

        // ---- measure and layout ----

        public int Left { get; private set; }

        public int Top { get; private set; }

        public int Right { get; private set; }

        public int Bottom { get; private set; }

        public int Width
        {
            get { return Right - Left; }
        }

        public int Height
        {
            get { return Bottom - Top; }
        }

        public int MeasuredWidth { get; private set; }

        public int MeasuredHeight { get; private set; }

        public int MinimumWidth { get; private set; }

        public int MinimumHeight { get; private set; }

        public void SetMinimumWidth(int minWidth)
        {
            MinimumWidth = minWidth;
        }

        public void SetMinimumHeight(int minHeight)
        {
            MinimumHeight = minHeight;
        }

        internal bool LayoutRequested { get; set; } = true;

        internal bool DrawRequested { get; set; } = true;

        public virtual void RequestLayout()
        {
            LayoutRequested = true;
            if (Parent is View parent && !parent.LayoutRequested)
            {
                parent.RequestLayout();
            }
        }

        public void Invalidate()
        {
            DrawRequested = true;
        }

        public void PostInvalidate()
        {
            DrawRequested = true;
        }

        public void ForceLayout()
        {
            LayoutRequested = true;
        }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            measuredDimensionSet = false;
            OnMeasure(widthMeasureSpec, heightMeasureSpec);
            if (!measuredDimensionSet)
            {
                throw new InvalidOperationException(GetType().FullName + "#OnMeasure() did not set the measured dimension by calling SetMeasuredDimension()");
            }
        }

        /// <summary>As tall and wide as the spec offers, or the minimum when unbounded.</summary>
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            SetMeasuredDimension(GetDefaultSize(SuggestedMinimumWidth, widthMeasureSpec), GetDefaultSize(SuggestedMinimumHeight, heightMeasureSpec));
        }

        protected virtual int SuggestedMinimumWidth
        {
            // Only the minimum width counts here; Android also takes the background's minimum
            // width when it is larger, and likewise the height below.
            get { return MinimumWidth; }
        }

        protected virtual int SuggestedMinimumHeight
        {
            get { return MinimumHeight; }
        }

        public static int GetDefaultSize(int size, int measureSpec)
        {
            switch (MeasureSpec.GetMode(measureSpec))
            {
                case MeasureSpecMode.AtMost:
                case MeasureSpecMode.Exactly:
                    return MeasureSpec.GetSize(measureSpec);
                default:
                    return size;
            }
        }

        public static int ResolveSize(int size, int measureSpec)
        {
            int specSize = MeasureSpec.GetSize(measureSpec);
            switch (MeasureSpec.GetMode(measureSpec))
            {
                case MeasureSpecMode.AtMost:
                    return Math.Min(size, specSize);
                case MeasureSpecMode.Exactly:
                    return specSize;
                default:
                    return size;
            }
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
            measuredDimensionSet = true;
        }

        /// <summary>Places the view; calls OnSizeChanged when its size changed, then OnLayout.</summary>
        public void Layout(int l, int t, int r, int b)
        {
            int oldWidth = Width;
            int oldHeight = Height;
            bool changed = l != Left || t != Top || r != Right || b != Bottom;
            Left = l;
            Top = t;
            Right = r;
            Bottom = b;
            if (Width != oldWidth || Height != oldHeight)
            {
                OnSizeChanged(Width, Height, oldWidth, oldHeight);
                DrawRequested = true;
            }
            // OnLayout runs on every call here, where Android calls it only when the frame changed
            // or a layout was requested.
            OnLayout(changed, l, t, r, b);
            LayoutRequested = false;
        }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        /// <summary>The view's top-left corner on the screen.</summary>
        public void GetLocationOnScreen(int[] location)
        {
            int x = Left;
            int y = Top;
            IViewParent parent = Parent;
            while (parent is View view)
            {
                x += view.Left - (view is IScrollContainer scroll ? scroll.ScrollXOffset : 0);
                y += view.Top - (view is IScrollContainer scroll2 ? scroll2.ScrollYOffset : 0);
                parent = view.Parent;
            }
            if (parent is ViewRoot root)
            {
                x += root.Left;
                y += root.Top;
            }
            location[0] = x;
            location[1] = y;
        }

        public void GetLocationInWindow(int[] location)
        {
            GetLocationOnScreen(location);
        }

        public override string ToString()
        {
            string name = Android.Content.Res.AppResources.NameOf(Id);
            return GetType().Name + (name != null ? "#" + name : "");
        }

        // ---- nested types ----

        /// <summary>Packs a size and a mode into one int.</summary>
        public static class MeasureSpec
        {
            private const int ModeMask = unchecked((int)0xC0000000);

            public static int MakeMeasureSpec(int size, MeasureSpecMode mode)
            {
                return (size & ~ModeMask) | ((int)mode & ModeMask);
            }

            public static MeasureSpecMode GetMode(int measureSpec)
            {
                return (MeasureSpecMode)(measureSpec & ModeMask);
            }

            public static int GetSize(int measureSpec)
            {
                return measureSpec & ~ModeMask;
            }
        }

        /// <summary>Receives clicks.</summary>
        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        /// <summary>Receives touches before the view does.</summary>
        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        /// <summary>Receives long clicks.</summary>
        public interface IOnLongClickListener
        {
            bool OnLongClick(View v);
        }

        /// <summary>Argument of the Touch event.</summary>
        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }

        /// <summary>Argument of the LongClick event.</summary>
        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }

        /// <summary>Argument of the FocusChange event.</summary>
        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }

        /// <summary>Argument of the ScrollChange event.</summary>
        public class ScrollChangeEventArgs : EventArgs
        {
            public ScrollChangeEventArgs(View v, int scrollX, int scrollY, int oldScrollX, int oldScrollY)
            {
                V = v;
                ScrollX = scrollX;
                ScrollY = scrollY;
                OldScrollX = oldScrollX;
                OldScrollY = oldScrollY;
            }

            public View V { get; }

            public int ScrollX { get; }

            public int ScrollY { get; }

            public int OldScrollX { get; }

            public int OldScrollY { get; }
        }

        /// <summary>Argument of the CapturedPointer event.</summary>
        public class CapturedPointerEventArgs : EventArgs
        {
            public CapturedPointerEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }
    }

    /// <summary>
    /// A view that scrolls its content (ScrollView); used to place children on the screen.
    /// </summary>
    internal interface IScrollContainer
    {
        int ScrollXOffset { get; }

        int ScrollYOffset { get; }
    }

    /// <summary>
    /// Whether a view shows.
    /// </summary>
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    /// <summary>
    /// Modes of a measure spec.
    /// </summary>
    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 1073741824,
        AtMost = -2147483648
    }

    /// <summary>
    /// The parent of a view: a ViewGroup, or the window's root.
    /// </summary>
    public interface IViewParent
    {
        IViewParent Parent { get; }

        void RequestLayout();
    }

    /// <summary>
    /// The parent of a window's content view (activity or dialog): its size is the screen's.
    /// </summary>
    internal sealed class ViewRoot : IViewParent
    {
        public ViewRoot(object owner)
        {
            Owner = owner;
        }

        public object Owner { get; }

        public int Left { get; set; }

        public int Top { get; set; }

        public IViewParent Parent
        {
            get { return null; }
        }

        public void RequestLayout()
        {
        }
    }
}
