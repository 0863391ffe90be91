// Stand-in for Android.Widget adapters (BaseAdapter, ArrayAdapter) and their data-set observers.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Views;

namespace Android.Widget
{
	public interface IAdapter : IJavaObject
	{
		int Count { get; }
		Java.Lang.Object GetItem(int position);
		long GetItemId(int position);
		int GetItemViewType(int position);
		View GetView(int position, View convertView, ViewGroup parent);
		int ViewTypeCount { get; }
		bool HasStableIds { get; }
		bool IsEmpty { get; }
		void RegisterDataSetObserver(DataSetObserver observer);
		void UnregisterDataSetObserver(DataSetObserver observer);
	}

	public interface IListAdapter : IAdapter
	{
		bool AreAllItemsEnabled();
		bool IsEnabled(int position);
	}

	public interface ISpinnerAdapter : IAdapter
	{
		View GetDropDownView(int position, View convertView, ViewGroup parent);
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
	{
		private readonly List<DataSetObserver> _observers = new List<DataSetObserver>();

		protected BaseAdapter() { }
		protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem(int position);
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);
		public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
		public virtual int GetItemViewType(int position) => 0;
		public virtual int ViewTypeCount => 1;
		public virtual bool HasStableIds => false;
		public virtual bool IsEmpty => Count == 0;
		public virtual bool AreAllItemsEnabled() => true;
		public virtual bool IsEnabled(int position) => true;
		public virtual void RegisterDataSetObserver(DataSetObserver observer) => _observers.Add(observer);
		public virtual void UnregisterDataSetObserver(DataSetObserver observer) => _observers.Remove(observer);

		public virtual void NotifyDataSetChanged()
		{
			foreach (var o in _observers.ToArray())
				o.OnChanged();
		}

		public virtual void NotifyDataSetInvalidated()
		{
			foreach (var o in _observers.ToArray())
				o.OnInvalidated();
		}
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		protected BaseAdapter() { }
		protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public abstract T this[int position] { get; }

		public override Java.Lang.Object GetItem(int position) => this[position] as Java.Lang.Object ?? (this[position] == null ? null : new ItemWrapper(this[position]));
	}

	/// <summary>A managed item handed out where Java expects an object.</summary>
	internal sealed class ItemWrapper : Java.Lang.Object
	{
		public ItemWrapper(object item) { Item = item; }
		public object Item { get; }
		public override string ToString() => Item?.ToString();
	}

	/// <summary>Rows of a layout whose text view shows each item's ToString().</summary>
	public class ArrayAdapter : BaseAdapter, IFilterable
	{
		private readonly int _textViewResourceId;
		private int _dropDownResource;
		private readonly List<object> _items;
		private bool _notifyOnChange = true;

		public ArrayAdapter(Context context, int resource) : this(context, resource, 0, new List<object>()) { }
		public ArrayAdapter(Context context, int resource, int textViewResourceId) : this(context, resource, textViewResourceId, new List<object>()) { }
		public ArrayAdapter(Context context, int resource, System.Collections.IList objects) : this(context, resource, 0, objects) { }
		public ArrayAdapter(Context context, int resource, Java.Lang.Object[] objects) : this(context, resource, 0, objects) { }

		public ArrayAdapter(Context context, int resource, int textViewResourceId, System.Collections.IList objects)
		{
			Context = context;
			Resource = resource;
			_dropDownResource = resource;
			_textViewResourceId = textViewResourceId;
			_items = objects.Cast<object>().ToList();
			Source = objects;
		}

		protected ArrayAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		internal System.Collections.IList Source { get; }
		public Context Context { get; }
		internal int Resource { get; }
		protected List<object> Items => _items;
		public override int Count => _items.Count;
		public override Java.Lang.Object GetItem(int position) => Wrap(_items[position]);
		internal static Java.Lang.Object Wrap(object o) => o as Java.Lang.Object ?? (o is string s ? new Java.Lang.String(s) : o == null ? null : new ItemWrapper(o));
		public override long GetItemId(int position) => position;
		public int GetPosition(Java.Lang.Object item) => _items.FindIndex(i => Equals(Wrap(i), item) || Equals(i, item));
		public void SetDropDownViewResource(int resource) => _dropDownResource = resource;
		public void SetNotifyOnChange(bool notifyOnChange) => _notifyOnChange = notifyOnChange;
		public virtual Filter Filter => null;

