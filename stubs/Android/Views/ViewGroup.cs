// Stand-in for the Android platform: Android.Views.ViewGroup and its layout parameters.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    /// <summary>
    /// A view holding child views. Without a subclass it stacks its children at its top-left
    /// corner, each as large as it measures (as a FrameLayout does).
    /// </summary>
    public class ViewGroup : View, IViewParent
    {
        private readonly List<View> children = new List<View>();

        public ViewGroup(Context context)
            : base(context)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        IViewParent IViewParent.Parent
        {
            get { return Parent; }
        }

        public int ChildCount
        {
            get { return children.Count; }
        }

        public View GetChildAt(int index)
        {
            return index >= 0 && index < children.Count ? children[index] : null;
        }

        public int IndexOfChild(View child)
        {
            return children.IndexOf(child);
        }

        public virtual void AddView(View child)
        {
            AddView(child, -1);
        }

        public virtual void AddView(View child, int index)
        {
            ViewGroup.LayoutParams parameters = child.LayoutParameters;
            if (parameters == null)
            {
                parameters = GenerateDefaultLayoutParams();
            }
            AddView(child, index, parameters);
        }

        public virtual void AddView(View child, int width, int height)
        {
            ViewGroup.LayoutParams parameters = GenerateDefaultLayoutParams();
            parameters.Width = width;
            parameters.Height = height;
            AddView(child, -1, parameters);
        }

        public virtual void AddView(View child, ViewGroup.LayoutParams @params)
        {
            AddView(child, -1, @params);
        }

        public virtual void AddView(View child, int index, ViewGroup.LayoutParams @params)
        {
            if (child == null)
            {
                throw new ArgumentNullException(nameof(child), "Cannot add a null child view to a ViewGroup");
            }
            // Android reports a null child with IllegalArgumentException and a child that already
            // has a parent with IllegalStateException, but this stub throws the .NET
            // ArgumentNullException and InvalidOperationException instead.
            if (child.Parent != null)
            {
                throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            }
            if (!CheckLayoutParams(@params))
            {
                @params = GenerateLayoutParams(@params);
            }
            child.LayoutParameters = @params;
            // This stub appends a child when the index is above the child count, whereas Android
            // throws IndexOutOfBoundsException for such an index; both append only on a negative
            // index.
            if (index < 0 || index > children.Count)
            {
                children.Add(child);
            }
            else
            {
                children.Insert(index, child);
            }
            child.Parent = this;
            child.LayoutRequested = true;
            child.DrawRequested = true;
            if (IsAttachedToWindow)
            {
                child.DispatchAttachedToWindow();
            }
            RequestLayout();
        }

        public virtual void RemoveView(View view)
        {
            if (view != null && children.Remove(view))
            {
                if (view.IsAttachedToWindow)
                {
                    view.DispatchDetachedFromWindow();
                }
                view.Parent = null;
                RequestLayout();
            }
        }

        public virtual void RemoveViewAt(int index)
        {
            RemoveView(GetChildAt(index));
        }

        public virtual void RemoveAllViews()
        {
            foreach (View child in children)
            {
                if (child.IsAttachedToWindow)
                {
                    child.DispatchDetachedFromWindow();
                }
                child.Parent = null;
            }
            children.Clear();
            RequestLayout();
        }

        /// <summary>The group is attached first and its children after it; detached in the reverse order.</summary>
        internal override void DispatchAttachedToWindow()
        {
            base.DispatchAttachedToWindow();
            foreach (View child in children.ToArray())
            {
                child.DispatchAttachedToWindow();
            }
        }

        internal override void DispatchDetachedFromWindow()
        {
            foreach (View child in children.ToArray())
            {
                child.DispatchDetachedFromWindow();
            }
            base.DispatchDetachedFromWindow();
        }

        internal override View FindViewTraversal(int id)
        {
            if (id == Id)
            {
                return this;
            }
            foreach (View child in children)
            {
                View found = child.FindViewTraversal(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        internal override View FindViewWithTagTraversal(Java.Lang.Object tag)
        {
            View self = base.FindViewWithTagTraversal(tag);
            if (self != null)
            {
                return self;
            }
            foreach (View child in children)
            {
                View found = child.FindViewWithTagTraversal(tag);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        internal IReadOnlyList<View> Children
        {
            get { return children; }
        }

        protected virtual ViewGroup.LayoutParams GenerateDefaultLayoutParams()
        {
            return new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        }

        public virtual ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            // Android's base ViewGroup builds a plain LayoutParams from the attributes, but this
            // stub builds MarginLayoutParams, so margins given in XML reach every group.
            return new MarginLayoutParams(Context, attrs);
        }

        protected virtual ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p)
        {
            return p;
        }

        protected virtual bool CheckLayoutParams(ViewGroup.LayoutParams p)
        {
            return p != null;
        }

        // ---- measure and layout ----

        /// <summary>Android's rule for the spec a child gets from its parent's spec and its own size.</summary>
        public static int GetChildMeasureSpec(int spec, int padding, int childDimension)
        {
            MeasureSpecMode specMode = MeasureSpec.GetMode(spec);
            int size = Math.Max(0, MeasureSpec.GetSize(spec) - padding);
            if (childDimension >= 0)
            {
                return MeasureSpec.MakeMeasureSpec(childDimension, MeasureSpecMode.Exactly);
            }
            // Under an Unspecified parent spec this stub always gives size 0 for both MatchParent
            // and WrapContent, while Android passes the parent's remaining size there except for
            // apps that target older SDK levels.
            if (childDimension == LayoutParams.MatchParent)
            {
                return specMode == MeasureSpecMode.Unspecified
                    ? MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified)
                    : MeasureSpec.MakeMeasureSpec(size, specMode);
            }
            return specMode == MeasureSpecMode.Unspecified
                ? MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified)
                : MeasureSpec.MakeMeasureSpec(size, MeasureSpecMode.AtMost);
        }

        protected virtual void MeasureChild(View child, int parentWidthMeasureSpec, int parentHeightMeasureSpec)
        {
            ViewGroup.LayoutParams lp = child.LayoutParameters ?? GenerateDefaultLayoutParams();
            child.Measure(
                GetChildMeasureSpec(parentWidthMeasureSpec, PaddingLeft + PaddingRight, lp.Width),
                GetChildMeasureSpec(parentHeightMeasureSpec, PaddingTop + PaddingBottom, lp.Height));
        }

        protected virtual void MeasureChildWithMargins(View child, int parentWidthMeasureSpec, int widthUsed, int parentHeightMeasureSpec, int heightUsed)
        {
            ViewGroup.LayoutParams lp = child.LayoutParameters ?? GenerateDefaultLayoutParams();
            // Android casts the child's parameters to MarginLayoutParams and throws if they are of
            // another type, while this stub counts missing margins as zero.
            var margins = lp as MarginLayoutParams;
            int horizontal = PaddingLeft + PaddingRight + (margins?.LeftMargin ?? 0) + (margins?.RightMargin ?? 0) + widthUsed;
            int vertical = PaddingTop + PaddingBottom + (margins?.TopMargin ?? 0) + (margins?.BottomMargin ?? 0) + heightUsed;
            child.Measure(
                GetChildMeasureSpec(parentWidthMeasureSpec, horizontal, lp.Width),
                GetChildMeasureSpec(parentHeightMeasureSpec, vertical, lp.Height));
        }

        /// <summary>As large as the largest child (within what the parent allows).</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int maxWidth = 0;
            int maxHeight = 0;
            foreach (View child in children)
            {
                if (child.Visibility == ViewStates.Gone)
                {
                    continue;
                }
                MeasureChildWithMargins(child, widthMeasureSpec, 0, heightMeasureSpec, 0);
                var margins = child.LayoutParameters as MarginLayoutParams;
                maxWidth = Math.Max(maxWidth, child.MeasuredWidth + (margins?.LeftMargin ?? 0) + (margins?.RightMargin ?? 0));
                maxHeight = Math.Max(maxHeight, child.MeasuredHeight + (margins?.TopMargin ?? 0) + (margins?.BottomMargin ?? 0));
            }
            maxWidth = Math.Max(maxWidth + PaddingLeft + PaddingRight, SuggestedMinimumWidth);
            maxHeight = Math.Max(maxHeight + PaddingTop + PaddingBottom, SuggestedMinimumHeight);
            SetMeasuredDimension(ResolveSize(maxWidth, widthMeasureSpec), ResolveSize(maxHeight, heightMeasureSpec));
        }

        /// <summary>Places every child at the top-left corner inside the padding and its margins.</summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            foreach (View child in children)
            {
                if (child.Visibility == ViewStates.Gone)
                {
                    continue;
                }
                var margins = child.LayoutParameters as MarginLayoutParams;
                int left = PaddingLeft + (margins?.LeftMargin ?? 0);
                int top = PaddingTop + (margins?.TopMargin ?? 0);
                child.Layout(left, top, left + child.MeasuredWidth, top + child.MeasuredHeight);
            }
        }

        /// <summary>
        /// The size of a view as given in a layout or in code (width or height).
        /// </summary>
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public LayoutParams(LayoutParams source)
            {
                Width = source.Width;
                Height = source.Height;
            }

            public LayoutParams(Context c, IAttributeSet attrs)
            {
                // Android throws when layout_width or layout_height is missing from the
                // attributes, while this stub falls back to WrapContent.
                Width = AttributeValues.Dimension(attrs, "layout_width", WrapContent);
                Height = AttributeValues.Dimension(attrs, "layout_height", WrapContent);
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        /// <summary>
        /// Layout parameters with margins.
        /// </summary>
        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height)
                : base(width, height)
            {
            }

            public MarginLayoutParams(LayoutParams source)
                : base(source)
            {
                if (source is MarginLayoutParams margins)
                {
                    SetMargins(margins.LeftMargin, margins.TopMargin, margins.RightMargin, margins.BottomMargin);
                }
            }

            public MarginLayoutParams(MarginLayoutParams source)
                : this((LayoutParams)source)
            {
            }

            public MarginLayoutParams(Context c, IAttributeSet attrs)
                : base(c, attrs)
            {
                int all = AttributeValues.Dimension(attrs, "layout_margin", 0);
                int horizontal = AttributeValues.Dimension(attrs, "layout_marginHorizontal", all);
                int vertical = AttributeValues.Dimension(attrs, "layout_marginVertical", all);
                LeftMargin = AttributeValues.Dimension(attrs, "layout_marginLeft", AttributeValues.Dimension(attrs, "layout_marginStart", horizontal));
                RightMargin = AttributeValues.Dimension(attrs, "layout_marginRight", AttributeValues.Dimension(attrs, "layout_marginEnd", horizontal));
                TopMargin = AttributeValues.Dimension(attrs, "layout_marginTop", vertical);
                BottomMargin = AttributeValues.Dimension(attrs, "layout_marginBottom", vertical);
            }

            public int LeftMargin { get; set; }

            public int TopMargin { get; set; }

            public int RightMargin { get; set; }

            public int BottomMargin { get; set; }

            public int MarginStart
            {
                // MarginStart and MarginEnd are plain aliases of LeftMargin and RightMargin in
                // this stub, while Android stores start and end separately and resolves them by
                // layout direction, so they differ in right-to-left layouts.
                get { return LeftMargin; }
                set { LeftMargin = value; }
            }

            public int MarginEnd
            {
                get { return RightMargin; }
                set { RightMargin = value; }
            }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }

    /// <summary>
    /// Adds and removes views.
    /// </summary>
    public interface IViewManager
    {
        void AddView(View view, ViewGroup.LayoutParams @params);

        void RemoveView(View view);
    }
}
