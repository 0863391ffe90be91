using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Details;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using WelriVio.UI.Observables;
using WelriVio.UI.Summaries;
using WelriVio.Utility;
using WelriVio.Framework.Profiles;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels
{
   /// <summary>
   /// Abstract base type for the view models of pages with lists where the user can search and filter items in them.
   /// </summary>
   /// <typeparam name="T">The type of the items in the list.</typeparam>
   public abstract class ListPageViewModel<T> : ViewModelBase, INavigationAware where T : class
   {
        private bool _isDesignerAllowed;
        private bool _focusKeyboard;
        private readonly ViewableCollection<T> _items = new ViewableCollection<T>();
        private T _selectedItem;
        private string _userFilter;
        private SummaryDef _smallDetail;
        private SummaryDef _largeDetail;
        private DetailDisplayState _state;
        private object[] _allItems = new object[0];
        private bool _loading = true;
        private bool _noItemsFound;
        private readonly IAppNavigationService _navigationService;
        private readonly ISummaryDefController _summaryDefController;
        private readonly ISettings _settings;
        private string _smallLayoutName;
        private string _largeLayoutName;
        private SummarySearchIndex _searchIndex;

        public bool IsDesignerAllowed
        {
            get => _isDesignerAllowed;
            set
            {
                if (_isDesignerAllowed != value)
                {
                    _isDesignerAllowed = value;
                    OnPropertyChanged(() => IsDesignerAllowed);
                }
            }
        }

        /// <summary>
        /// Updates which defines a specific time when the user interface manages focus to a value you specify.
        /// </summary>
        public bool FocusKeyboard
        {
            get => _focusKeyboard;

            set => SetProperty(ref _focusKeyboard, value);
        }

        /// <summary>
        /// Gets the filtered and sorted collection of items of the type T.
        /// </summary>
        public ViewableCollection<T> Items => _items;

        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        /// <value>The selected item.</value>
        public T SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    OnPropertyChanged(() => SelectedItem);
                }
            }
        }

        /// <summary>
        /// Gets or sets the filter string entered by the user.
        /// </summary>
        public string UserFilter
        {
            get => _userFilter;

            set
            {
                if (_userFilter != value)
                {
                    _userFilter = value;
                    OnPropertyChanged(() => UserFilter);
                    // Each change of the filter text refilters the whole list immediately.
                    RefreshFilter();
                }
            }
        }

        /// <summary>
        /// Gets or sets the small detail view definition used for the currently selected small list page.
        /// </summary>
        public SummaryDef SmallDetail
        {
            get => _smallDetail;

            set
            {
                if (_smallDetail != value)
                {
                    _smallDetail = value;
                    OnPropertyChanged(() => SmallDetail);
                }
            }
        }

        /// <summary>
        /// Gets or sets the large detail view definition used for the currently selected large list page.
        /// </summary>
        public SummaryDef LargeDetail
        {
            get => _largeDetail;

            set
            {
                if (_largeDetail != value)
                {
                    _largeDetail = value;
                    OnPropertyChanged(() => LargeDetail);
                }
            }
        }

        /// <summary>
        /// Gets or sets the state of the detail. If <see cref="DetailDisplayState.Small"/> a small list box is displayed,
        /// otherwise a big list box is displayed.
        /// </summary>
        /// <value>The state.</value>
        public DetailDisplayState State
        {
            get => _state;

            set
            {
                if (_state != value)
                {
                    _state = value;
                    OnPropertyChanged(() => State);
                    // Persisting here makes the chosen layout the default on the next visit,
                    // because OnNavigatedTo reads this same key back.
                    _settings.Set(nameof(State), State);
                    // The search index is built from the layout of the current state, so it must
                    // be discarded whenever the state changes or searches would match fields of
                    // the layout no longer shown.
                    _searchIndex = null;
                    RefreshFilter();
                }
            }
        }

        public bool NoItemsFound
        {
            get => _noItemsFound;
            set
            {
                if (_noItemsFound != value)
                {
                    _noItemsFound = value;
                    OnPropertyChanged(() => NoItemsFound);
                }
            }
        }

        /// <summary>
        /// Gets the item selction changed command.
        /// </summary>
        /// <value>The item selection changed command.</value>
        public ICommand ItemSelectionChangedCommand { get; private set; }

        ///<summary>
        /// Gets command for opening Summary Designer page
        ///</summary>
        public ICommand OpenSummaryDefDesignerCommand { get; private set; }
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ListPageViewModel{T}" /> class.
        /// </summary>
        public ListPageViewModel(IAppNavigationService navigationService, ISummaryDefController summaryDefController, ILocalProfile localProfile, string smallLayoutName, string largeLayoutName, string settingsProfileName)
        {
            _summaryDefController = summaryDefController;
            _navigationService = navigationService;
            IsDesignerAllowed = summaryDefController.IsDesignerAllowed;
            _settings = localProfile.Settings.GetSubGroup(settingsProfileName);
            // Bind to command
            ItemSelectionChangedCommand = Command.FromMethod<object>(ItemSelected);
            OpenSummaryDefDesignerCommand = Command.FromMethod(OpenSummaryDefDesigner);

            _smallLayoutName = smallLayoutName;
            _largeLayoutName = largeLayoutName;
            SmallDetail = _summaryDefController.GetSummaryDef(typeof(T), _smallLayoutName);
            LargeDetail = _summaryDefController.GetSummaryDef(typeof(T), _largeLayoutName);
            // Bind to some events
            Items.CollectionChanged += Items_CollectionChanged;
            Items.Filter = OnFilterItem;
            Items.Sort = OnSortItem;
        }

        private void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // An empty list only counts as "no items found" once loading has finished, so the
            // empty-state message does not flash while data is still arriving.
            NoItemsFound = !_loading && Items.Count == 0;
        }

        #endregion

        /// <summary>
        /// Derived classes define the list order; the comparison is used by the collection for
        /// every refresh.
        /// </summary>
        protected abstract int OnSortItem(T a, T b);

        protected virtual bool OnFilterItem(T item)
        {
            // An empty or null filter lets every item through without building an index.
            if (!string.IsNullOrEmpty(UserFilter))
            {
                // The index is built lazily on the first filtered item after any reset and then
                // reused for every remaining item of the same refresh pass, so it always covers
                // the whole _allItems array rather than only visible items.
                if (_searchIndex == null)
                {
                    var detail = (State == DetailDisplayState.Small) ? SmallDetail : LargeDetail;
                    _searchIndex = new SummarySearchIndex(detail);
                    _searchIndex.Items = _allItems;
                }
                _searchIndex.SearchTerm = UserFilter;
                return _searchIndex.Match(item);
            }

            return true;
        }

        private async void OpenSummaryDefDesigner()
        {
            bool? data = false;
            // Any state other than Small or Large leaves data false and opens no designer.
            switch (State)
            {
                case DetailDisplayState.Small:
                    {
                        data = await _summaryDefController.OpenSummaryDefDesigner(typeof(T), _smallLayoutName, Items);
                        break;
                    }
                case DetailDisplayState.Large:
                    {
                        data = await _summaryDefController.OpenSummaryDefDesigner(typeof(T), _largeLayoutName, Items);
                        break;
                    }
            }

            // Only a confirmed designer result (true) resets the index and refilters; false or
            // null leaves the current layout and index untouched.
            if (data == true)
            {
                _searchIndex = null;
                RefreshFilter();
            }
        }

        /// <summary>
        /// Called when the user navigates to this view model's view.
        /// </summary>
        /// <param name="e">Navigation event args.</param>
        public virtual async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            FocusKeyboard = true;
            // Setting State before loading items means the refresh it triggers runs against the
            // previous item array; the real list arrives in UpdateItemsAsync below. Small is the
            // default when nothing has been stored yet.
            State = _settings.GetEnum("State", DetailDisplayState.Small);
            await UpdateItemsAsync();
        }

        public virtual void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            // Navigation to the external pseudo-address keeps keyboard focus requested, so the
            // search box is still focused on return.
            if (e.Uri?.ToString() != "app://external")
            {
                FocusKeyboard = false;
            }
        }

        /// <summary>
        /// Called when the filter may have changed.
        /// </summary>
        private void RefreshFilter()
        {
            OnRefreshFilter();
        }

        /// <summary>
        /// Override to change how a refilter is performed; the default defers notifications so the
        /// refilter raises one update.
        /// </summary>
        protected virtual void OnRefreshFilter()
        {
            using (Items.DeferRefresh())
            {
                Items.RefreshFilter();
            }
        }

        /// <summary>
        /// Updates the items.
        /// </summary>
        protected async Task UpdateItemsAsync()
        {
            // Marking the list as loading again keeps NoItemsFound false while a reload is in
            // progress.
            _loading = true;

            var items = await OnLoadItems();

            // The array snapshot is what the search index is built over; it is replaced before the
            // index is reset so the next search never sees the old items.
            _allItems = items.ToArray();
            _searchIndex = null;
            // _loading is cleared before the collection is filled so the CollectionChanged handler
            // can report an empty result; while loading, NoItemsFound stays false.
            _loading = false;

            // Deferring the refresh batches the clear and all adds into one filter and sort pass
            // instead of one per item.
            using (Items.DeferRefresh())
            {
                Items.Clear();

                foreach (var item in items)
                {
                    Items.Add(item);
                }
            }

            OnItemsLoaded();
        }

        /// <summary>
        /// Derived classes must implement this method to return the items to the list.
        /// </summary>
        protected abstract Task<IEnumerable<T>> OnLoadItems();

        /// <summary>
        /// Hook called after every load once Items has been repopulated.
        /// </summary>
        protected virtual void OnItemsLoaded()
        {
        }

        /// <summary>
        /// Called when an item has been selected.
        /// </summary>
        /// <param name="args">The item selected by the user, or the click event args holding it.</param>
        private void ItemSelected(object args)
        {
            // The command may receive either the item itself or the click event args wrapping it;
            // anything else, or an item of another type, is ignored.
            var item = args as T;

            if (item == null && args is ItemClickEventArgs ec)
            {
                item = ec.ClickedItem as T;
            }

            if (item != null)
            {
                OnItemSelected(item);
            }
        }

        protected virtual void OnItemSelected(T item)
        {
        }
    }
}
