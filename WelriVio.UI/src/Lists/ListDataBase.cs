using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WelriVio.UI.Controls;
using WelriVio.UI.Data;
using WelriVio.UI.Filters;
using WelriVio.UI.Observables;
using WelriVio.UI.Summaries;
using WelriVio.Utility;

namespace WelriVio.UI.Lists
{
    /// <summary>
    /// The data of a list screen: its items, shown filtered by the filter manager and the search
    /// term and ordered by OnSortItem, the selected item, and the loading of the items by
    /// OnUpdateAsync, page by page when they come from a data loader.
    /// </summary>
    public abstract class ListDataBase<T> : ViewModelBase, IListData
    {
        /// <summary>
        /// Items read from a data loader at a time.
        /// </summary>
        public const int PageSize = 50;

        private readonly object _updateLock = new object();
        private T _selectedItem;
        private string _searchTerm;
        private string _searchTermInput;
        private SummaryDef _itemSummaryDef;
        private SummarySearchIndex _searchIndex;
        private Func<T, string> _titleSelector;
        private Func<T, object> _sectionSelector;
        private bool _isUpdating;
        private bool _isUpdatingItems;
        private bool _hasMoreItems;
        private bool _allowItemSelection = true;
        private Task _currentUpdate;
        private Task _queuedUpdate;
        private CancellationTokenSource _updateCancel;
        private IDataLoader<T> _dataLoader;
        private Func<T, bool> _dataLoaderSelection;

        protected ListDataBase() : this(null)
        {
        }

        protected ListDataBase(ISummaryDefController summaryDefController)
        {
            SummaryDefController = summaryDefController;
            Items = new ViewableCollection<T>();
            FilterManager = new FilterManager<T>(Items);
            Items.Filter = OnFilterItem;
            Items.Sort = OnSortItem;
        }

        public event EventHandler SelectedItemChanged;

        public event EventHandler<ScrollToItemEventArgs> ScrollToItemEvent;

        public ISummaryDefController SummaryDefController { get; }

        public ViewableCollection<T> Items { get; }

        IReadOnlyList<object> IListData.Items => Items.Cast<object>().ToArray();

        public FilterManager<T> FilterManager { get; }

        public ScrollPosition SavedScrollPosition { get; set; }

        public bool IsClickEnabled { get; set; } = true;

        /// <summary>
        /// Whether a tapped item may become the selected item.
        /// </summary>
        public bool AllowItemSelection
        {
            get => _allowItemSelection;
            set => SetProperty(ref _allowItemSelection, value);
        }

