// Stand-in for the Android platform: Android.Widget adapters (IAdapter, IListAdapter,
// ISpinnerAdapter, BaseAdapter, BaseAdapter<T>, ArrayAdapter<T>).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Hands an AdapterView its items and the views of its rows.
    /// </summary>
    public interface IAdapter
    {
        int Count { get; }

        bool HasStableIds { get; }

        bool IsEmpty { get; }

        int ViewTypeCount { get; }

        Java.Lang.Object GetItem(int position);

        long GetItemId(int position);

        int GetItemViewType(int position);

        View GetView(int position, View convertView, ViewGroup parent);

        void RegisterDataSetObserver(DataSetObserver observer);

        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    /// <summary>
    /// An adapter for a ListView.
    /// </summary>
    public interface IListAdapter : IAdapter
    {
        bool AreAllItemsEnabled();

        bool IsEnabled(int position);
    }

    /// <summary>
    /// An adapter for a Spinner.
    /// </summary>
    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    /// <summary>
    /// Common base of adapters; NotifyDataSetChanged tells the views showing it.
    /// </summary>
    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        private readonly List<DataSetObserver> observers = new List<DataSetObserver>();

        public abstract int Count { get; }

        public virtual bool HasStableIds
        {
            get { return false; }
        }

        public virtual bool IsEmpty
        {
            get { return Count == 0; }
        }

        public virtual int ViewTypeCount
        {
            get { return 1; }
        }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public virtual int GetItemViewType(int position)
        {
            return 0;
        }

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            return GetView(position, convertView, parent);
        }

        public virtual bool AreAllItemsEnabled()
        {
            return true;
        }

        public virtual bool IsEnabled(int position)
        {
            return true;
        }

        public void RegisterDataSetObserver(DataSetObserver observer)
        {
            observers.Add(observer);
        }

        public void UnregisterDataSetObserver(DataSetObserver observer)
        {
            observers.Remove(observer);
        }

        public void NotifyDataSetChanged()
        {
            foreach (DataSetObserver observer in observers.ToList())
            {
                observer.OnChanged();
            }
        }

        public void NotifyDataSetInvalidated()
        {
            foreach (DataSetObserver observer in observers.ToList())
            {
                observer.OnInvalidated();
            }
        }
    }

    /// <summary>
    /// An adapter over items of type T.
    /// </summary>
    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position)
        {
            return Java.Lang.Object.FromValue(this[position]);
        }
    }

    /// <summary>
    /// An adapter over a list, each row a TextView showing the item's text.
    /// </summary>
    public class ArrayAdapter<T> : BaseAdapter<T>
    {
        private readonly Context context;
        private readonly List<T> items;
        private readonly int resource;
        private readonly int textViewResourceId;

        public ArrayAdapter(Context context, int resource)
            : this(context, resource, 0, new List<T>())
        {
        }

        public ArrayAdapter(Context context, int resource, IList<T> objects)
            : this(context, resource, 0, objects)
        {
        }

        public ArrayAdapter(Context context, int resource, T[] objects)
            : this(context, resource, 0, objects)
        {
        }

        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects)
        {
            this.context = context;
            this.resource = resource;
            this.textViewResourceId = textViewResourceId;
            items = new List<T>(objects ?? new T[0]);
        }

        public Context Context
        {
            get { return context; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override T this[int position]
        {
            get { return items[position]; }
        }

        public new T GetItem(int position)
        {
            return items[position];
        }

        public int GetPosition(T item)
        {
            return items.IndexOf(item);
        }

        public void Add(T item)
        {
            items.Add(item);
            NotifyDataSetChanged();
        }

        public void AddAll(ICollection<T> collection)
        {
            items.AddRange(collection);
            NotifyDataSetChanged();
        }

        public void Insert(T item, int index)
        {
            items.Insert(index, item);
            NotifyDataSetChanged();
        }

        public void Remove(T item)
        {
            items.Remove(item);
            NotifyDataSetChanged();
        }

        public void Clear()
        {
            items.Clear();
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Empty in this stub: Android's ArrayAdapter builds its drop-down rows from this layout,
        /// but here drop-down rows come from GetView with the main resource.
        /// </summary>
        public void SetDropDownViewResource(int resource)
        {
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// convertView is ignored and a new row is made on every call, while Android's ArrayAdapter
        /// reuses a non-null convertView.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            TextView text;
            if (resource == 0 || Android.Content.Res.AppResources.KindOf(resource) != "layout")
            {
                text = new TextView(context);
            }
            else
            {
                View row = LayoutInflater.From(context).Inflate(resource, parent, false);
                text = textViewResourceId != 0 ? row.FindViewById<TextView>(textViewResourceId) : row as TextView;
                if (text == null)
                {
                    throw new InvalidOperationException("ArrayAdapter requires the resource ID to be a TextView");
                }
                text.Text = items[position]?.ToString() ?? "";
                return row;
            }
            text.Text = items[position]?.ToString() ?? "";
            return text;
        }
    }
}

namespace Android.Database
{
    /// <summary>
    /// Told when an adapter's data changes.
    /// </summary>
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged()
        {
        }

        public virtual void OnInvalidated()
        {
        }
    }
}
