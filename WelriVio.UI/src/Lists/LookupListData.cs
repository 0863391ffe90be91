/*
 * Backs a lookup dialog's list: a LookupRequest supplies title, filters, summary layout, a data
 * provider and quick-item settings, and LoadRequest turns these into LookupItem rows. Each refresh
 * in OnUpdateAsync rebuilds Items with the special rows (None, search, unknown) first, then
 * favorite and recently used rows, then the provider's data rows. Favorite and recently used keys
 * are read from settings sub-groups on load and written back by UpdateQuickSelectItems. Filter and
 * search changes either requery the provider or refilter locally, depending on the request's
 * flags. GetResult turns the selected row into a typed LookupResult, and LookupDialogFilter lets a
 * LookupFilter predicate run against rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.UI.Data;
using WelriVio.UI.Filters;
using WelriVio.UI.Lookups;
using WelriVio.UI.Observables;
using WelriVio.UI.Properties;
using WelriVio.UI.Services;
using WelriVio.UI.Summaries;
using WelriVio.Utility;

namespace WelriVio.UI.Lists
{
    /// <summary>
    /// Request must be set through LoadRequest before any refresh, filter or search event, because
    /// nearly every member reads Request without a null check.
    /// </summary>
    public class LookupListData : ListDataBase<LookupItem>
    {
        /// <summary>
        /// Its text comes from the request in LoadRequest, and OnUpdateAsync shows it only when
        /// that text is non-empty.
        /// </summary>
        public LookupItem UnknownItem { get; } = new LookupItem(LookupItemType.Unknown, string.Empty);
        /// <summary>
        /// Its text mirrors the current search term (see OnSearchTermChanged), and OnFilterItem
        /// hides it while the term is empty.
        /// </summary>
        public LookupItem SearchItem { get; } = new LookupItem(LookupItemType.Search, string.Empty);

        /// <summary>
        /// These rows survive refreshes: OnUpdateAsync clears Items and then adds these collections
        /// back.
        /// </summary>
        public ObservableCollection<LookupItem> RecentlyUsedItems { get; set; } = new ObservableCollection<LookupItem>();
        public ObservableCollection<LookupItem> FavoriteItems { get; set; } = new ObservableCollection<LookupItem>();

        public LookupRequest Request { get; private set; }
        public string Title
        {
            get { return _title; }
            private set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged(()=>Title);
                }
            }
        }

        public ObservableCollection<LookupDialogFilter> Filters
        {
            get { return _filters; }
            set
            {
                if (_filters != value)
                {
                    _filters = value;
                    OnPropertyChanged(()=>Filters);
                }
            }
        }

        public LookupDialogFilter SelectedFilter
        {
            // The selected filter is the first enabled one in list order, or null when there are
            // no filters or none is enabled.
            get { return Filters?.FirstOrDefault(x => x.IsEnabled); }
            set
            {
                // A null value is ignored, so the setter can enable a filter but never clear the
                // selection.
                if (value != null)
                {
                    value.IsEnabled = true;
                    OnPropertyChanged(()=>SelectedFilter);
                }
            }
        }

        public LookupListData(ISummaryDefController summaryDefController) : base(summaryDefController)
        {
            // Filter changes go through FilterManagerOnFilterChanged, which chooses between a full
            // requery and a local refresh, and CalculateTally adjusts the counts reported for the
            // list.
            FilterManager.AutoRefresh = false;
            FilterManager.FilterChanged += FilterManagerOnFilterChanged;
            FilterManager.CalculateTally += FilterManager_CalculateTally;
        }

        /// <summary>
        /// Section keys returned by DefaultGroupSelector, which place each row under recently used,
        /// favorites or the rest.
        /// </summary>
        public const char RecentlyUsedItemsSection = '●';
        public const char FavoritesSection = '★';
        public const char RemainingItemsSection = '○';

        /// <summary>
        /// Names of the settings sub-groups; inside each, the key list is stored under
        /// QuickItemSettings.ListName.
        /// </summary>
        public const string LookupRecentlyUsedSettingsGroup = "LookupRecentlyUsed";
        public const string LookupFavoriteSettingsGroup = "LookupFavorite";

        /// <summary>
        /// Number of None, search and unknown rows added by the current refresh; reset at the start
        /// of OnUpdateAsync.
        /// </summary>
        private int _specialItemCount;    
        private void FilterManager_CalculateTally(object sender, ItemTallyEventArgs e)
        {
            // Favorite and recently used rows repeat data items, so they are taken out of the
            // tally; for example, Total 50 with None and Search rows (special count 2) and 3 quick
            // rows gives 45.
            var recUsedCount = Items.Where(x=>x.ItemType == LookupItemType.Favorite || x.ItemType == LookupItemType.RecentlyUsed).Count();
            // A server-side query owns the total, so a missing request or either query flag blanks
            // it.
            if (Request == null || Request.QueryOnFilter || Request.QueryOnSearch)
            {
                // we are running query on server so count is returned from server
                e.Total = null;
            }
            else if (e.Total != null)
            {
                e.Total = e.Total.Value - _specialItemCount - recUsedCount;
            }
            // Count is reduced only by the quick rows, not by the special rows.
            if (e.Count != null)
            {
                e.Count = e.Count.Value - recUsedCount;
            }
        }

        protected override Task<bool> OnOpenSummaryDefDesigner()
        {
            // Opens the designer for the request's type and the current layout, and yields false
            // when there is no controller.
            if (SummaryDefController != null)
                return SummaryDefController.OpenSummaryDefDesigner(Request.Type, ItemSummaryDef.LayoutName, null);
            return Task.FromResult(false);
        }

        private string _title = string.Empty;
        private ObservableCollection<LookupDialogFilter> _filters = new ObservableCollection<LookupDialogFilter>();

        /// <summary>
        /// Being async void, callers cannot await completion, and Request is assigned first because
        /// every later step reads it.
        /// </summary>
        public async void LoadRequest(LookupRequest request)
        {
            Request = request;
            Title = request.Title;
            if (request.GroupSelector != null)
            {
                // The request's selector receives the wrapped object, not the LookupItem row.
                SectionSelector = x => request.GroupSelector(x.Item);
            }
            else if (request.QuickItemSettings != null && request.QuickItemSettings.Options != QuickItemOptions.None)
            {
                SectionSelector = x => DefaultGroupSelector(x);
            }
            // Null text keeps the unknown row out of OnUpdateAsync when unknown values are not
            // allowed.
            UnknownItem.Text = request.AllowUnknown ? request.UnknownItem : null;
            if (Request.Filters != null)
            {
                // Each request filter is wrapped, registered with the filter manager and listed;
                // without request filters the existing collection is kept.
                Filters = new ObservableCollection<LookupDialogFilter>();
                foreach (var f in Request.Filters)
                {
                    var lookup = new LookupDialogFilter(f);
                    FilterManager.AddFilter(lookup);
                    Filters.Add(lookup);
                }
            }
            // Enables the first filter, so the initial query uses it.
            SelectedFilter = Filters?.FirstOrDefault();
            // Falls back to the "Lookup" layout when the request names none.
            ItemSummaryDef = SummaryDefController.GetSummaryDef(Request.Type, Request.LayoutName ?? "Lookup");
            if (Request.QuickItemSettings != null)
            {
                _recentlyUsedItemIds = Request.QuickItemSettings.Settings.GetSubGroup(LookupRecentlyUsedSettingsGroup).GetList(Request.QuickItemSettings.ListName);
                _favoriteItemIds = Request.QuickItemSettings.Settings.GetSubGroup(LookupFavoriteSettingsGroup).GetList(Request.QuickItemSettings.ListName);
            }
            // With a retriever, quick rows are fetched by key before the list update so
            // OnUpdateAsync includes them; without one, they are found afterwards among the loaded
            // data rows.
            if (Request.SummaryRetriever != null)
            {
                await LoadQuickSelectItems();
            }
            await UpdateAsync(true);
            if (Request.SummaryRetriever == null)
            {
                LoadQuickSelectItemsWithoutSummaryRetriever();
            }
        }

        private IEnumerable<string> _recentlyUsedItemIds;
        private IEnumerable<string> _favoriteItemIds;

        /// <summary>
        /// Orders favorites before recently used, and both before data rows; two rows of the same
        /// one of these types compare equal, and None, search and unknown rows fall through to the
        /// base comparison.
        /// </summary>
        protected override int OnSortItem(LookupItem x, LookupItem y)
        {
            if (x.ItemType == LookupItemType.Favorite && y.ItemType == LookupItemType.Item)
                return -1;
            if (x.ItemType == LookupItemType.Item && y.ItemType == LookupItemType.Favorite)
                return 1;
            if (x.ItemType == LookupItemType.RecentlyUsed && y.ItemType == LookupItemType.Item)
                return -1;
            if (x.ItemType == LookupItemType.Item && y.ItemType == LookupItemType.RecentlyUsed)
                return 1;
            if (x.ItemType == LookupItemType.Favorite && y.ItemType == LookupItemType.RecentlyUsed)
                return -1;
            if (x.ItemType == LookupItemType.RecentlyUsed && y.ItemType == LookupItemType.Favorite)
                return 1;
            if (x.ItemType == LookupItemType.Item && y.ItemType == LookupItemType.Item)
                return 0;
            if (x.ItemType == LookupItemType.Favorite && y.ItemType == LookupItemType.Favorite)
                return 0;
            if (x.ItemType == LookupItemType.RecentlyUsed && y.ItemType == LookupItemType.RecentlyUsed)
                return 0;
            return base.OnSortItem(x, y);
        }

        private async Task LoadQuickSelectItems()
        {
            // The retriever is called once per enabled list with the stored keys, and each
            // returned object becomes a new row, favorites first.
            if (Request.QuickItemSettings == null || Request.QuickItemSettings.Options == QuickItemOptions.None)
                return;
            if (Request.QuickItemSettings.Options.HasFlag(QuickItemOptions.Favorites))
            {
                if (_favoriteItemIds != null && Request.SummaryRetriever != null)
                {
                    foreach (var x in await Request.SummaryRetriever(_favoriteItemIds))
                    {
                        FavoriteItems.Add(new LookupItem(LookupItemType.Favorite, x));
                    }
                }
            }
            if (Request.QuickItemSettings.Options.HasFlag(QuickItemOptions.RecentlyUsed))
            {
                if (_recentlyUsedItemIds != null && Request.SummaryRetriever != null)
                {
                    foreach (var x in await Request.SummaryRetriever(_recentlyUsedItemIds))
                    {
                        RecentlyUsedItems.Add(new LookupItem(LookupItemType.RecentlyUsed, x));
                    }
                }
            }
        }

        private void LoadQuickSelectItemsWithoutSummaryRetriever()
        {
            // Rebuilds both quick collections by matching stored keys against data rows that
            // expose ISummaryKey.
            if (Request.QuickItemSettings == null || Request.QuickItemSettings.Options == QuickItemOptions.None)
                return;
            RecentlyUsedItems.Clear();
            FavoriteItems.Clear();
            // A snapshot is iterated because the loop adds rows to Items.
            foreach (var item in Items.ToArray())
            {
                var summaryKey = item.Item as ISummaryKey;
                if (summaryKey != null)
                {
                    if (Request.QuickItemSettings.Options.HasFlag(QuickItemOptions.RecentlyUsed) && _recentlyUsedItemIds != null &&
                        _recentlyUsedItemIds.Contains(summaryKey.KeyForSummary))
                    {
                        var rec = new LookupItem(LookupItemType.RecentlyUsed, item.Item);
                        RecentlyUsedItems.Add(rec);
                        // A row that is also a favorite is kept out of Items here, so it shows
                        // once, under favorites.
                        if (_favoriteItemIds == null || !_favoriteItemIds.Contains(summaryKey.KeyForSummary))
                        {
                            Items.Add(rec);
                        }
                    }
                    if (Request.QuickItemSettings.Options.HasFlag(QuickItemOptions.Favorites) && _favoriteItemIds != null &&
                        _favoriteItemIds.Contains(summaryKey.KeyForSummary))
                    {
                        var fav = new LookupItem(LookupItemType.Favorite, item.Item);
                        FavoriteItems.Add(fav);
                        Items.Add(fav);
                    }
                }
            }
        }

        public void UpdateQuickSelectItems()
        {
            // Saves the quick lists: each stored list is cleared and then refilled with the keys
            // in collection order, skipping rows without a key.
            if (Request.QuickItemSettings == null)
                return;
            ISettings group = Request.QuickItemSettings.Settings.GetSubGroup(LookupRecentlyUsedSettingsGroup);
            ISettings favoritesGroup = Request.QuickItemSettings.Settings.GetSubGroup(LookupFavoriteSettingsGroup);
            if (Request.QuickItemSettings.Options.HasFlag(QuickItemOptions.RecentlyUsed))
            {
                group.Clear(Request.QuickItemSettings.ListName);
                foreach (var item in RecentlyUsedItems)
                {
                    var keySource = item.Item as ISummaryKey;
                    if (!string.IsNullOrEmpty(keySource?.KeyForSummary))
                        group.AddToList(Request.QuickItemSettings.ListName, keySource.KeyForSummary, maxNumber:5);
                }
            }
            if (Request.QuickItemSettings.Options.HasFlag(QuickItemOptions.Favorites))
            {
                favoritesGroup.Clear(Request.QuickItemSettings.ListName);
                foreach (var item in FavoriteItems)
                {
                    var keySource = item.Item as ISummaryKey;
                    if (!string.IsNullOrEmpty(keySource?.KeyForSummary))
                        favoritesGroup.AddToList(Request.QuickItemSettings.ListName, keySource.KeyForSummary);
                }
            }
        }

        protected override async Task OnUpdateAsync(System.Threading.CancellationToken cancelToken)
        {
            // The provider query is built from the current search term and the selected filter's
            // LookupFilter.
            var query = new LookupQuery
            {
                SearchTerm = SearchTerm,
                Filter = SelectedFilter?.LookupFilter
            };

            // Selection and the special-row count are reset because every row is rebuilt below.
            Items.Clear();
            SelectedItem = null;
            _specialItemCount = 0;
            
            if (Request.AllowNull)
            {
                Items.Add(LookupItem.None);
                UpdateSpecialItemsCount(LookupItem.None);
            }
            if (Request.AllowUnknown)
            {
                Items.Add(SearchItem);
                UpdateSpecialItemsCount(SearchItem);
                // The unknown row appears only with non-empty text, and then becomes the initial
                // selection.
                if (!string.IsNullOrEmpty(UnknownItem.Text))
                {
                    Items.Add(UnknownItem);
                    UpdateSpecialItemsCount(UnknownItem);
                    SelectedItem = UnknownItem;
                }
            }
            foreach (var fav in FavoriteItems)
            {
                Items.Add(fav);
            }
            foreach (var rec in RecentlyUsedItems)
            {
                ISummaryKey keyForSummary = rec.Item as ISummaryKey;
                // Recently used rows whose key is also a stored favorite are skipped, matching the
                // rule in LoadQuickSelectItemsWithoutSummaryRetriever.
                if (_favoriteItemIds == null || !_favoriteItemIds.Contains(keyForSummary.KeyForSummary))
                {
                    Items.Add(rec);
                }
            }
            // None is preselected only if nothing else is selected yet and the request's predicate
            // accepts null.
            if (Request.AllowNull && SelectedItem == null && Request.SelectedItemPredicate(null))
            {
                SelectedItem = LookupItem.None;
            }
            // Provider objects are wrapped as data rows, and the selection predicate is applied to
            // data rows only, never to quick or special rows.
            var dataLoader = Request.DataProvider(query).Select(x => new LookupItem(LookupItemType.Item, x));
            await AddDataLoaderItemsAsync(dataLoader, cancelToken, x => (x.ItemType == LookupItemType.Item && Request.SelectedItemPredicate(x.Item)));
        }

        private void UpdateSpecialItemsCount(LookupItem item)
        {
            // Counts the row only if it is actually present in Items.
            if (Items.Contains(item))
                _specialItemCount++;
        }

        private async void FilterManagerOnFilterChanged(object sender, EventArgs eventArgs)
        {
            // QueryOnFilter sends the new filter to the provider with a full update; otherwise the
            // loaded rows are only refiltered.
            if (Request.QueryOnFilter)
            {
                await UpdateAsync(true);
            }
            else
            {
                RefreshFilter();
            }
        }

        protected override async void OnSearchTermChanged()
        {
            // Updated before anything else so the search row shows the new term whichever path
            // runs.
            SearchItem.Text = SearchTerm;
            if (Request.QueryOnSearch)
            {
                await UpdateAsync(true);
            }
            else
            {
                base.OnSearchTermChanged();
            }
        }

        protected override bool OnFilterItem(LookupItem item)
        {
            // Hides the search row until the user has typed something.
            if (item.ItemType == LookupItemType.Search && string.IsNullOrEmpty(SearchTerm))
                return false;
            return base.OnFilterItem(item);
        }

        protected override bool OnMatchSearchTerm(LookupItem item)
        {
            // Special and quick rows match on their text, case-insensitively; for example "ab"
            // matches "Alabama", and rows with no text never match.
            if (item.ItemType != LookupItemType.Item)
                return item.Text != null && item.Text.IndexOf(SearchTerm, StringComparison.OrdinalIgnoreCase) >= 0;
            return OnMatchSearchTerm(ItemSummaryDef, item.Item);
        }

        protected override object GetSummaryItemForItem(LookupItem item)
        {
            // Summaries and search matching work on the wrapped object rather than the row.
            return item.Item;
        }

        public LookupResult<T> GetResult<T>()
        {
            // None or no selection gives default(T) with the filter cast to LookupFilter<T>, null
            // when that cast fails; search and unknown rows give an unknown result with their
            // text.
            var selectedItem = SelectedItem;
            if (selectedItem == null || selectedItem.ItemType == LookupItemType.None)
                return LookupResult<T>.Create(default(T), SelectedFilter?.LookupFilter as LookupFilter<T>);
            if (selectedItem.ItemType == LookupItemType.Search || selectedItem.ItemType == LookupItemType.Unknown)
                return LookupResult<T>.CreateUnknown(SelectedItem.Text);
            // The wrapped object is cast to T, so T must match the objects the provider returns,
            // or the cast throws.
            return LookupResult<T>.Create((T)selectedItem.Item, SelectedFilter?.LookupFilter as LookupFilter<T>);
        }

        private static Func<object, object> DefaultGroupSelector
        {
            get
            {
                // Returns the recently used or favorites section key by row type, and the
                // remaining section for every other row.
                return item =>
                {
                    var x = item as LookupItem;
                    if(item != null)
                    {
                        if (x.ItemType == LookupItemType.RecentlyUsed)
                            return RecentlyUsedItemsSection;
                        if (x.ItemType == LookupItemType.Favorite)
                            return FavoritesSection;
                    }
                    return RemainingItemsSection;
                };
            }
        }

        public bool IsItemInFavorites(LookupItem item)
        {
            // Membership is decided by summary key, not by row identity, and items without a key
            // are never favorites.
            var summaryKeyForItem = item.Item as ISummaryKey;
            if (summaryKeyForItem == null)
                return false;

            return FavoriteItems?.Select(x => (ISummaryKey) x.Item)
                                .Where(y => y.KeyForSummary == summaryKeyForItem.KeyForSummary)
                                .Any() ?? false;
        }

        /// <summary>
        /// Adds a new favorite row to both collections; the change is stored only when
        /// UpdateQuickSelectItems runs.
        /// </summary>
        public void FavoriteItem(LookupItem item)
        {
            var newFavoriteItem = new LookupItem(LookupItemType.Favorite, item.Item);
            FavoriteItems.Add(newFavoriteItem);
            Items.Add(newFavoriteItem);
        }

        /// <summary>
        /// Removal is by reference, so the recently used row itself must be passed, not the data
        /// row for the same object.
        /// </summary>
        public void ForgetItem(LookupItem item)
        {
            RecentlyUsedItems.Remove(item);
            Items.Remove(item);
        }

        /// <summary>
        /// As with ForgetItem, the favorite row itself is needed; GetMatchingItemFromFavorites
        /// finds it from a data row.
        /// </summary>
        public void UnfavoriteItem(LookupItem item)
        {
            FavoriteItems.Remove(item);
            Items.Remove(item);
        }

        /// <summary>
        /// Searches favorites in order for the first row with the same summary key, returning null
        /// when the item has no key or none matches.
        /// </summary>
        public LookupItem GetMatchingItemFromFavorites(LookupItem item)
        {
            var itemAsSummaryKey = item.Item as ISummaryKey;
            if (itemAsSummaryKey == null)
                return null;

            LookupItem matchingFavoriteItem = null;
            foreach (var favoriteItem in FavoriteItems)
            {
                ISummaryKey favoriteSummaryItem = favoriteItem.Item as ISummaryKey;
                if (favoriteSummaryItem != null && favoriteSummaryItem.KeyForSummary == itemAsSummaryKey.KeyForSummary)
                {
                    matchingFavoriteItem = favoriteItem; break;
                }
            }
            return matchingFavoriteItem;
        }
    }


    /// <summary>
    /// A list row with a type and either a wrapped object or display text; the object constructor
    /// leaves Text null and the text constructor leaves Item null.
    /// </summary>
    public class LookupItem : ObservableBase
    {
        /// <summary>
        /// A single shared row, so every list that allows null reuses this instance.
        /// </summary>
        public static readonly LookupItem None = new LookupItem(LookupItemType.None, Resources.None);
        
        public LookupItemType ItemType { get; }
        public object Item { get; private set; }

        private string _text;
        public string Text
        {
            get { return _text; }
            // SetProperty raises the change notification that bound views use to refresh the text.
            set { SetProperty(ref _text, value, nameof(Text)); }
        }

        public LookupItem(LookupItemType type, object item)
        {
            ItemType = type;
            Item = item;
        }

        public LookupItem(LookupItemType type, string text)
        {
            ItemType = type;
            Text = text;
        }

        public override string ToString()
        {
            // Yields null for rows built from an object, since those have no text.
            return Text?.ToString();
        }
    }

    public class LookupDialogFilter : Filter<LookupItem>
    {
        public LookupFilter LookupFilter { get; private set; }

        /// <summary>
        /// A LookupFilter without a predicate is passed to the base with a null predicate.
        /// </summary>
        public LookupDialogFilter(LookupFilter filter) : base(filter.Name, filter.Predicate == null ? null : CreatePredicate(filter))
        {
            LookupFilter = filter;
        }

        private static Predicate<LookupItem> CreatePredicate(LookupFilter filter)
        {
            // The filter's predicate is evaluated on the wrapped object, so special rows reach it
            // with a null Item.
            return li => filter.Predicate(li.Item);
        }
    }
}
