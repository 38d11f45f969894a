// Stand-in for AndroidX RecyclerView (AndroidX.RecyclerView.Widget).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    /// <summary>
    /// A list whose rows the adapter creates and binds. With both an adapter and a layout manager
    /// set, every item (0..ItemCount-1) gets a holder from OnCreateViewHolder, is bound with
    /// OnBindViewHolder and its ItemView becomes a child, in order. Notify* calls bind again,
    /// reusing the holders of the same view type.
    /// </summary>
    public class RecyclerView : ViewGroup
    {
        public const int NoPosition = -1;
        public const long NoId = -1;

        private Adapter adapter;
        private LayoutManager layoutManager;
        private readonly List<ViewHolder> holders = new List<ViewHolder>();

        public RecyclerView(Context context)
            : base(context)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        public Adapter GetAdapter()
        {
            return adapter;
        }

        public virtual void SetAdapter(Adapter adapter)
        {
            this.adapter?.Detach(this);
            this.adapter = adapter;
            adapter?.Attach(this);
            foreach (ViewHolder holder in holders)
            {
                holder.Unbind();
            }
            holders.Clear();
            Populate();
        }

        public LayoutManager GetLayoutManager()
        {
            return layoutManager;
        }

        public virtual void SetLayoutManager(LayoutManager layout)
        {
            layoutManager = layout;
            Populate();
        }

        public bool HasFixedSize { get; private set; }

        public void SetHasFixedSize(bool hasFixedSize)
        {
            HasFixedSize = hasFixedSize;
        }

        public ViewHolder FindViewHolderForAdapterPosition(int position)
        {
            // Any bound position gives its holder here, since every item has one; RecyclerView
            // gives null for an item that is not laid out.
            return position >= 0 && position < holders.Count ? holders[position] : null;
        }

        public int GetChildAdapterPosition(View child)
        {
            return holders.FindIndex(h => h.ItemView == child);
        }

        /// <summary>
        /// Creates or rebinds one holder per item and makes their item views the children.
        /// </summary>
        internal void Populate()
        {
            if (adapter == null || layoutManager == null)
            {
                RemoveAllViews();
                return;
            }
            // This stub creates and binds a holder for every item at once, while RecyclerView
            // binds only the rows that fit on screen and recycles holders as they scroll.
            int count = adapter.ItemCount;
            List<ViewHolder> rows = new List<ViewHolder>(count);
            for (int position = 0; position < count; position++)
            {
                int viewType = adapter.GetItemViewType(position);
                ViewHolder holder = position < holders.Count && holders[position].ItemViewType == viewType ? holders[position] : null;
                if (holder == null)
                {
                    holder = adapter.OnCreateViewHolder(this, viewType);
                    if (holder == null)
                    {
                        throw new InvalidOperationException("OnCreateViewHolder returned null");
                    }
                    holder.ItemViewType = viewType;
                }
                holder.Bind(position, adapter.HasStableIds ? adapter.GetItemId(position) : NoId);
                adapter.OnBindViewHolder(holder, position);
                rows.Add(holder);
            }
            foreach (ViewHolder old in holders)
            {
                if (!rows.Contains(old))
                {
                    old.Unbind();
                }
            }
            holders.Clear();
            holders.AddRange(rows);
            RemoveAllViews();
            foreach (ViewHolder holder in holders)
            {
                AddView(holder.ItemView);
            }
        }

        /// <summary>
        /// Creates the rows' holders and binds data to them.
        /// </summary>
        public abstract class Adapter : Java.Lang.Object
        {
            private readonly List<RecyclerView> attached = new List<RecyclerView>();

            public abstract int ItemCount { get; }

            public bool HasStableIds { get; set; }

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public virtual long GetItemId(int position)
            {
                return NoId;
            }

            public virtual int GetItemViewType(int position)
            {
                return 0;
            }

            public void NotifyDataSetChanged()
            {
                Refresh();
            }

            public void NotifyItemChanged(int position)
            {
                // Each notify method rebinds all rows in this stub and ignores the positions;
                // RecyclerView updates only the named items and animates the change.
                Refresh();
            }

            public void NotifyItemInserted(int position)
            {
                Refresh();
            }

            public void NotifyItemRemoved(int position)
            {
                Refresh();
            }

            public void NotifyItemRangeChanged(int positionStart, int itemCount)
            {
                Refresh();
            }

            internal void Attach(RecyclerView view)
            {
                attached.Add(view);
            }

            internal void Detach(RecyclerView view)
            {
                attached.Remove(view);
            }

            private void Refresh()
            {
                foreach (RecyclerView view in attached.ToArray())
                {
                    view.Populate();
                }
            }
        }

        /// <summary>
        /// Holds one row's view and its position in the adapter.
        /// </summary>
        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView ?? throw new ArgumentException("itemView may not be null");
            }

            public View ItemView { get; }

            public int ItemViewType { get; internal set; }

            public long ItemId { get; private set; } = NoId;

            public int AdapterPosition { get; private set; } = NoPosition;

            public int BindingAdapterPosition
            {
                get { return AdapterPosition; }
            }

            /// <summary>
            /// Always equal to AdapterPosition here; in RecyclerView the layout and adapter
            /// positions can differ while updates are pending.
            /// </summary>
            public int LayoutPosition
            {
                get { return AdapterPosition; }
            }

            internal void Bind(int position, long itemId)
            {
                AdapterPosition = position;
                ItemId = itemId;
            }

            internal void Unbind()
            {
                AdapterPosition = NoPosition;
            }
        }

        /// <summary>
        /// Places the rows; the stand-in's rows are the children in adapter order.
        /// </summary>
        public abstract class LayoutManager : Java.Lang.Object
        {
        }
    }

    /// <summary>
    /// Rows one under the other (or side by side with Horizontal).
    /// </summary>
    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context)
            : this(context, Vertical, false)
        {
        }

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            // Orientation and ReverseLayout are only stored, and the children stay in adapter
            // order, whereas LinearLayoutManager lays rows out side by side or reversed.
            Orientation = orientation;
            ReverseLayout = reverseLayout;
        }

        public int Orientation { get; set; }

        public bool ReverseLayout { get; set; }
    }
}
