/*
 * Adapts an observable collection to an Android list view. ListRows keeps a filtered snapshot of
 * the items and rebuilds it on every collection change, new collection or new search text, calling
 * NotifyDataSetChanged after each rebuild. The adapter's positions, Count and IndexOf refer to
 * that snapshot, not to Items. GetView wraps each item view in a SectionRow when a SectionSelector
 * is set and marks chosen items through Decorate. The item view itself is left to the subclass's
 * GetItemView.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using WelriVio.Utility;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// Shows the items of a list, those passing OnFilterItem for the search text, each through
    /// GetItemView; with a SectionSelector a header is shown above the first item of each section.
    /// </summary>
    public abstract class ListAdapter<T> : BaseAdapter where T : class
    {
        private readonly ListRows<T> _rows;

        protected ListAdapter()
        {
            // The virtual OnFilterItem is passed as the filter, so a subclass override applies to
            // every rebuild.
            _rows = new ListRows<T>(OnFilterItem, NotifyDataSetChanged);
        }

        public ViewableCollection<T> Items
        {
            get => _rows.Items;
            set => _rows.Items = value;
        }

        public Func<T, string> ItemTitleSelector { get; set; }

        /// <summary>
        /// The items shown as chosen.
        /// </summary>
        public List<T> CheckedItems { get; } = new List<T>();

        public Func<T, object> SectionSelector
        {
            get => _rows.SectionSelector;
            set => _rows.SectionSelector = value;
        }

        public string SearchText
        {
            get => _rows.SearchText;
            set
            {
                if (_rows.SearchText == value)
                    return;
                // The hook runs with the new text already set, but before the rows are rebuilt for
                // it.
                _rows.SearchText = value;
                OnSearchTextChanged();
                _rows.Refresh();
            }
        }

        public override int Count => _rows.Count;

        public T this[int position] => _rows[position];

        public int IndexOf(T item) => _rows.IndexOf(item);

        /// <summary>
        /// Items that are not Java objects come back as null.
        /// </summary>
        public override Java.Lang.Object GetItem(int position) => _rows[position] as Java.Lang.Object;

        /// <summary>
        /// Ids are positions in the filtered rows, so they change whenever the filter or the items
        /// do.
        /// </summary>
        public override long GetItemId(int position) => position;

        public abstract View GetItemView(T item, View convertView, ViewGroup parent, int itemPosition);

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = _rows[position];
            if (SectionSelector == null)
                return Decorate(GetItemView(item, convertView, parent, position), item);

            // A recycled view is reused only if it is a SectionRow; its current item view is then
            // passed to GetItemView as the view to recycle.
            var row = convertView as SectionRow ?? new SectionRow(parent.Context);
            var section = GetItemSection(item);
            UpdateSectionHeaderVisibility(row.Header, section, item);
            if (row.Header.Visibility == ViewStates.Visible)
            {
                row.Header.Text = section?.ToString();
                row.Header.SetTextColor(new Color(GetListViewSectionHeaderTextColor(item)));
            }
            row.SetItemView(Decorate(GetItemView(item, row.ItemView, row, position), item));
            return row;
        }

        private View Decorate(View view, T item)
        {
            // Checkable views get Checked and any other view gets Activated, so either kind can
            // show CheckedItems; a null view passes through.
            if (view is ICheckable checkable)
                checkable.Checked = IsChecked(item);
            else if (view != null)
                view.Activated = IsChecked(item);
            return view;
        }

        public virtual object GetItemSection(T item) => SectionSelector?.Invoke(item);

        /// <summary>
        /// The header shows when the item starts a section: the item before it is in another one.
        /// </summary>
        protected virtual void UpdateSectionHeaderVisibility(TextView sectionHeaderTextView, object section, T item)
        {
            // Example: rows in sections A, A, B get headers at positions 0 and 2 only. An item
            // that is not found (-1) or has a null section gets no header, and for an item listed
            // twice the first position is used.
            var position = _rows.IndexOf(item);
            var starts = position == 0 || position > 0 && !Equals(GetItemSection(_rows[position - 1]), section);
            sectionHeaderTextView.Visibility = starts && section != null ? ViewStates.Visible : ViewStates.Gone;
        }

        public virtual int GetListViewSectionHeaderTextColor(T item) => Color.DarkGray.ToArgb();

        protected virtual bool IsChecked(T item) => CheckedItems.Contains(item);

        /// <summary>
        /// By default an item passes when its title contains the search text.
        /// </summary>
        protected virtual bool OnFilterItem(T item)
        {
            // An empty search or no title selector lets every item through. Otherwise the match is
            // a case-insensitive substring in the current culture, so "ana" passes "Banana", and
            // an item with a null title is filtered out.
            if (string.IsNullOrEmpty(SearchText) || ItemTitleSelector == null)
                return true;
            var title = ItemTitleSelector(item);
            return title != null && title.IndexOf(SearchText, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        protected virtual void OnSearchTextChanged()
        {
        }

        /// <summary>
        /// A row with a section header above the item's view.
        /// </summary>
        private sealed class SectionRow : LinearLayout
        {
            public SectionRow(Android.Content.Context context) : base(context)
            {
                // The header is always child 0 and the item view child 1, which ItemView and
                // SetItemView rely on.
                Orientation = Android.Widget.Orientation.Vertical;
                Header = new TextView(context);
                AddView(Header, new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
            }

            public TextView Header { get; }

            public View ItemView => ChildCount > 1 ? GetChildAt(1) : null;

            public void SetItemView(View view)
            {
                if (ItemView == view)
                    return;
                // The new view is removed from any former parent first, since Android will not add
                // a view that already has a parent.
                if (ItemView != null)
                    RemoveViewAt(1);
                (view.Parent as ViewGroup)?.RemoveView(view);
                AddView(view, new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
            }
        }
    }

    /// <summary>
    /// The rows of a list adapter: the items that pass the filter, kept up to date with the items.
    /// </summary>
    internal sealed class ListRows<T> where T : class
    {
        private readonly Func<T, bool> _filter;
        private readonly Action _changed;
        private ViewableCollection<T> _items;
        private Func<T, object> _sectionSelector;
        private List<T> _rows = new List<T>();

        public ListRows(Func<T, bool> filter, Action changed)
        {
            _filter = filter;
            _changed = changed;
        }

        public ViewableCollection<T> Items
        {
            get => _items;
            set
            {
                if (_items == value)
                    return;
                // The subscription moves from the old collection to the new one before the rows
                // are rebuilt.
                if (_items != null)
                    _items.CollectionChanged -= Items_CollectionChanged;
                _items = value;
                if (_items != null)
                    _items.CollectionChanged += Items_CollectionChanged;
                Refresh();
            }
        }

        public Func<T, object> SectionSelector
        {
            get => _sectionSelector;
            set
            {
                _sectionSelector = value;
                // Sections do not change which rows pass, so only a redraw is requested, with no
                // rebuild.
                _changed();
            }
        }

        public string SearchText { get; set; }

        public int Count => _rows.Count;

        public T this[int position] => _rows[position];

        public int IndexOf(T item) => _rows.IndexOf(item);

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Refresh();

        public void Refresh()
        {
            // Each refresh rebuilds the whole list; no collection gives no rows.
            _rows = _items?.Where(_filter).ToList() ?? new List<T>();
            _changed();
        }
    }
}
