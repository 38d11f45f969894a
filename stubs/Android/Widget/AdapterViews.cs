// Stand-in for the Android platform: Android.Widget AdapterView, ListView and Spinner, whose
// rows are made by their adapter.
using System;
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// A view whose children are the rows its adapter makes.
    /// </summary>
    public abstract class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;

        protected AdapterView(Context context)
            : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        internal abstract IAdapter RawAdapter { get; }

        public int Count
        {
            get { return RawAdapter?.Count ?? 0; }
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public event EventHandler<NothingSelectedEventArgs> NothingSelected;

        public Java.Lang.Object GetItemAtPosition(int position)
        {
            IAdapter adapter = RawAdapter;
            return adapter == null || position < 0 ? null : adapter.GetItem(position);
        }

        public long GetItemIdAtPosition(int position)
        {
            IAdapter adapter = RawAdapter;
            return adapter == null || position < 0 ? long.MinValue : adapter.GetItemId(position);
        }

        /// <summary>Raises ItemClick for a row, as a tap on it does.</summary>
        public virtual bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null)
            {
                return false;
            }
            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        internal void RaiseItemSelected(View view, int position, long id)
        {
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, position, id));
        }

        internal void RaiseNothingSelected()
        {
            NothingSelected?.Invoke(this, new NothingSelectedEventArgs(this));
        }

        /// <summary>Rebuilds the rows from the adapter.</summary>
        internal virtual void Populate()
        {
            // Every row is made here at once with a null convertView and rebuilt on each data
            // change, while Android's ListView makes only the rows on screen and reuses
            // scrolled-off views through convertView.
            RemoveAllViews();
            IAdapter adapter = RawAdapter;
            if (adapter == null)
            {
                return;
            }
            for (int i = 0; i < adapter.Count; i++)
            {
                View row = adapter.GetView(i, null, this);
                if (row != null)
                {
                    AddView(row);
                }
            }
        }

        /// <summary>Tells the view its adapter's data changed.</summary>
        internal sealed class Observer : DataSetObserver
        {
            private readonly AdapterView owner;

            public Observer(AdapterView owner)
            {
                this.owner = owner;
            }

            public override void OnChanged()
            {
                owner.Populate();
            }

            public override void OnInvalidated()
            {
                owner.Populate();
            }
        }

        /// <summary>Argument of ItemClick.</summary>
        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }

        /// <summary>Argument of ItemSelected.</summary>
        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }

        /// <summary>Argument of NothingSelected.</summary>
        public class NothingSelectedEventArgs : EventArgs
        {
            public NothingSelectedEventArgs(AdapterView parent)
            {
                Parent = parent;
            }

            public AdapterView Parent { get; }
        }
    }

    /// <summary>
    /// An AdapterView with an adapter of type T.
    /// </summary>
    public abstract class AdapterView<T> : AdapterView
        where T : class, IAdapter
    {
        private T adapter;
        private Observer observer;

        protected AdapterView(Context context)
            : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public virtual T Adapter
        {
            get { return adapter; }
            set
            {
                if (adapter != null && observer != null)
                {
                    adapter.UnregisterDataSetObserver(observer);
                }
                adapter = value;
                if (adapter != null)
                {
                    observer = observer ?? new Observer(this);
                    adapter.RegisterDataSetObserver(observer);
                }
                OnAdapterChanged();
            }
        }

        internal override IAdapter RawAdapter
        {
            get { return adapter; }
        }

        internal virtual void OnAdapterChanged()
        {
            Populate();
        }
    }

    /// <summary>
    /// A vertical list of the rows its adapter makes; a tap on a row raises ItemClick.
    /// </summary>
    public class ListView : AdapterView<IListAdapter>
    {
        private int checkedPosition = InvalidPosition;

        public ListView(Context context)
            : base(context)
        {
        }

        public ListView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            string entries = AttributeValues.Get(attrs, "entries");
            if (entries != null && entries.StartsWith("@array/", StringComparison.Ordinal))
            {
                string[] items = Android.Content.Res.AppResources.GetStringArray(entries.Substring("@array/".Length));
                if (items != null)
                {
                    Adapter = new ArrayAdapter<string>(context, Android.Resource.Layout.SimpleListItem1, items);
                }
            }
        }

        public bool FastScrollEnabled { get; set; }

        public ChoiceMode ChoiceMode { get; set; }

        public int DividerHeight { get; set; }

        public int CheckedItemPosition
        {
            get { return checkedPosition; }
        }

        /// <summary>
        /// Unlike Android, ChoiceMode is ignored here and at most one position is ever checked:
        /// Android ignores SetItemChecked when the mode is None and keeps a set of checked
        /// positions in Multiple mode.
        /// </summary>
        public void SetItemChecked(int position, bool value)
        {
            if (value)
            {
                checkedPosition = position;
            }
            else if (checkedPosition == position)
            {
                checkedPosition = InvalidPosition;
            }
        }

        public bool IsItemChecked(int position)
        {
            return checkedPosition == position;
        }

        /// <summary>
        /// Empty in this stub, so nothing is selected or scrolled, unlike Android's ListView, which
        /// moves the list to that position.
        /// </summary>
        public void SetSelection(int position)
        {
        }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            return new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, AttributeValues.Dimension(attrs, "layout_height", ViewGroup.LayoutParams.WrapContent));
        }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
        {
            return new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int total = 0;
            int childWidth = MeasureSpec.MakeMeasureSpec(Math.Max(0, MeasureSpec.GetSize(widthMeasureSpec) - PaddingLeft - PaddingRight), MeasureSpecMode.Exactly);
            for (int i = 0; i < ChildCount; i++)
            {
                View child = GetChildAt(i);
                if (child.Visibility == ViewStates.Gone)
                {
                    continue;
                }
                int height = child.LayoutParameters?.Height ?? ViewGroup.LayoutParams.WrapContent;
                child.Measure(childWidth, height >= 0
                    ? MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly)
                    : MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
                total += child.MeasuredHeight + DividerHeight;
            }
            SetMeasuredDimension(GetDefaultSize(SuggestedMinimumWidth, widthMeasureSpec), ResolveSize(total + PaddingTop + PaddingBottom, heightMeasureSpec));
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            int y = PaddingTop;
            for (int i = 0; i < ChildCount; i++)
            {
                View child = GetChildAt(i);
                if (child.Visibility == ViewStates.Gone)
                {
                    continue;
                }
                child.Layout(PaddingLeft, y, PaddingLeft + child.MeasuredWidth, y + child.MeasuredHeight);
                y += child.MeasuredHeight + DividerHeight;
            }
        }

        /// <summary>A tap that no row took clicks the row under it.</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            // Only an Up event inside a row's vertical bounds clicks that row; there is no
            // scrolling, long press or pressed state as on Android.
            if (e.ActionMasked == MotionEventActions.Up && Enabled)
            {
                for (int i = 0; i < ChildCount; i++)
                {
                    View child = GetChildAt(i);
                    if (e.GetY() >= child.Top && e.GetY() < child.Bottom)
                    {
                        IListAdapter adapter = Adapter;
                        if (adapter == null || adapter.IsEnabled(i))
                        {
                            PerformItemClick(child, i, adapter?.GetItemId(i) ?? i);
                        }
                        break;
                    }
                }
            }
            return Enabled;
        }
    }

    /// <summary>
    /// Choice modes of a ListView.
    /// </summary>
    public enum ChoiceMode
    {
        None = 0,
        Single = 1,
        Multiple = 2
    }

    /// <summary>
    /// Shows the selected item of its adapter; picking an item raises ItemSelected (posted, after
    /// layout, as on Android; also for the first item when the adapter is set).
    /// </summary>
    public class Spinner : AdapterView<ISpinnerAdapter>
    {
        private int selected = InvalidPosition;
        private int reported = InvalidPosition;
        private bool reportPending;

        public Spinner(Context context)
            : base(context)
        {
        }

        public Spinner(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            string entries = AttributeValues.Get(attrs, "entries");
            if (entries != null && entries.StartsWith("@array/", StringComparison.Ordinal))
            {
                string[] items = Android.Content.Res.AppResources.GetStringArray(entries.Substring("@array/".Length));
                if (items != null)
                {
                    Adapter = new ArrayAdapter<string>(context, Android.Resource.Layout.SimpleSpinnerItem, items);
                }
            }
        }

        public int SelectedItemPosition
        {
            get { return selected; }
        }

        public Java.Lang.Object SelectedItem
        {
            get { return selected < 0 ? null : GetItemAtPosition(selected); }
        }

        public long SelectedItemId
        {
            get { return selected < 0 ? long.MinValue : GetItemIdAtPosition(selected); }
        }

        public View SelectedView
        {
            get { return ChildCount > 0 ? GetChildAt(0) : null; }
        }

        public string Prompt { get; set; }

        /// <summary>
        /// A new adapter keeps the old selection clamped to the new count (selection 3 becomes 1
        /// with a two-item adapter and stays 3 with a five-item one), while Android's Spinner moves
        /// to position 0 whenever a non-empty adapter is set.
        /// </summary>
        internal override void OnAdapterChanged()
        {
            int count = Adapter?.Count ?? 0;
            selected = count > 0 ? Math.Min(Math.Max(selected, 0), count - 1) : InvalidPosition;
            if (selected < 0)
            {
                reported = InvalidPosition;
            }
            Populate();
            ScheduleReport();
        }

        /// <summary>
        /// Only the selected row is built and no drop-down list ever opens, so GetDropDownView is
        /// never called here; on Android a tap opens a list built from it.
        /// </summary>
        internal override void Populate()
        {
            RemoveAllViews();
            ISpinnerAdapter adapter = Adapter;
            if (adapter != null && selected >= 0 && selected < adapter.Count)
            {
                View view = adapter.GetView(selected, null, this);
                if (view != null)
                {
                    AddView(view);
                }
            }
        }

        public void SetSelection(int position)
        {
            SetSelection(position, false);
        }

        public void SetSelection(int position, bool animate)
        {
            int count = Adapter?.Count ?? 0;
            if (position < 0 || position >= count)
            {
                return;
            }
            selected = position;
            Populate();
            ScheduleReport();
        }

        private void ScheduleReport()
        {
            if (reportPending)
            {
                return;
            }
            reportPending = true;
            UiThread.Post(() =>
            {
                reportPending = false;
                if (selected == reported)
                {
                    return;
                }
                reported = selected;
                if (selected >= 0)
                {
                    RaiseItemSelected(SelectedView, selected, GetItemIdAtPosition(selected));
                }
                else
                {
                    RaiseNothingSelected();
                }
            });
        }

        /// <summary>Stand-in only: the texts of the items the user can pick.</summary>
        public string[] ItemTexts
        {
            get
            {
                int count = Adapter?.Count ?? 0;
                var texts = new string[count];
                for (int i = 0; i < count; i++)
                {
                    texts[i] = GetItemAtPosition(i)?.ToString();
                }
                return texts;
            }
        }
    }
}