        public T SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (SetProperty(ref _selectedItem, value))
                {
                    OnSelectedItemChanged();
                    SelectedItemChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The text searched for in the items; items that do not match it are hidden.
        /// </summary>
        public string SearchTerm
        {
            get => _searchTerm;
            set
            {
                if (SetProperty(ref _searchTerm, value))
                {
                    OnSearchTermChanged();
                }
            }
        }

        /// <summary>
        /// The search text as typed; it becomes the search term.
        /// </summary>
        public string SearchTermInput
        {
            get => _searchTermInput;
            set
            {
                if (SetProperty(ref _searchTermInput, value))
                {
                    SearchTerm = value;
                }
            }
        }

        /// <summary>
        /// The summary definition items are shown and searched with.
        /// </summary>
        public SummaryDef ItemSummaryDef
        {
            get => _itemSummaryDef;
            set
            {
                if (SetProperty(ref _itemSummaryDef, value))
                {
                    _searchIndex = null;
                }
            }
        }

        /// <summary>
        /// Gives the heading an item is listed under.
        /// </summary>
        public Func<T, string> TitleSelector
        {
            get => _titleSelector;
            set => SetProperty(ref _titleSelector, value);
        }

        /// <summary>
        /// Gives the section an item is listed in.
        /// </summary>
        public Func<T, object> SectionSelector
        {
            get => _sectionSelector;
            set => SetProperty(ref _sectionSelector, value);
        }

        public bool IsUpdating
        {
            get => _isUpdating;
            private set => SetProperty(ref _isUpdating, value);
        }

        /// <summary>
        /// True while items are being read from a data loader.
        /// </summary>
        public bool IsUpdatingItems
        {
            get => _isUpdatingItems;
            private set => SetProperty(ref _isUpdatingItems, value);
        }

        /// <summary>
        /// True when the data loader holds more items than have been read.
        /// </summary>
        public bool HasMoreItems
        {
            get => _hasMoreItems;
            private set => SetProperty(ref _hasMoreItems, value);
        }

        /// <summary>
        /// Reloads the items. While an update runs, force cancels it and starts over; otherwise
        /// one more update follows it, since it may have read the data before the change.
        /// </summary>
        public Task UpdateAsync(bool force = false)
        {
            lock (_updateLock)
            {
                if (_currentUpdate == null || _currentUpdate.IsCompleted)
                {
                    return _currentUpdate = RunUpdateAsync(false);
                }

                if (force)
                {
                    _updateCancel.Cancel();
                    _queuedUpdate = null;
                    return _currentUpdate = RunUpdateAsync(false);
                }

                return _queuedUpdate ?? (_queuedUpdate = _currentUpdate = RunAfterAsync(_currentUpdate));
            }
        }

        private async Task RunAfterAsync(Task previous)
        {
            await Task.WhenAny(previous);
            lock (_updateLock)
            {
                _queuedUpdate = null;
            }

            await RunUpdateAsync(false);
        }

        /// <summary>
        /// Reads the next page of items while there are more.
        /// </summary>
        public Task ContinueUpdateAsync()
        {
            lock (_updateLock)
            {
                if (_currentUpdate != null && !_currentUpdate.IsCompleted)
                {
                    return _currentUpdate;
                }

                if (!HasMoreItems)
                {
                    return Task.CompletedTask;
                }

                return _currentUpdate = RunUpdateAsync(true);
            }
        }

        public async Task WaitForUpdateAsync()
        {
            Task update;
            lock (_updateLock)
            {
                update = _currentUpdate;
            }

            if (update != null)
            {
                try
                {
                    await update;
                }
                catch (OperationCanceledException)
                {
                }
            }
        }

        /// <summary>
        /// Cancels a running update and waits for it to stop.
        /// </summary>
        public async Task CancelUpdateAsync()
        {
            lock (_updateLock)
            {
                _updateCancel?.Cancel();
            }

            await WaitForUpdateAsync();
        }

        public void RefreshFilter()
        {
            Items.RefreshFilter();
        }

        private async Task RunUpdateAsync(bool continueUpdate)
        {
            var cancel = new CancellationTokenSource();
            var previous = Interlocked.Exchange(ref _updateCancel, cancel);
            previous?.Dispose();
            IsUpdating = true;
            try
            {
                if (!continueUpdate)
                {
                    _dataLoader?.Dispose();
                    _dataLoader = null;
                    HasMoreItems = false;
                    _searchIndex = null;
                }

                await OnUpdateAsync(continueUpdate, cancel.Token);
            }
            finally
            {
                if (ReferenceEquals(_updateCancel, cancel))
                {
                    IsUpdating = false;
                }
            }
        }

        protected virtual Task OnUpdateAsync(bool continueUpdate, CancellationToken cancelToken)
        {
            return continueUpdate ? ReadDataLoaderPageAsync(cancelToken) : OnUpdateAsync(cancelToken);
        }

        protected virtual Task OnUpdateAsync(CancellationToken cancelToken)
        {
            return OnUpdateAsync();
        }

        protected virtual Task OnUpdateAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Reads the first page of the loader into Items, and keeps the loader for
        /// ContinueUpdateAsync. The first item read for which isSelected holds becomes the
        /// selected item.
        /// </summary>
        protected async Task AddDataLoaderItemsAsync(IDataLoader<T> dataLoader, CancellationToken cancelToken, Func<T, bool> isSelected = null)
        {
            if (dataLoader == null)
            {
                throw new ArgumentNullException(nameof(dataLoader));
            }

            _dataLoader?.Dispose();
            _dataLoader = dataLoader;
            _dataLoaderSelection = isSelected;
            dataLoader.Begin(cancelToken);
            await ReadDataLoaderPageAsync(cancelToken);
        }

        private async Task ReadDataLoaderPageAsync(CancellationToken cancelToken)
        {
            var loader = _dataLoader;
            if (loader == null)
            {
                HasMoreItems = false;
                return;
            }

            IsUpdatingItems = true;
            try
            {
                var result = await loader.ReadAsync(PageSize);
                if (cancelToken.IsCancellationRequested || result.IsCancelled || !ReferenceEquals(loader, _dataLoader))
                {
                    return;
                }

                using (Items.DeferRefresh())
                {
                    foreach (var item in result.Items)
                    {
                        Items.Add(item);
                        if (_dataLoaderSelection != null && _dataLoaderSelection(item))
                        {
                            _dataLoaderSelection = null;
                            SelectedItem = item;
                        }
                    }
                }

                _searchIndex = null;
                HasMoreItems = !result.IsComplete;
            }
            finally
            {
                IsUpdatingItems = false;
            }
        }

        /// <summary>
        /// Whether the item is shown: it must pass the enabled filters and match the search term.
        /// </summary>
        protected virtual bool OnFilterItem(T item)
        {
            if (!FilterManager.Match(item))
            {
                return false;
            }

            return string.IsNullOrEmpty(SearchTerm) || OnMatchSearchTerm(item);
        }

        /// <summary>
        /// Orders two items; 0 keeps them in the order they were added.
        /// </summary>
        protected virtual int OnSortItem(T x, T y)
        {
            return 0;
        }

        protected virtual bool OnMatchSearchTerm(T item)
        {
            return OnMatchSearchTerm(GetSummaryDefForItem(item), GetSummaryItemForItem(item));
        }

        /// <summary>
        /// Whether the item's summary shows every word of the search term. Items of the list's own
        /// definition are looked up in an index built once per update.
        /// </summary>
        protected virtual bool OnMatchSearchTerm(SummaryDef summaryDef, object item)
        {
            if (summaryDef == null || item == null)
            {
                return false;
            }

            if (IsUpdating || summaryDef != _itemSummaryDef)
            {
                return summaryDef.MatchFilter(SearchTerm, item);
            }

            if (_searchIndex == null)
            {
                _searchIndex = new SummarySearchIndex(summaryDef)
                {
                    Items = Items.GetEnumerableIncludingFiltered().Select(GetSummaryItemForItem).Where(x => x != null).ToArray(),
                };
            }

            _searchIndex.SearchTerm = SearchTerm;
            return _searchIndex.Match(item);
        }

        public virtual SummaryDef GetSummaryDefForItem(T item)
        {
            return ItemSummaryDef;
        }

        protected virtual object GetSummaryItemForItem(T item)
        {
            return item;
        }

        protected virtual void OnSearchTermChanged()
        {
            RefreshFilter();
        }

        protected virtual void OnSelectedItemChanged()
        {
        }

        /// <summary>
        /// Opens the designer of the items' summary definition.
        /// </summary>
        public Task<bool> OpenSummaryDefDesignerAsync()
        {
            return OnOpenSummaryDefDesigner();
        }

        protected virtual Task<bool> OnOpenSummaryDefDesigner()
        {
            if (SummaryDefController == null)
            {
                return Task.FromResult(false);
            }

            return SummaryDefController.OpenSummaryDefDesigner(typeof(T), ItemSummaryDef?.LayoutName, Items.Take(PageSize).Select(GetSummaryItemForItem).ToArray());
        }
    }
}
