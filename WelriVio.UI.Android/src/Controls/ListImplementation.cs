/*
 * Connects a list screen to an Android ListView through a ListAdapter. The item title selector,
 * section selector and search text are kept in fields and copied to the adapter, both when they
 * change and when a new adapter is assigned, so ListView and Adapter can be set in either order.
 * The ListData-based subclass takes its filter manager, items and selectors from the data object.
 * It also keeps the data's IsActive flag in step with IsListening. Item clicks and scrolling
 * convert between list view positions and adapter indexes.
 */
using System;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Lists;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// A list screen over a ListData: its items, filters, selectors and search term.
    /// </summary>
    internal class ListImplementation<TListData, T> : ListImplementation<T> where TListData : ListDataBase<T> where T : class
    {
        private TListData _listData;

        public TListData ListData
        {
            get => _listData;
            set
            {
                // Reassigning the same instance returns here, so its IsActive flag is left
                // unchanged.
                if (_listData == value)
                    return;
                // The outgoing data is deactivated before it is replaced, so it no longer reloads
                // for a screen that no longer shows it.
                if (_listData != null)
                    _listData.IsActive = false;
                _listData = value;
                // Null-conditional access means that setting null also sets all four of these
                // members to null.
                FilterManager = _listData?.FilterManager;
                Items = _listData?.Items;
                ItemTitleSelector = _listData?.TitleSelector;
                SectionSelector = _listData?.SectionSelector;
                // Gives the new data an IsActive value that matches the current IsListening.
                OnListeningChanged();
            }
        }

        /// <summary>
        /// The list data is active, so it reloads on data changes, while its host listens (on
        /// Windows the navigation service sets it while the page is shown).
        /// </summary>
        protected override void OnListeningChanged()
        {
            if (_listData != null)
                _listData.IsActive = IsListening;
        }

        public override string SearchText
        {
            // Both accessors read ListData directly, so ListData must be set before SearchText is
            // used.
            get => ListData.SearchTermInput;
            set => ListData.SearchTermInput = value;
        }
    }

    /// <summary>
    /// A list screen shown in a ListView through a ListAdapter.
    /// </summary>
    internal class ListImplementation<T> : ListImplementationBase<T> where T : class
    {
        /// <summary>
        /// These fields hold state that a later-assigned adapter receives when it is set.
        /// </summary>
        private ListView _listView;
        private ListAdapter<T> _adapter;
        private Func<T, string> _itemTitleSelector;
        private Func<T, object> _sectionSelector;
        private string _searchText;

        public ListView ListView
        {
            get => _listView;
            set
            {
                _listView = value;
                // When the adapter is set first, it is attached here once the view arrives.
                if (_listView != null && _adapter != null)
                    _listView.Adapter = _adapter;
            }
        }

        public ListAdapter<T> Adapter
        {
            get => _adapter;
            set
            {
                // The adapter replaced stops following the items.
                if (_adapter != null && _adapter != value)
                    _adapter.Items = null;
                _adapter = value;
                if (_adapter != null)
                {
                    // The new adapter starts with the current items, selectors and search text.
                    _adapter.Items = Items;
                    _adapter.ItemTitleSelector = _itemTitleSelector;
                    _adapter.SectionSelector = _sectionSelector;
                    _adapter.SearchText = _searchText;
                }
                // This also runs when the value is null, which clears the view's adapter.
                if (_listView != null)
                    _listView.Adapter = _adapter;
            }
        }

        public override Func<T, string> ItemTitleSelector
        {
            get => _itemTitleSelector;
            set
            {
                _itemTitleSelector = value;
                if (_adapter != null)
                    _adapter.ItemTitleSelector = value;
            }
        }

        public override Func<T, object> SectionSelector
        {
            get => _sectionSelector;
            set
            {
                _sectionSelector = value;
                if (_adapter != null)
                    _adapter.SectionSelector = value;
            }
        }

        public override string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                if (_adapter != null)
                    _adapter.SearchText = value;
            }
        }

        protected override View ListHostView => _listView;

        protected override void OnItemsChanged()
        {
            if (_adapter != null)
                _adapter.Items = Items;
        }

        protected override void AttachList()
        {
            // AttachList and DetachList add and remove the same handler on the current list view.
            if (_listView != null)
                _listView.ItemClick += ListView_ItemClick;
        }

        protected override void DetachList()
        {
            if (_listView != null)
                _listView.ItemClick -= ListView_ItemClick;
        }

        private void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Header rows take the first positions. For example, with one header view a click at
            // position 3 selects adapter index 2. A click on the header gives -1, which the range
            // check ignores.
            var position = e.Position - _listView.HeaderViewsCount;
            if (_adapter != null && position >= 0 && position < _adapter.Count)
                RaiseItemSelected(_adapter[position]);
        }

        public override void ScrollToItem(T item, bool animated)
        {
            // Gives -1 when there is no adapter or the item is not in it, and then nothing
            // scrolls.
            var position = _adapter?.IndexOf(item) ?? -1;
            if (position < 0 || _listView == null)
                return;
            // SmoothScrollToPosition animates the move, while SetSelection jumps straight to the
            // row.
            if (animated)
                _listView.SmoothScrollToPosition(position);
            else
                _listView.SetSelection(position);
        }
    }
}
