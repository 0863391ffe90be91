// Stand-in for AndroidX RecyclerView and ViewPager: rows and pages built from their adapters on the stand-in's layout pass; scrolling is not modelled.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Runtime;
using Android.StandIn;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
	public class RecyclerView : ViewGroup
	{
		public const int NoPosition = -1;
		public const int ScrollStateIdle = 0;
		internal const int MaxRows = 200;

		private Adapter _adapter;
		private LayoutManager _layout;
		private readonly List<ViewHolder> _holders = new List<ViewHolder>();
		private readonly List<OnScrollListener> _scrollListeners = new List<OnScrollListener>();
		private readonly Observer _observer;
		private bool _dirty = true;
		private bool _populating;

		public RecyclerView(Context context) : base(context) { _observer = new Observer(this); }
		public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { _observer = new Observer(this); }


		/// <summary>
		/// Always idle in this stub, whereas RecyclerView reports dragging and settling while the
		/// list scrolls.
		/// </summary>
		public int ScrollState => ScrollStateIdle;
		public Adapter GetAdapter() => _adapter;
		public LayoutManager GetLayoutManager() => _layout;

		public virtual void SetAdapter(Adapter adapter)
		{
			_adapter?.Unregister(_observer);
			_adapter?.OnDetachedFromRecyclerView(this);
			_adapter = adapter;
			_adapter?.Register(_observer);
			_adapter?.OnAttachedToRecyclerView(this);
			Changed();
		}


		public void SetLayoutManager(LayoutManager layout)
		{
			_layout = layout;
			if (layout != null)
				layout.Owner = this;
			Changed();
		}

		/// <summary>
		/// Both scroll calls do nothing here, whereas RecyclerView brings the given position into
		/// view.
		/// </summary>
		public void ScrollToPosition(int position) { }
		public void SmoothScrollToPosition(int position) { }

		/// <summary>
		/// Unlike RecyclerView, this runs a pending layout pass first, so a holder can be found
		/// before the view has been laid out.
		/// </summary>
		public ViewHolder FindViewHolderForAdapterPosition(int position) { Populate(); return _holders.FirstOrDefault(h => h.AdapterPosition == position); }

		internal void Changed()
		{
			_dirty = true;
			Device.RequestLayout();
		}

		internal override bool RunLayoutPass()
		{
			if (!_dirty)
				return false;
			Populate();
			return true;
		}

		/// <summary>Every row (up to MaxRows) becomes a holder bound to its position; its item view is a child of this view.</summary>
		internal override void Populate()
		{
			if (!_dirty || _populating || _adapter == null || _layout == null)
				return;
			_populating = true;
			try
			{
				_dirty = false;
				foreach (var h in _holders)
				{
					RemoveView(h.ItemView);
					_adapter.OnViewRecycled(h);
				}
				_holders.Clear();
				// Every item up to MaxRows gets a fresh holder on each pass, and none is reused.
				// RecyclerView creates and binds only the rows that fit on screen, and it recycles
				// holders. For example, 500 items yield rows 0 to 199 only.
				var n = Math.Min(_adapter.ItemCount, MaxRows);
				for (var i = 0; i < n; i++)
				{
					var holder = _adapter.CreateViewHolder(this, _adapter.GetItemViewType(i));
					holder.Position = i;
					holder.Owner = this;
					_adapter.OnBindViewHolder(holder, i, new List<Java.Lang.Object>());
					_holders.Add(holder);
					if (holder.ItemView.Parent is ViewGroup p)
						p.RemoveView(holder.ItemView);
					AddView(holder.ItemView);
					_adapter.OnViewAttachedToWindow(holder);
				}
				foreach (var l in _scrollListeners.ToArray())
					l.OnScrolled(this, 0, 0);
			}
			finally
			{
				_populating = false;
			}
		}

		private sealed class Observer : AdapterDataObserver
		{
			private readonly RecyclerView _view;
			public Observer(RecyclerView view) { _view = view; }
			public override void OnChanged() => _view.Changed();
		}

		public abstract class Adapter : Java.Lang.Object
		{
			private readonly List<AdapterDataObserver> _observers = new List<AdapterDataObserver>();

			protected Adapter() { }

			public abstract int ItemCount { get; }
			public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
			public abstract void OnBindViewHolder(ViewHolder holder, int position);
			public virtual void OnBindViewHolder(ViewHolder holder, int position, IList<Java.Lang.Object> payloads) => OnBindViewHolder(holder, position);
			public virtual int GetItemViewType(int position) => 0;
			public virtual void OnViewRecycled(Java.Lang.Object holder) { }
			public virtual void OnViewAttachedToWindow(Java.Lang.Object holder) { }
			public virtual void OnViewDetachedFromWindow(Java.Lang.Object holder) { }
			public virtual void OnAttachedToRecyclerView(RecyclerView recyclerView) { }
			public virtual void OnDetachedFromRecyclerView(RecyclerView recyclerView) { }

			public ViewHolder CreateViewHolder(ViewGroup parent, int viewType)
			{
				var h = OnCreateViewHolder(parent, viewType);
				h.ItemViewType = viewType;
				return h;
			}

			internal void Register(AdapterDataObserver o) => _observers.Add(o);
			internal void Unregister(AdapterDataObserver o) => _observers.Remove(o);

			private void Notify()
			{
				foreach (var o in _observers.ToArray())
					o.OnChanged();
			}

			/// <summary>
			/// All five notify calls rebuild every row here, whereas RecyclerView passes item and
			/// range changes to its observers as finer events.
			/// </summary>
			public void NotifyDataSetChanged() => Notify();
			public void NotifyItemChanged(int position) => Notify();
			public void NotifyItemInserted(int position) => Notify();
			public void NotifyItemRemoved(int position) => Notify();
			public void NotifyItemMoved(int fromPosition, int toPosition) => Notify();
		}

		public abstract class AdapterDataObserver : Java.Lang.Object
		{
			public virtual void OnChanged() { }
		}

		public abstract class ViewHolder : Java.Lang.Object
		{
			protected ViewHolder(View itemView)
			{
				ItemView = itemView ?? throw new Java.Lang.IllegalArgumentException("itemView may not be null");
			}

			public View ItemView { get; }
			internal int Position { get; set; } = NoPosition;
			internal RecyclerView Owner { get; set; }
			public int AdapterPosition => Position;
			public int ItemViewType { get; internal set; }
		}

		public abstract class LayoutManager : Java.Lang.Object
		{
			internal RecyclerView Owner { get; set; }
			public int ItemCount => Owner?.GetAdapter()?.ItemCount ?? 0;
			public virtual void ScrollToPosition(int position) { }
		}

		public class ItemDecoration : Java.Lang.Object
		{
			public virtual void OnDraw(Canvas c, RecyclerView parent, State state) { }
		}

		public abstract class OnScrollListener : Java.Lang.Object
		{
			public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }
		}

		public class State : Java.Lang.Object
		{
		}

		public new class LayoutParams : ViewGroup.MarginLayoutParams
		{
			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
		}
	}

	public class LinearLayoutManager : RecyclerView.LayoutManager
	{
		public const int Horizontal = 0;
		public const int Vertical = 1;

		public LinearLayoutManager(Context context) : this(context, Vertical, false) { }
		public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { Orientation = orientation; ReverseLayout = reverseLayout; }

		public int Orientation { get; set; }
		public bool ReverseLayout { get; set; }
		public bool ItemPrefetchEnabled { get; set; } = true;
		/// <summary>
		/// Gives 0 whenever the adapter has items, since nothing scrolls here; a device reports the
		/// first row actually on screen.
		/// </summary>
		public int FindFirstVisibleItemPosition() => ItemCount > 0 ? 0 : RecyclerView.NoPosition;
		public int FindFirstCompletelyVisibleItemPosition() => FindFirstVisibleItemPosition();
		public void ScrollToPositionWithOffset(int position, int offset) { }
	}

	public class LinearSnapHelper : Java.Lang.Object
	{
		/// <summary>
		/// Does nothing in this stub, whereas LinearSnapHelper snaps the list to a row after a
		/// fling.
		/// </summary>
		public void AttachToRecyclerView(RecyclerView recyclerView) { }
	}

	/// <summary>Swipe and drag on rows; the host cannot swipe, so callbacks are kept but never driven.</summary>
	public class ItemTouchHelper : RecyclerView.ItemDecoration
	{
		public ItemTouchHelper(Callback callback) { TouchCallback = callback; }
		internal Callback TouchCallback { get; }

		public abstract class Callback : Java.Lang.Object
		{
		}
	}
}

