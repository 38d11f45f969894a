// Stand-in for the Android platform: Android.Widget layouts (LinearLayout, FrameLayout,
// RelativeLayout, TableLayout, TableRow, ScrollView).
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Orientation of a LinearLayout.
    /// </summary>
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    /// <summary>
    /// Places its children one after another, down (vertical) or across (horizontal), sharing
    /// what is left among children with a weight.
    /// </summary>
    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context)
            : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            Orientation = AttributeValues.Get(attrs, "orientation") == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
        }

        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public Orientation Orientation { get; set; } = Orientation.Horizontal;

        public GravityFlags Gravity { get; set; }

        /// <summary>
        /// Gravity is only stored: OnLayout in this stub places children from the top-left corner,
        /// unlike Android, which aligns them by this gravity.
        /// </summary>
        public void SetGravity(GravityFlags gravity)
        {
            Gravity = gravity;
        }

        public float WeightSum { get; set; }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
        {
            return Orientation == Orientation.Vertical
                ? new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
                : new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            return new LayoutParams(Context, attrs);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            bool vertical = Orientation == Orientation.Vertical;
            int mainSpec = vertical ? heightMeasureSpec : widthMeasureSpec;
            int crossSpec = vertical ? widthMeasureSpec : heightMeasureSpec;
            int mainPadding = vertical ? PaddingTop + PaddingBottom : PaddingLeft + PaddingRight;
            int crossPadding = vertical ? PaddingLeft + PaddingRight : PaddingTop + PaddingBottom;
            int used = 0;
            int cross = 0;
            float totalWeight = 0;
            for (int i = 0; i < ChildCount; i++)
            {
                View child = GetChildAt(i);
                if (child.Visibility == ViewStates.Gone)
                {
                    continue;
                }
                var lp = child.LayoutParameters as LayoutParams;
                float weight = lp?.Weight ?? 0;
                int mainSize = vertical ? child.LayoutParameters.Height : child.LayoutParameters.Width;
                if (weight > 0)
                {
                    totalWeight += weight;
                    if (mainSize == 0 && MeasureSpec.GetMode(mainSpec) == MeasureSpecMode.Exactly)
                    {
                        continue;
                    }
                }
                if (vertical)
                {
                    MeasureChildWithMargins(child, widthMeasureSpec, 0, heightMeasureSpec, used);
                }
                else
                {
                    MeasureChildWithMargins(child, widthMeasureSpec, used, heightMeasureSpec, 0);
                }
                used += MainSize(child, vertical);
                cross = Math.Max(cross, CrossSize(child, vertical));
            }
            if (totalWeight > 0 && MeasureSpec.GetMode(mainSpec) == MeasureSpecMode.Exactly)
            {
                int available = MeasureSpec.GetSize(mainSpec) - mainPadding;
                int remaining = available - used;
                float weightSum = WeightSum > 0 ? WeightSum : totalWeight;
                used = 0;
                for (int i = 0; i < ChildCount; i++)
                {
                    View child = GetChildAt(i);
                    if (child.Visibility == ViewStates.Gone)
                    {
                        continue;
                    }
                    var lp = child.LayoutParameters as LayoutParams;
                    float weight = lp?.Weight ?? 0;
                    if (weight > 0)
                    {
                        int mainSize = vertical ? child.LayoutParameters.Height : child.LayoutParameters.Width;
                        int start = mainSize == 0 ? 0 : (vertical ? child.MeasuredHeight : child.MeasuredWidth);
                        int share = Math.Max(0, start + (int)(remaining * weight / weightSum));
                        int exact = MeasureSpec.MakeMeasureSpec(share, MeasureSpecMode.Exactly);
                        var margins = child.LayoutParameters as MarginLayoutParams;
                        if (vertical)
                        {
                            int childWidth = GetChildMeasureSpec(widthMeasureSpec, crossPadding + (margins?.LeftMargin ?? 0) + (margins?.RightMargin ?? 0), child.LayoutParameters.Width);
                            child.Measure(childWidth, exact);
                        }
                        else
                        {
                            int childHeight = GetChildMeasureSpec(heightMeasureSpec, crossPadding + (margins?.TopMargin ?? 0) + (margins?.BottomMargin ?? 0), child.LayoutParameters.Height);
                            child.Measure(exact, childHeight);
                        }
                        cross = Math.Max(cross, CrossSize(child, vertical));
                    }
                    used += MainSize(child, vertical);
                }
            }
            int mainTotal = ResolveSize(used + mainPadding, mainSpec);
            int crossTotal = ResolveSize(cross + crossPadding, crossSpec);
            if (vertical)
            {
                SetMeasuredDimension(Math.Max(crossTotal, SuggestedMinimumWidth), Math.Max(mainTotal, SuggestedMinimumHeight));
            }
            else
            {
                SetMeasuredDimension(Math.Max(mainTotal, SuggestedMinimumWidth), Math.Max(crossTotal, SuggestedMinimumHeight));
            }
        }

        private static int MainSize(View child, bool vertical)
        {
            var margins = child.LayoutParameters as MarginLayoutParams;
            return vertical
                ? child.MeasuredHeight + (margins?.TopMargin ?? 0) + (margins?.BottomMargin ?? 0)
                : child.MeasuredWidth + (margins?.LeftMargin ?? 0) + (margins?.RightMargin ?? 0);
        }

        private static int CrossSize(View child, bool vertical)
        {
            var margins = child.LayoutParameters as MarginLayoutParams;
            return vertical
                ? child.MeasuredWidth + (margins?.LeftMargin ?? 0) + (margins?.RightMargin ?? 0)
                : child.MeasuredHeight + (margins?.TopMargin ?? 0) + (margins?.BottomMargin ?? 0);
        }

        /// <summary>
        /// Each child's own Gravity in its LayoutParams is ignored here too, while Android honors a
        /// child's layout gravity across the cross axis.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            bool vertical = Orientation == Orientation.Vertical;
            int x = PaddingLeft;
            int y = PaddingTop;
            for (int i = 0; i < ChildCount; i++)
            {
                View child = GetChildAt(i);
                if (child.Visibility == ViewStates.Gone)
                {
                    continue;
                }
                var margins = child.LayoutParameters as MarginLayoutParams;
                int left = x + (margins?.LeftMargin ?? 0);
                int top = y + (margins?.TopMargin ?? 0);
                child.Layout(left, top, left + child.MeasuredWidth, top + child.MeasuredHeight);
                if (vertical)
                {
                    y = top + child.MeasuredHeight + (margins?.BottomMargin ?? 0);
                }
                else
                {
                    x = left + child.MeasuredWidth + (margins?.RightMargin ?? 0);
                }
            }
        }

        /// <summary>
        /// Layout parameters with a weight and a gravity.
        /// </summary>
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height)
                : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float weight)
                : base(width, height)
            {
                Weight = weight;
            }

            public LayoutParams(ViewGroup.LayoutParams source)
                : base(source)
            {
                if (source is LayoutParams linear)
                {
                    Weight = linear.Weight;
                    Gravity = linear.Gravity;
                }
            }

            /// <summary>
            /// Only layout_weight is read from the attributes here; Android also reads
            /// layout_gravity into Gravity.
            /// </summary>
            public LayoutParams(Context c, IAttributeSet attrs)
                : base(c, attrs)
            {
                float.TryParse(AttributeValues.Get(attrs, "layout_weight"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float weight);
                Weight = weight;
            }

            public float Weight { get; set; }

            public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
        }
    }

    /// <summary>
    /// Stacks its children at its top-left corner.
    /// </summary>
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context)
            : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
        {
            return new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
        }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            return new LayoutParams(Context, attrs);
        }

        /// <summary>Layout parameters of a FrameLayout child.</summary>
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height)
                : base(width, height)
            {
            }

            /// <summary>
            /// The layout_gravity attribute is not read in this stub, so Gravity keeps its default,
            /// whereas Android parses it.
            /// </summary>
            public LayoutParams(Context c, IAttributeSet attrs)
                : base(c, attrs)
            {
            }

            public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
        }
    }

    /// <summary>
    /// Places children relative to each other; here the rules "below" and "above" are kept and
    /// other children stack at the top-left corner.
    /// </summary>
    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context)
            : base(context)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            return new LayoutParams(Context, attrs);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            int bottom = 0;
            for (int i = 0; i < ChildCount; i++)
            {
                View child = GetChildAt(i);
                if (child.Visibility != ViewStates.Gone)
                {
                    bottom = Math.Max(bottom, TopOf(child) + child.MeasuredHeight);
                }
            }
            SetMeasuredDimension(MeasuredWidth, ResolveSize(Math.Max(MeasuredHeight, bottom + PaddingBottom), heightMeasureSpec));
        }

        private int TopOf(View child)
        {
            var lp = child.LayoutParameters as LayoutParams;
            int top = PaddingTop + (lp?.TopMargin ?? 0);
            if (lp != null && lp.Below != 0 && FindChildById(lp.Below) is View anchor && anchor != child)
            {
                var anchorMargins = anchor.LayoutParameters as MarginLayoutParams;
                top = TopOf(anchor) + anchor.MeasuredHeight + (anchorMargins?.BottomMargin ?? 0) + lp.TopMargin;
            }
            return top;
        }

        private View FindChildById(int id)
        {
            for (int i = 0; i < ChildCount; i++)
            {
                if (GetChildAt(i).Id == id)
                {
                    return GetChildAt(i);
                }
            }
            return null;
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            for (int i = 0; i < ChildCount; i++)
            {
                View child = GetChildAt(i);
                if (child.Visibility == ViewStates.Gone)
                {
                    continue;
                }
                var margins = child.LayoutParameters as MarginLayoutParams;
                int left = PaddingLeft + (margins?.LeftMargin ?? 0);
                int top = TopOf(child);
                child.Layout(left, top, left + child.MeasuredWidth, top + child.MeasuredHeight);
            }
        }

        /// <summary>Layout parameters with the "below" rule.</summary>
        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height)
                : base(width, height)
            {
            }

            public LayoutParams(Context c, IAttributeSet attrs)
                : base(c, attrs)
            {
                // Only layout_below is read here; Android also reads the other relative rules from
                // the attributes.
                Below = AttributeValues.Reference(attrs, "layout_below");
            }

            internal int Below { get; set; }

            /// <summary>
            /// Every rule other than Below is dropped in this stub; Android also applies Above,
            /// LeftOf, RightOf and the align rules.
            /// </summary>
            public void AddRule(LayoutRules verb, int subject)
            {
                if (verb == LayoutRules.Below)
                {
                    Below = subject;
                }
            }

            /// <summary>
            /// Rules without a subject, such as AlignParentBottom or CenterInParent, are ignored
            /// here, unlike in Android.
            /// </summary>
            public void AddRule(LayoutRules verb)
            {
            }
        }
    }

    /// <summary>
    /// Rules of RelativeLayout.LayoutParams.
    /// </summary>
    public enum LayoutRules
    {
        LeftOf = 0,
        RightOf = 1,
        Above = 2,
        Below = 3,
        AlignParentLeft = 9,
        AlignParentTop = 10,
        AlignParentRight = 11,
        AlignParentBottom = 12,
        CenterInParent = 13,
        CenterHorizontal = 14,
        CenterVertical = 15
    }

    /// <summary>
    /// Rows down the screen.
    /// </summary>
    public class TableLayout : LinearLayout
    {
        /// <summary>
        /// Rows are only stacked vertically here; Android's TableLayout also sizes columns so that
        /// they line up across rows.
        /// </summary>
        public TableLayout(Context context)
            : base(context)
        {
            Orientation = Orientation.Vertical;
        }

        public TableLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Orientation = Orientation.Vertical;
        }
    }

    /// <summary>
    /// Cells across a row of a table.
    /// </summary>
    public class TableRow : LinearLayout
    {
        /// <summary>
        /// Cells are laid out as a plain horizontal LinearLayout, without the shared column widths
        /// Android's TableRow gets from its table.
        /// </summary>
        public TableRow(Context context)
            : base(context)
        {
            Orientation = Orientation.Horizontal;
        }

        public TableRow(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Orientation = Orientation.Horizontal;
        }
    }

    /// <summary>
    /// Shows one child as tall as it likes and scrolls it vertically.
    /// </summary>
    public class ScrollView : FrameLayout, IScrollContainer
    {
        private float lastTouchY = float.NaN;

        public ScrollView(Context context)
            : base(context)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        protected ScrollView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public int ScrollX { get; private set; }

        public int ScrollY { get; private set; }

        int IScrollContainer.ScrollXOffset
        {
            get { return ScrollX; }
        }

        int IScrollContainer.ScrollYOffset
        {
            get { return ScrollY; }
        }

        /// <summary>
        /// FillViewport is stored, but the child is always measured with an unspecified height
        /// below, whereas Android stretches the child to the viewport height when it is set.
        /// </summary>
        public bool FillViewport { get; set; }

        public event EventHandler<ScrollChangeEventArgs> ScrollChange;

        protected override void MeasureChildWithMargins(View child, int parentWidthMeasureSpec, int widthUsed, int parentHeightMeasureSpec, int heightUsed)
        {
            var margins = child.LayoutParameters as MarginLayoutParams;
            int horizontal = PaddingLeft + PaddingRight + (margins?.LeftMargin ?? 0) + (margins?.RightMargin ?? 0) + widthUsed;
            child.Measure(
                GetChildMeasureSpec(parentWidthMeasureSpec, horizontal, child.LayoutParameters.Width),
                MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
        }

        /// <summary>
        /// Only y is clamped to the scrollable range in this stub; Android's ScrollView clamps x as
        /// well.
        /// </summary>
        public void ScrollTo(int x, int y)
        {
            View child = ChildCount > 0 ? GetChildAt(0) : null;
            int max = Math.Max(0, (child?.Height ?? 0) - (Height - PaddingTop - PaddingBottom));
            y = Math.Max(0, Math.Min(y, max));
            if (x == ScrollX && y == ScrollY)
            {
                return;
            }
            int oldX = ScrollX;
            int oldY = ScrollY;
            ScrollX = x;
            ScrollY = y;
            OnScrollChanged(x, y, oldX, oldY);
        }

        public void ScrollBy(int x, int y)
        {
            ScrollTo(ScrollX + x, ScrollY + y);
        }

        /// <summary>
        /// Jumps at once in this stub, unlike Android, which animates the scroll.
        /// </summary>
        public void SmoothScrollTo(int x, int y)
        {
            ScrollTo(x, y);
        }

        /// <summary>
        /// Jumps at once here, where Android scrolls smoothly and also moves focus to the top or
        /// bottom view.
        /// </summary>
        public bool FullScroll(FocusSearchDirection direction)
        {
            ScrollTo(0, direction == FocusSearchDirection.Up ? 0 : int.MaxValue);
            return true;
        }

        protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
            ScrollChange?.Invoke(this, new ScrollChangeEventArgs(this, l, t, oldl, oldt));
            ViewTreeObserver.DispatchOnScrollChanged();
        }

        /// <summary>A drag scrolls the content.</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    lastTouchY = e.GetY();
                    break;
                case MotionEventActions.Move:
                    if (!float.IsNaN(lastTouchY))
                    {
                        ScrollBy(0, (int)(lastTouchY - e.GetY()));
                    }
                    lastTouchY = e.GetY();
                    break;
                default:
                    lastTouchY = float.NaN;
                    break;
            }
            return true;
        }
    }

    /// <summary>
    /// Directions of FullScroll.
    /// </summary>
    public enum FocusSearchDirection
    {
        Up = 33,
        Down = 130
    }
}
