// Stand-in for Android.Widget adapter views (ListView, GridView, Spinner): rows built from their adapters on the stand-in's layout pass, item events raised when the host picks.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.StandIn;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public abstract class AdapterView : ViewGroup
	{
		public const int InvalidPosition = -1;
		public const long InvalidRowId = long.MinValue;
		/// <summary>
		/// Every row up to this cap is built as a child at once in this stub; Android builds and
		/// recycles only the rows on screen, with no such cap.
		/// </summary>
		internal const int MaxRows = 200;
		private IOnItemClickListener _itemClickListener;
		private IOnItemLongClickListener _itemLongClickListener;
		private IOnItemSelectedListener _itemSelectedListener;
		private readonly Observer _observer;
		private bool _dirty = true;
		private bool _populating;

		protected AdapterView(Context context) : base(context) { _observer = new Observer(this); }
		protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { _observer = new Observer(this); }

		public event EventHandler<ItemClickEventArgs> ItemClick;
		public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
		public event EventHandler<ItemSelectedEventArgs> ItemSelected;
		public event EventHandler<NothingSelectedEventArgs> NothingSelected;

		internal abstract IAdapter RawAdapter { get; }

		internal void Watch(IAdapter oldAdapter, IAdapter newAdapter)
		{
			oldAdapter?.UnregisterDataSetObserver(_observer);
			newAdapter?.RegisterDataSetObserver(_observer);
			DataChanged();
		}

		internal virtual void DataChanged()
		{
			_dirty = true;
			Device.RequestLayout();
		}

		public int Count => RawAdapter?.Count ?? 0;
		public View EmptyView { get; set; }
		/// <summary>
		/// Always 0 in this stub, unlike Android, which reports the first row currently scrolled
		/// into view.
		/// </summary>
		public int FirstVisiblePosition => 0;
		public virtual int SelectedItemPosition { get; protected set; } = InvalidPosition;
		public View SelectedView => GetChildAt(SelectedItemPosition - FirstVisiblePosition);
		public long GetItemIdAtPosition(int position) => RawAdapter?.GetItemId(position) ?? InvalidRowId;

		public int GetPositionForView(View view)
		{
			for (var v = view; v != null; v = v.Parent as View)
				if (v.Parent == this)
					return IndexOfChild(v) + FirstVisiblePosition;
			return InvalidPosition;
		}

		public abstract void SetSelection(int position);

		public virtual bool PerformItemClick(View view, int position, long id)
		{
			var handled = false;
			if (_itemClickListener != null)
			{
				_itemClickListener.OnItemClick(this, view, position, id);
				handled = true;
			}
			if (ItemClick != null)
			{
				ItemClick(this, new ItemClickEventArgs(this, view, position, id));
				handled = true;
			}
			return handled;
		}

		internal bool PerformItemLongClick(View view, int position, long id)
		{
			var handled = _itemLongClickListener?.OnItemLongClick(this, view, position, id) ?? false;
			if (ItemLongClick != null)
			{
				var args = new ItemLongClickEventArgs(true, this, view, position, id);
				ItemLongClick(this, args);
				handled |= args.Handled;
			}
			return handled;
		}

		internal void RaiseItemSelected(int position)
		{
			if (position < 0)
			{
				_itemSelectedListener?.OnNothingSelected(this);
				NothingSelected?.Invoke(this, new NothingSelectedEventArgs(this));
				return;
			}
			var view = SelectedView;
			var id = RawAdapter.GetItemId(position);
			_itemSelectedListener?.OnItemSelected(this, view, position, id);
			ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, position, id));
		}

		/// <summary>The row for a position, built on demand past the rows shown.</summary>
		internal View RowView(int position)
		{
			Populate();
			if (position < ChildCountRaw)
				return base.GetChildAt(position);
			return RawAdapter.GetView(position, null, this);
		}

		internal int ChildCountRaw => base.ChildCount;

		internal override bool RunLayoutPass()
		{
			if (!_dirty)
				return false;
			Populate();
			return true;
		}

		internal override void Populate()
		{
			if (!_dirty || _populating)
				return;
			_populating = true;
			try
			{
				_dirty = false;
				BuildRows();
			}
			finally
			{
				_populating = false;
			}
		}

		/// <summary>Rows become this view's children, each built by the adapter (the old row at a position is handed back as convertView).</summary>
		internal virtual void BuildRows()
		{
			var adapter = RawAdapter;
			var old = new List<View>();
			for (var i = 0; i < base.ChildCount; i++)
				old.Add(base.GetChildAt(i));
			RemoveAllViews();
			if (EmptyView != null)
				EmptyView.Visibility = adapter == null || adapter.Count == 0 ? ViewStates.Visible : ViewStates.Gone;
			if (adapter == null)
				return;
			var n = Math.Min(adapter.Count, MaxRows);
			for (var i = 0; i < n; i++)
			{
				var convert = i < old.Count && old[i].Parent == null ? old[i] : null;
				var row = adapter.GetView(i, convert, this);
				if (row == null)
					continue;
				if (row.Parent is ViewGroup p)
					p.RemoveView(row);
				AddView(row);
			}
		}

		private sealed class Observer : DataSetObserver
		{
			private readonly AdapterView _view;
			public Observer(AdapterView view) { _view = view; }
			public override void OnChanged() => _view.DataChanged();
		}

		public interface IOnItemClickListener : IJavaObject
		{
			void OnItemClick(AdapterView parent, View view, int position, long id);
		}

		public interface IOnItemLongClickListener : IJavaObject
		{
			bool OnItemLongClick(AdapterView parent, View view, int position, long id);
		}

		public interface IOnItemSelectedListener : IJavaObject
		{
			void OnItemSelected(AdapterView parent, View view, int position, long id);
			void OnNothingSelected(AdapterView parent);
		}

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}

		public class ItemLongClickEventArgs : EventArgs
		{
			public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id) { Handled = handled; Parent = parent; View = view; Position = position; Id = id; }
			public bool Handled { get; set; }
			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}

		public class ItemSelectedEventArgs : EventArgs
		{
			public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}

		public class NothingSelectedEventArgs : EventArgs
		{
			public NothingSelectedEventArgs(AdapterView parent) { Parent = parent; }
			public AdapterView Parent { get; }
		}
	}

	public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
	{
		protected AdapterView(Context context) : base(context) { }
		protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		private T _adapter;

		public virtual T Adapter
		{
			get => _adapter;
			set
			{
				var old = _adapter;
				_adapter = value;
				AdapterChanged();
				Watch(old, value);
			}
		}

		internal virtual void AdapterChanged() { }

		internal override IAdapter RawAdapter => _adapter;
	}

	public enum ChoiceMode
	{
		None = 0,
		Single = 1,
		Multiple = 2,
	}

	public abstract class AbsListView : AdapterView<IListAdapter>
	{
		private readonly HashSet<int> _checked = new HashSet<int>();
		private IOnScrollListener _scrollListener;

		protected AbsListView(Context context) : base(context) { }
		protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public event EventHandler<ScrollEventArgs> Scroll;

		public ChoiceMode ChoiceMode { get; set; }
		public bool IsItemChecked(int position) => _checked.Contains(position);

		public void SetItemChecked(int position, bool value)
		{
			if (ChoiceMode == ChoiceMode.Single && value)
				_checked.Clear();
			if (value)
				_checked.Add(position);
			else
				_checked.Remove(position);
			if (position < ChildCountRaw && GetChildAt(position) is ICheckable c)
				c.Checked = value;
		}

		/// <summary>
		/// Does nothing in this stub; Android scrolls the list toward the position.
		/// </summary>
		public void SmoothScrollToPosition(int position) { }

		public override bool PerformItemClick(View view, int position, long id)
		{
			if (ChoiceMode == ChoiceMode.Single)
				SetItemChecked(position, true);
			else if (ChoiceMode == ChoiceMode.Multiple)
				SetItemChecked(position, !IsItemChecked(position));
			return base.PerformItemClick(view, position, id);
		}

		internal override void BuildRows()
		{
			base.BuildRows();
			for (var i = 0; i < ChildCountRaw; i++)
				if (GetChildAt(i) is ICheckable c && ChoiceMode != ChoiceMode.None)
					c.Checked = _checked.Contains(i);
			_scrollListener?.OnScroll(this, 0, ChildCountRaw, Count);
			Scroll?.Invoke(this, new ScrollEventArgs(this, 0, ChildCountRaw, Count));
		}

		public interface IOnScrollListener : IJavaObject
		{
			void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
		}

		public class ScrollEventArgs : EventArgs
		{
			public ScrollEventArgs(AbsListView view, int first, int visible, int total) { View = view; FirstVisibleItem = first; VisibleItemCount = visible; TotalItemCount = total; }
			public AbsListView View { get; }
			public int FirstVisibleItem { get; }
			public int VisibleItemCount { get; }
			public int TotalItemCount { get; }
		}

		public new class LayoutParams : ViewGroup.LayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
		}
	}

	public class ListView : AbsListView
	{
		private readonly List<View> _headers = new List<View>();
		private readonly List<View> _footers = new List<View>();

		public ListView(Context context) : base(context) { }
		public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		/// <summary>
		/// The style attribute is ignored in this stub, unlike Android, which applies it.
		/// </summary>
		public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }

		public int HeaderViewsCount => _headers.Count;

		public override void SetSelection(int position) => SelectedItemPosition = position;
		/// <summary>
		/// The offset y is ignored in this stub; Android places the selected row y pixels from the
		/// top of the list.
		/// </summary>
		public void SetSelectionFromTop(int position, int y) => SetSelection(position);
		public void InvalidateViews() => DataChanged();

		internal override void BuildRows()
		{
			base.BuildRows();
			for (var i = 0; i < _headers.Count; i++)
			{
				if (_headers[i].Parent is ViewGroup p)
					p.RemoveView(_headers[i]);
				AddView(_headers[i], i);
			}
			foreach (var f in _footers)
			{
				if (f.Parent is ViewGroup p)
					p.RemoveView(f);
				AddView(f);
			}
		}
	}

	public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
	{
		private int _reported = InvalidPosition;

		protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

		internal override void AdapterChanged()
		{
			SelectedItemPosition = Adapter != null && Adapter.Count > 0 ? 0 : InvalidPosition;
		}

		public override void SetSelection(int position) => SetSelection(position, false);

		/// <summary>
		/// animate is ignored in this stub; the new position is only reported on the next layout
		/// pass.
		/// </summary>
		public void SetSelection(int position, bool animate)
		{
			SelectedItemPosition = position;
			Device.RequestLayout();
			DataChanged();
		}

		internal override void DataChanged()
		{
			if (Adapter != null && SelectedItemPosition >= Adapter.Count)
				SelectedItemPosition = Adapter.Count > 0 ? Adapter.Count - 1 : InvalidPosition;
			else if (Adapter != null && SelectedItemPosition < 0 && Adapter.Count > 0)
				SelectedItemPosition = 0;
			base.DataChanged();
		}

		/// <summary>A spinner shows its selected row; the selection is reported on layout, like Android.</summary>
		internal override void BuildRows()
		{
			RemoveAllViews();
			var adapter = Adapter;
			if (adapter != null && SelectedItemPosition >= 0 && SelectedItemPosition < adapter.Count)
			{
				var row = adapter.GetView(SelectedItemPosition, null, this);
				if (row != null)
					AddView(row);
			}
			if (_reported != SelectedItemPosition)
			{
				_reported = SelectedItemPosition;
				RaiseItemSelected(SelectedItemPosition);
			}
		}
	}

	public class Spinner : AbsSpinner
	{
		public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

		/// <summary>
		/// No drop-down list opens in this stub; Android's Spinner shows its popup of choices when
		/// clicked.
		/// </summary>
		public override bool PerformClick()
		{
			base.PerformClick();
			return true;
		}
	}
}