namespace AndroidX.ViewPager.Widget
{
	public abstract class PagerAdapter : Java.Lang.Object
	{
		public const int PositionUnchanged = -1;
		public const int PositionNone = -2;
		private readonly List<DataSetObserver> _observers = new List<DataSetObserver>();

		protected PagerAdapter() { }

		public abstract int Count { get; }
		public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);

		public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => throw new Java.Lang.IllegalStateException("Required method instantiateItem was not overridden");
		public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) => throw new Java.Lang.IllegalStateException("Required method destroyItem was not overridden");
		public virtual void StartUpdate(ViewGroup container) { }
		public virtual void FinishUpdate(ViewGroup container) { }
		public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object) { }
		public virtual int GetItemPosition(Java.Lang.Object @object) => PositionUnchanged;
		public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
		public virtual Android.OS.IParcelable SaveState() => null;
		public virtual void RestoreState(Android.OS.IParcelable state, Java.Lang.ClassLoader loader) { }
		public void RegisterDataSetObserver(DataSetObserver observer) => _observers.Add(observer);
		public void UnregisterDataSetObserver(DataSetObserver observer) => _observers.Remove(observer);

		public virtual void NotifyDataSetChanged()
		{
			foreach (var o in _observers.ToArray())
				o.OnChanged();
		}
	}

	/// <summary>Shows its adapter's current page; the pages around it (OffscreenPageLimit) are instantiated too, as on a device.</summary>
	public class ViewPager : ViewGroup
	{
		private PagerAdapter _adapter;
		private int _current;
		private readonly Dictionary<int, Java.Lang.Object> _items = new Dictionary<int, Java.Lang.Object>();
		private readonly List<IOnPageChangeListener> _listeners = new List<IOnPageChangeListener>();
		private readonly Observer _observer;
		private bool _dirty;
		private bool _populating;

		public ViewPager(Context context) : base(context) { _observer = new Observer(this); }
		public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { _observer = new Observer(this); }

		public event EventHandler<PageSelectedEventArgs> PageSelected;

		/// <summary>
		/// Any value is kept here, while ViewPager raises a limit below 1 to 1.
		/// </summary>
		public int OffscreenPageLimit { get; set; } = 1;

		public PagerAdapter Adapter
		{
			get => _adapter;
			set
			{
				if (_adapter != null)
				{
					_adapter.UnregisterDataSetObserver(_observer);
					_adapter.StartUpdate(this);
					foreach (var kv in _items.ToList())
						_adapter.DestroyItem(this, kv.Key, kv.Value);
					_adapter.FinishUpdate(this);
					_items.Clear();
				}
				var old = _adapter;
				_adapter = value;
				_current = 0;
				_adapter?.RegisterDataSetObserver(_observer);
				AdapterChange?.Invoke(this, new AdapterChangeEventArgs(old, value));
				Changed();
			}
		}

		internal event EventHandler<AdapterChangeEventArgs> AdapterChange;

		internal class AdapterChangeEventArgs : EventArgs
		{
			public AdapterChangeEventArgs(PagerAdapter oldAdapter, PagerAdapter newAdapter) { OldAdapter = oldAdapter; NewAdapter = newAdapter; }
			public PagerAdapter OldAdapter { get; }
			public PagerAdapter NewAdapter { get; }
		}

		public int CurrentItem
		{
			get => _current;
			set => SetCurrentItem(value, true);
		}

		/// <summary>
		/// smoothScroll is ignored, so the page switches at once with no animation.
		/// </summary>
		public void SetCurrentItem(int item, bool smoothScroll)
		{
			if (_adapter == null || _adapter.Count == 0)
				return;
			item = Math.Max(0, Math.Min(item, _adapter.Count - 1));
			var changed = item != _current;
			_current = item;
			_dirty = true;
			Populate();
			if (changed)
			{
				foreach (var l in _listeners.ToArray())
					l.OnPageSelected(item);
				PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
			}
		}

		/// <summary>The current page's object (a fragment for fragment adapters).</summary>
		internal Java.Lang.Object CurrentObject => _items.TryGetValue(_current, out var o) ? o : null;

		/// <summary>The page view being shown (the host prints only this one).</summary>
		internal bool IsCurrentPage(View child) => _adapter != null && CurrentObject != null && _adapter.IsViewFromObject(child, CurrentObject);

		internal void Changed()
		{
			_dirty = true;
			Device.RequestLayout();
		}

		internal override bool RunLayoutPass()
		{
			if (!_dirty)
				return false;
			Populate();
			return true;
		}

		internal override void Populate()
		{
			if (!_dirty || _populating || _adapter == null)
				return;
			_populating = true;
			try
			{
				_dirty = false;
				var count = _adapter.Count;
				if (_current >= count)
					_current = Math.Max(0, count - 1);
				_adapter.StartUpdate(this);
				foreach (var kv in _items.ToList())
				{
					var pos = _adapter.GetItemPosition(kv.Value);
					if (pos == PagerAdapter.PositionNone || kv.Key >= count || Math.Abs(kv.Key - _current) > OffscreenPageLimit)
					{
						_items.Remove(kv.Key);
						_adapter.DestroyItem(this, kv.Key, kv.Value);
					}
				}
				for (var i = Math.Max(0, _current - OffscreenPageLimit); i <= Math.Min(count - 1, _current + OffscreenPageLimit); i++)
					if (!_items.ContainsKey(i))
						_items[i] = _adapter.InstantiateItem(this, i);
				if (count > 0)
					_adapter.SetPrimaryItem(this, _current, CurrentObject);
				_adapter.FinishUpdate(this);
			}
			finally
			{
				_populating = false;
			}
		}

		private sealed class Observer : DataSetObserver
		{
			private readonly ViewPager _pager;
			public Observer(ViewPager pager) { _pager = pager; }
			public override void OnChanged()
			{
				_pager.Changed();
				_pager.DataSetChanged?.Invoke();
			}
		}

		internal Action DataSetChanged;

		public interface IOnPageChangeListener : IJavaObject
		{
			void OnPageSelected(int position);
		}

		public class PageSelectedEventArgs : EventArgs
		{
			public PageSelectedEventArgs(int position) { Position = position; }
			public int Position { get; }
		}
	}
}