		protected void Changed()
		{
			if (_notifyOnChange)
				NotifyDataSetChanged();
		}

		internal void AddObject(object o) { _items.Add(o); Changed(); }
		internal void InsertObject(object o, int index) { _items.Insert(index, o); Changed(); }
		internal void RemoveObject(object o) { _items.Remove(o); Changed(); }
		public void Clear() { _items.Clear(); Changed(); }
		public void Sort(IComparer<object> comparer) { _items.Sort(comparer); Changed(); }

		public override View GetView(int position, View convertView, ViewGroup parent) => Row(position, convertView, parent, Resource);

		public override View GetDropDownView(int position, View convertView, ViewGroup parent) => Row(position, convertView, parent, _dropDownResource);

		private View Row(int position, View convertView, ViewGroup parent, int resource)
		{
			var view = convertView ?? LayoutInflater.From(Context).Inflate(resource, parent, false);
			var text = _textViewResourceId == 0 ? view as TextView : view.FindViewById<TextView>(_textViewResourceId);
			if (text == null)
				throw new Java.Lang.IllegalStateException("ArrayAdapter requires the resource ID to be a TextView");
			var item = _items[position];
			text.Text = item is Java.Lang.ICharSequence cs ? cs.ToString() : item?.ToString();
			return view;
		}

		public static ArrayAdapter CreateFromResource(Context context, int textArrayResId, int textViewResId)
		{
			var values = context.Resources.GetStringArray(textArrayResId);
			return new ArrayAdapter(context, textViewResId, values.Cast<object>().ToList());
		}
	}

	public class ArrayAdapter<T> : ArrayAdapter
	{
		public ArrayAdapter(Context context, int resource) : base(context, resource) { }
		public ArrayAdapter(Context context, int resource, int textViewResourceId) : base(context, resource, textViewResourceId) { }
		public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource, 0, (System.Collections.IList)(objects as System.Collections.IList ?? objects.ToList())) { }
		public ArrayAdapter(Context context, int resource, T[] objects) : base(context, resource, 0, objects) { }
		public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects) : base(context, resource, textViewResourceId, (System.Collections.IList)(objects as System.Collections.IList ?? objects.ToList())) { }
		public ArrayAdapter(Context context, int resource, int textViewResourceId, T[] objects) : base(context, resource, textViewResourceId, objects) { }
		protected ArrayAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public new T GetItem(int position) => (T)Items[position];
		public void Add(T item) => AddObject(item);
		public void AddAll(ICollection<T> items)
		{
			foreach (var i in items)
				Items.Add(i);
			Changed();
		}
		public void Insert(T item, int index) => InsertObject(item, index);
		public void Remove(T item) => RemoveObject(item);
		public int GetPosition(T item) => Items.IndexOf(item);
	}

	public interface IFilterable : IJavaObject
	{
		Filter Filter { get; }
	}

	/// <summary>Filters on the UI thread's queue: PerformFiltering, then PublishResults.</summary>
	public abstract class Filter : Java.Lang.Object
	{
		protected Filter() { }
		protected Filter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		protected abstract FilterResults PerformFiltering(Java.Lang.ICharSequence constraint);

		protected abstract void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results);


		public void InvokeFilter(Java.Lang.ICharSequence constraint)
		{
			StandIn.Device.Loop.Post(() => PublishResults(constraint, PerformFiltering(constraint)), TimeSpan.Zero, this);
		}

		public void InvokeFilter(string constraint) => InvokeFilter(constraint == null ? null : new Java.Lang.String(constraint));

		public class FilterResults : Java.Lang.Object
		{
			public int Count { get; set; }
			public Java.Lang.Object Values { get; set; }
		}
	}
}
