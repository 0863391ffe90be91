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
		long GetItemId(int position);
		View GetView(int position, View convertView, ViewGroup parent);
		void RegisterDataSetObserver(DataSetObserver observer);
		void UnregisterDataSetObserver(DataSetObserver observer);
	}

	public interface IListAdapter : IAdapter
	{
	}

	public interface ISpinnerAdapter : IAdapter
	{
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
	{
		private readonly List<DataSetObserver> _observers = new List<DataSetObserver>();

		protected BaseAdapter() { }

		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem(int position);
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);
		public virtual bool HasStableIds => false;
		public virtual bool AreAllItemsEnabled() => true;
		public virtual bool IsEnabled(int position) => true;
		/// <summary>
		/// Duplicates are accepted here and an unknown observer is silently ignored on unregister;
		/// Android throws IllegalStateException in both cases.
		/// </summary>
		public virtual void RegisterDataSetObserver(DataSetObserver observer) => _observers.Add(observer);
		public virtual void UnregisterDataSetObserver(DataSetObserver observer) => _observers.Remove(observer);

		public virtual void NotifyDataSetChanged()
		{
			foreach (var o in _observers.ToArray())
				o.OnChanged();
		}
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		protected BaseAdapter() { }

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

		public ArrayAdapter(Context context, int resource, System.Collections.IList objects) : this(context, resource, 0, objects) { }

		public ArrayAdapter(Context context, int resource, int textViewResourceId, System.Collections.IList objects)
		{
			Context = context;
			Resource = resource;
			_dropDownResource = resource;
			_textViewResourceId = textViewResourceId;
			// The items are copied, so later changes to the caller's list are not seen; Android's
			// ArrayAdapter keeps the passed list itself.
			_items = objects.Cast<object>().ToList();
			Source = objects;
		}

		internal System.Collections.IList Source { get; }
		public Context Context { get; }
		internal int Resource { get; }
		protected List<object> Items => _items;
		public override int Count => _items.Count;
		public override Java.Lang.Object GetItem(int position) => Wrap(_items[position]);
		internal static Java.Lang.Object Wrap(object o) => o as Java.Lang.Object ?? (o is string s ? new Java.Lang.String(s) : o == null ? null : new ItemWrapper(o));
		public override long GetItemId(int position) => position;

		protected void Changed()
		{
			if (_notifyOnChange)
				NotifyDataSetChanged();
		}

		public void Clear() { _items.Clear(); Changed(); }

		public override View GetView(int position, View convertView, ViewGroup parent) => Row(position, convertView, parent, Resource);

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
	}

	public class ArrayAdapter<T> : ArrayAdapter
	{
		public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource, 0, (System.Collections.IList)(objects as System.Collections.IList ?? objects.ToList())) { }
		public ArrayAdapter(Context context, int resource, T[] objects) : base(context, resource, 0, objects) { }
		public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects) : base(context, resource, textViewResourceId, (System.Collections.IList)(objects as System.Collections.IList ?? objects.ToList())) { }

		public new T GetItem(int position) => (T)Items[position];
		public void AddAll(ICollection<T> items)
		{
			foreach (var i in items)
				Items.Add(i);
			Changed();
		}
	}

	public interface IFilterable : IJavaObject
	{
	}

	/// <summary>Filters on the UI thread's queue: PerformFiltering, then PublishResults.</summary>
	public abstract class Filter : Java.Lang.Object
	{
	}
}
