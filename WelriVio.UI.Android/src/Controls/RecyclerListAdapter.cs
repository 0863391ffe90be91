/*
 * A RecyclerView adapter for a filtered, sectioned list. _rows holds the items, search text and
 * section selector, and gives the row count, the rows by position and the index of an item; it is
 * built with OnFilterItem and NotifyDataSetChanged. Each row holder is a vertical layout: child 0
 * is a section header and child 1 is the item view that the subclass's GetItemView returns.
 * OnBindViewHolder shows the header only where the section changes from the previous row's, and
 * marks the view as checked or activated. A row tap raises ItemClick with the item bound at that
 * position.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using WelriVio.Utility;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// The RecyclerView counterpart of ListAdapter: the items passing OnFilterItem, each shown through
    /// GetItemView below its section header; tapping a row raises ItemClick.
    /// </summary>
    public abstract class RecyclerListAdapter<T> : RecyclerView.Adapter where T : class
    {
        private readonly ListRows<T> _rows;

        protected RecyclerListAdapter()
        {
            // The filter and refresh callbacks are this adapter's own methods, so subclasses
            // change filtering by overriding OnFilterItem.
            _rows = new ListRows<T>(OnFilterItem, NotifyDataSetChanged);
        }

        public event EventHandler<T> ItemClick;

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
                // Setting the same text again returns early and skips the refilter. The subclass
                // hook runs before _rows.Refresh.
                if (_rows.SearchText == value)
                    return;
                _rows.SearchText = value;
                OnSearchTextChanged();
                _rows.Refresh();
            }
        }

        public override int ItemCount => _rows.Count;

        public T this[int position] => _rows[position];

        public int IndexOf(T item) => _rows.IndexOf(item);

        public abstract View GetItemView(T item, View convertView, ViewGroup parent, int itemPosition);

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var holder = new RowHolder(parent.Context);
            holder.ItemView.Click += (sender, args) =>
            {
                // AdapterPosition is -1 when the holder is not bound to a row, so the check drops
                // taps that come during removal or rebinding.
                if (holder.AdapterPosition >= 0 && holder.AdapterPosition < _rows.Count)
                    ItemClick?.Invoke(this, _rows[holder.AdapterPosition]);
            };
            return holder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var row = (RowHolder)holder;
            var item = _rows[position];
            var section = GetItemSection(item);
            // Header visibility is decided before the text is filled in, and hidden headers are
            // left untouched.
            UpdateSectionHeaderVisibility(row.Header, section, item);
            if (row.Header.Visibility == ViewStates.Visible)
            {
                row.Header.Text = section?.ToString();
                row.Header.SetTextColor(new Color(GetListViewSectionHeaderTextColor(item)));
            }
            // The holder's current content is passed as convertView, so a subclass can refill it
            // in place instead of building a new view.
            var view = GetItemView(item, row.Content, (ViewGroup)row.ItemView, position);
            // A view that is ICheckable gets its Checked value; any other view shows the choice
            // through Activated.
            if (view is ICheckable checkable)
                checkable.Checked = IsChecked(item);
            else if (view != null)
                view.Activated = IsChecked(item);
            // SetContent does nothing if GetItemView returned the same view that is already in
            // place.
            row.SetContent(view);
        }

        public virtual object GetItemSection(T item) => SectionSelector?.Invoke(item);

        protected virtual void UpdateSectionHeaderVisibility(TextView sectionHeaderTextView, object section, T item)
        {
            var position = _rows.IndexOf(item);
            // For example, with sections A, A, B the headers show at positions 0 and 2. An item
            // whose section is null never shows a header.
            var starts = position == 0 || position > 0 && !Equals(GetItemSection(_rows[position - 1]), section);
            sectionHeaderTextView.Visibility = starts && section != null ? ViewStates.Visible : ViewStates.Gone;
        }

        public virtual int GetListViewSectionHeaderTextColor(T item) => Color.DarkGray.ToArgb();

        protected virtual bool IsChecked(T item) => CheckedItems.Contains(item);

        protected virtual bool OnFilterItem(T item)
        {
            // With no search text or no title selector, every item passes. Otherwise the search is
            // a case-insensitive substring match on the title, so "ab" matches "Cabin", and a null
            // title never matches.
            if (string.IsNullOrEmpty(SearchText) || ItemTitleSelector == null)
                return true;
            var title = ItemTitleSelector(item);
            return title != null && title.IndexOf(SearchText, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        protected virtual void OnSearchTextChanged()
        {
        }

        private sealed class RowHolder : RecyclerView.ViewHolder
        {
            public RowHolder(Android.Content.Context context) : base(new LinearLayout(context) { Orientation = global::Android.Widget.Orientation.Vertical, Clickable = true })
            {
                Header = new TextView(context) { Visibility = ViewStates.Gone };
                ((LinearLayout)ItemView).AddView(Header);
            }

            public TextView Header { get; }

            /// <summary>
            /// The content is child 1 when it exists; child 0 is always the header.
            /// </summary>
            public View Content => ((ViewGroup)ItemView).ChildCount > 1 ? ((ViewGroup)ItemView).GetChildAt(1) : null;

            public void SetContent(View view)
            {
                if (Content == view)
                    return;
                var row = (ViewGroup)ItemView;
                // Any earlier content is removed first, so the row keeps a header and at most one
                // content view.
                if (Content != null)
                    row.RemoveViewAt(1);
                (view.Parent as ViewGroup)?.RemoveView(view);
                row.AddView(view, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
            }
        }
    }
}
