/*
 * Holds the list-screen state that does not depend on the list widget: the items, a FilterManager,
 * the search text, and the menu and toolbars that drive them. Hosts call the three menu methods
 * from their own menu callbacks, and call SetListeners and UnsetListeners from start and stop.
 * Filter-change and toolbar subscriptions exist only between those two calls, tracked by
 * _listening. Subclasses supply the list itself through AttachList, DetachList, ListHostView and
 * the abstract properties, and user actions come back out as the three events.
 */
using System;
using Android.Content;
using Android.Views;
using WelriVio.UI.Filters;
using WelriVio.UI.Properties;
using WelriVio.Utility;
using SearchView = AndroidX.AppCompat.Widget.SearchView;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// What the list screens share: the items, their filters and search, the search, filter and
    /// design menu items and the filter bar telling which filters are on.
    /// </summary>
    public abstract class ListImplementationBase<T> where T : class
    {
        /// <summary>
        /// Menu item ids by which the menu methods below find the search, filter and design items.
        /// </summary>
        private const int SearchItemId = 0x7f5e0001;
        private const int FilterItemId = 0x7f5e0002;
        private const int DesignItemId = 0x7f5e0003;

        private ViewableCollection<T> _items;
        private FilterManager<T> _filterManager;
        private SearchView _searchView;
        private IMenuItem _searchMenuItem;
        private Toolbar _listToolbar;
        private Toolbar _bottomToolbar;
        private readonly System.Collections.Generic.List<ActionMenuItem> _bottomMenuItems = new System.Collections.Generic.List<ActionMenuItem>();
        private bool _listening;

        /// <summary>
        /// Starts with an empty collection and a filter manager built over it, so a new list has
        /// both before any are set.
        /// </summary>
        protected ListImplementationBase()
        {
            _items = new ViewableCollection<T>();
            _filterManager = new FilterManager<T>(_items);
        }

        public event EventHandler<T> OnItemSelected;
        public event EventHandler OnShowFilterSelector;
        public event EventHandler OnDesignClicked;

        public ViewableCollection<T> Items
        {
            get => _items;
            set
            {
                _items = value;
                OnItemsChanged();
            }
        }

        public FilterManager<T> FilterManager
        {
            get => _filterManager;
            set
            {
                if (_filterManager == value)
                    return;
                // The handler moves to the new manager only while listening; otherwise
                // SetListeners attaches it later.
                if (_filterManager != null && _listening)
                    _filterManager.FilterChanged -= FilterManager_FilterChanged;
                _filterManager = value;
                if (_filterManager != null && _listening)
                    _filterManager.FilterChanged += FilterManager_FilterChanged;
                UpdateListToolbar();
            }
        }

        public abstract Func<T, string> ItemTitleSelector { get; set; }

        public abstract Func<T, object> SectionSelector { get; set; }

        public abstract string SearchText { get; set; }

        public bool IsDesignAllowed { get; set; }

        public Toolbar ListToolbar
        {
            get => _listToolbar;
            set
            {
                _listToolbar = value;
                UpdateListToolbar();
            }
        }

        protected abstract View ListHostView { get; }

        protected abstract void OnItemsChanged();

        protected abstract void AttachList();

        protected abstract void DetachList();

        public abstract void ScrollToItem(T item, bool animated);

        protected void RaiseItemSelected(T item) => OnItemSelected?.Invoke(this, item);

        public void SetListeners()
        {
            // Repeated calls are ignored, so handlers are not attached twice.
            if (_listening)
                return;
            _listening = true;
            // The list is attached first, and the filter bar is refreshed after the handlers are
            // in place, so it shows the current filters on each start.
            AttachList();
            if (_filterManager != null)
                _filterManager.FilterChanged += FilterManager_FilterChanged;
            if (_listToolbar != null)
                _listToolbar.Click += ListToolbar_Click;
            AttachBottomToolbar();
            UpdateListToolbar();
            OnListeningChanged();
        }

        public void UnsetListeners()
        {
            if (!_listening)
                return;
            _listening = false;
            DetachList();
            if (_filterManager != null)
                _filterManager.FilterChanged -= FilterManager_FilterChanged;
            if (_listToolbar != null)
                _listToolbar.Click -= ListToolbar_Click;
            OnListeningChanged();
        }

        /// <summary>
        /// Whether the host has set the listeners: from its start until its stop (an activity's
        /// until it is destroyed).
        /// </summary>
        protected bool IsListening => _listening;

        protected virtual void OnListeningChanged()
        {
        }

        public void OnDestroyHost()
        {
            // View references are dropped after unsubscribing; the bottom menu items are kept.
            UnsetListeners();
            _searchView = null;
            _searchMenuItem = null;
            _listToolbar = null;
            _bottomToolbar = null;
        }

        private void FilterManager_FilterChanged(object sender, EventArgs e) => UpdateListToolbar();

        private void ListToolbar_Click(object sender, EventArgs e) => OnShowFilterSelector?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// The filter bar shows while filters are on, with their names.
        /// </summary>
        private void UpdateListToolbar()
        {
            if (_listToolbar == null)
                return;
            // HasFilters == true also covers a null manager. With no filters on, or an empty text,
            // the bar is hidden.
            var text = _filterManager?.HasFilters == true ? _filterManager.EnabledFiltersText : null;
            _listToolbar.Title = text;
            _listToolbar.Visibility = string.IsNullOrEmpty(text) ? ViewStates.Gone : ViewStates.Visible;
        }

        public void AddBottomMenuItem(ActionMenuItem item)
        {
            _bottomMenuItems.Add(item);
            AttachBottomToolbar();
        }

        private void AttachBottomToolbar()
        {
            // Nothing happens until an item exists and the host view's root holds the bottom
            // toolbar. SetListeners calls this again, so items added before the view existed still
            // appear.
            if (_bottomMenuItems.Count == 0)
                return;
            var toolbar = ListHostView?.RootView.FindViewById<Toolbar>(Resource.Id.toolbar_bottom);
            if (toolbar == null)
                return;
            // The click handler is added once per toolbar instance and looks items up by id, so
            // items added later are still found.
            if (_bottomToolbar != toolbar)
            {
                _bottomToolbar = toolbar;
                _bottomToolbar.MenuItemClick += (sender, args) =>
                {
                    var selected = _bottomMenuItems.Find(i => i.Id == args.Item.ItemId);
                    selected?.OnSelected?.Invoke(selected, args.Item);
                };
            }
            // The menu is rebuilt from the list each time, so items appear in the order they were
            // added.
            _bottomToolbar.Menu.Clear();
            foreach (var item in _bottomMenuItems)
                _bottomToolbar.Menu.Add(item);
            _bottomToolbar.Visibility = ViewStates.Visible;
        }

        public bool OnCreateOptionsMenu(IMenu menu, Context themedContext)
        {
            // A new search view is made for each menu and seeded with the current search text,
            // without submitting it.
            _searchView = new SearchView(themedContext);
            _searchView.SetQuery(SearchText, false);
            // Typing and submitting both set SearchText, which the subclass applies to the list.
            _searchView.QueryTextChange += (sender, args) =>
            {
                SearchText = args.NewText;
                args.Handled = true;
            };
            _searchView.QueryTextSubmit += (sender, args) =>
            {
                SearchText = args.Query;
                args.Handled = true;
            };
            _searchMenuItem = menu.Add(0, SearchItemId, 0, Resources.Search);
            _searchMenuItem.SetActionView(_searchView);
            // CollapseActionView lets the search item open into the search view and close again.
            _searchMenuItem.SetShowAsAction(ShowAsAction.IfRoom | ShowAsAction.CollapseActionView);
            menu.Add(0, FilterItemId, 1, Resources.Filter).SetShowAsAction(ShowAsAction.IfRoom);
            menu.Add(0, DesignItemId, 2, Resources.Design).SetShowAsAction(ShowAsAction.Never);
            return true;
        }

        public bool OnPrepareOptionsMenu(IMenu menu)
        {
            // The filter item shows only while the manager has filters, and the design item only
            // when IsDesignAllowed is set.
            menu.FindItem(FilterItemId)?.SetVisible(_filterManager?.HasFilters == true);
            menu.FindItem(DesignItemId)?.SetVisible(IsDesignAllowed);
            return true;
        }

        public bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case FilterItemId:
                    OnShowFilterSelector?.Invoke(this, EventArgs.Empty);
                    return true;
                case DesignItemId:
                    OnDesignClicked?.Invoke(this, EventArgs.Empty);
                    return true;
            }
            // The search item and unknown ids return false, leaving them to the host and the
            // platform.
            return false;
        }

        public void SetSearchViewQuery(string query, bool submit = true)
        {
            // When a search view exists, the item is expanded and the query set there too.
            // SearchText is then set directly, so the query applies even before the menu exists.
            if (_searchView != null)
            {
                _searchMenuItem?.ExpandActionView();
                _searchView.SetQuery(query, submit);
            }
            SearchText = query;
        }
    }
}
