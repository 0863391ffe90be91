/*
 * A generic Android list screen base that owns a ListImplementation<T> and forwards its list state
 * (items, filters, selectors, adapter, search text, toolbar) to it. The constructor subscribes to
 * the implementation's item-selected, filter-selector and design events and sends them to virtual
 * hooks that subclasses override. OnCreate inflates the layout, shows the loading bar and, when a
 * barcode service exists, builds a scan menu item. OnStart and OnContentChanged look up the list
 * view and toolbar again between UnsetListeners and SetListeners calls. Menu callbacks go to the
 * implementation, and OnDestroy tears it down and drops the reference.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Dialogs;
using WelriVio.UI.Filters;
using WelriVio.UI.Services;
using WelriVio.Utility;
using IOPath = System.IO.Path;
using SearchView = AndroidX.AppCompat.Widget.SearchView;

namespace WelriVio.UI.Controls
{
    public abstract class ListActivity<T> : UmaActivity where T : class
    {
        public const int RequestCode_FilterSelector = 10001;        

        /// <summary>
        /// Assigned and made visible in OnCreate, so it is null until OnCreate has run.
        /// </summary>
        protected ProgressBar ProgressBar { get; private set;}

        /// <summary>
        /// Stays null when no barcode service is available; the menu methods check for null before
        /// using it.
        /// </summary>
        private ActionMenuItem _barcodeMenuItem;
        /// <summary>
        /// Set to null in OnDestroy; after that only SetSearchViewQuery tolerates the missing
        /// instance, and every other forwarding member would throw.
        /// </summary>
        private ListImplementation<T> _listImplementation;
        private bool _isNewButtonShown;
        /// <summary>
        /// The setter reapplies the floating button state at once; if the layout is not inflated
        /// yet, the button is not found and OnCreate applies the stored value later.
        /// </summary>
        public bool IsNewButtonShown
        {
            get => _isNewButtonShown;
            set
            {
                _isNewButtonShown = value;
                UpdateNewButtonBehaviour();
            }
        }

        /// <summary>
        /// The event handlers are attached once here and are not detached anywhere in this class.
        /// </summary>
        internal ListActivity(ListImplementation<T> listImplementation)
        {
            _listImplementation = listImplementation;
            _listImplementation.OnItemSelected += (sender, item) => OnItemSelected(item);
            _listImplementation.OnShowFilterSelector += (sender, args) => OnShowFilterSelector();
            _listImplementation.OnDesignClicked += (sender, args) => OnDesignClicked();
        }

        protected ListActivity() : this(new ListImplementation<T>())
        {
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The layout must provide the progressbar_loading, FloatingActionButton, List and
            // FilterBar ids that this class looks up.
            SetContentView(Resource.Layout.FilterableList);
            
            ProgressBar = (ProgressBar)FindViewById(Resource.Id.progressbar_loading);
            ProgressBar.SetBackgroundDrawable(AndroidX.Core.Content.ContextCompat.GetDrawable(this, Resource.Drawable.progressbarstyle));
            ProgressBar.Visibility = ViewStates.Visible;

            // Applies any IsNewButtonShown value set before the layout existed, when the button
            // could not be found.
            UpdateNewButtonBehaviour();

            if (PlatformServices.BarcodeService != null)
                _barcodeMenuItem = new ActionMenuItem(WelriVio.Localization.Strings.ScanBarcode)
                {
                    Icon = AndroidX.Core.Content.ContextCompat.GetDrawable(Application.Context, Resource.Drawable.ic_barcode),
                    ShowAsAction = ShowAsAction.Always,
                    TintColor = Resource.Color.WeltadorWhite,
                    ShouldTint = true,
                    OnSelected = BarcodeButton_OnSelected,
                    AutomationIdentifier = AutomationIdentifiers.BarcodeMenuItem
                };
        }

        /// <summary>
        /// async void, so a failure inside the scan is not observed by any caller. A null or empty
        /// result, such as a cancelled scan, changes nothing; otherwise the text becomes the search
        /// query and is submitted, because submit defaults to true.
        /// </summary>
        private async void BarcodeButton_OnSelected(MenuItem menuItem, IMenuItem platformMenuItem)
        {
            var barcode = await PlatformServices.BarcodeService.ScanTextAsync();
            if (!string.IsNullOrEmpty(barcode))
                SetSearchViewQuery(barcode);
        }
        
        private void UpdateNewButtonBehaviour()
        {
            AndroidX.CoordinatorLayout.Widget.CoordinatorLayout.LayoutParams layoutParams;
            var fabButton = FindViewById<Google.Android.Material.FloatingActionButton.FloatingActionButton>(Resource.Id.FloatingActionButton);
            if (fabButton != null)
            {
                // The cast assumes the button sits directly inside a CoordinatorLayout.
                layoutParams = (AndroidX.CoordinatorLayout.Widget.CoordinatorLayout.LayoutParams)fabButton.LayoutParameters;
                // The scroll behaviour is attached only while the button is shown, and removed
                // otherwise.
                layoutParams.Behavior = _isNewButtonShown
                    ? new FloatingActionButtonBehaviour(this, null)
                    : null;
            
                // Asks for a new layout pass so that the changed behaviour takes effect.
                fabButton.RequestLayout();
                fabButton.Visibility = _isNewButtonShown ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            
            // Listeners are detached before ListView and ListToolbar are replaced and attached
            // again afterwards, so they end up bound to the views just found.
            _listImplementation.UnsetListeners();
            
            ListView = FindViewById<ListView>(Resource.Id.List);
            ListToolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.FilterBar);
            ListToolbar.SetBackgroundColor(ThemeService.GetBrandingColor(BrandElement.Background).ToUIColor());
            ListToolbar.SetTitleTextColor((int)ThemeService.GetBrandingColor(BrandElement.Text).ToUIColor());
            ListToolbar.SetSubtitleTextColor((int)ThemeService.GetBrandingColor(BrandElement.Text).ToUIColor());
            
            _listImplementation.SetListeners();
        }

        protected override void OnDestroy()
        {
            // The implementation is told about the teardown before the reference is dropped.
            _listImplementation.OnDestroyHost();
            _listImplementation = null;
            base.OnDestroy();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // The barcode item is appended after the implementation's items, and the
            // implementation's return value is passed through unchanged.
            var result = _listImplementation.OnCreateOptionsMenu(menu, SupportActionBar.ThemedContext);
            if (_barcodeMenuItem != null)
                menu.Add(_barcodeMenuItem);
            return result;
        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            // Both must return true. Because && short-circuits, base is not called when the
            // implementation returns false.
            return _listImplementation.OnPrepareOptionsMenu(menu) && base.OnPrepareOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The barcode item is checked first, then the implementation; only an item neither of
            // them handles reaches base. Both handled paths return true.
            if (_barcodeMenuItem != null && item.ItemId == _barcodeMenuItem.Id)
                _barcodeMenuItem.OnSelected.Invoke(_barcodeMenuItem, item);
            else if (!_listImplementation.OnOptionsItemSelected(item))
                return base.OnOptionsItemSelected(item);

            return true;
        }

        public ViewableCollection<T> Items
        {
            get => _listImplementation.Items;
            set => _listImplementation.Items = value;
        }

        public FilterManager<T> FilterManager
        {
            get => _listImplementation.FilterManager;
            set => _listImplementation.FilterManager = value;
        }

        public Func<T, string> ItemTitleSelector
        {
            get => _listImplementation.ItemTitleSelector;
            set => _listImplementation.ItemTitleSelector = value;
        }

        public Func<T, object> SectionSelector
        {
            get => _listImplementation.SectionSelector;
            set => _listImplementation.SectionSelector = value;
        }

        public ListView ListView
        {
            get => _listImplementation.ListView;
            private set => _listImplementation.ListView = value;
        }

        public ListAdapter<T> Adapter
        {
            get => _listImplementation.Adapter;
            set => _listImplementation.Adapter = value;
        }

        public string SearchText
        {
            get => _listImplementation.SearchText;
            set => _listImplementation.SearchText = value;
        }

        public AndroidX.AppCompat.Widget.Toolbar ListToolbar
        {
            get => _listImplementation.ListToolbar;
            set => _listImplementation.ListToolbar = value;
        }

        /// <summary>
        /// SetContentView triggers this callback, so the same rebinding as in OnStart also runs
        /// during OnCreate.
        /// </summary>
        public override void OnContentChanged()
        {
            base.OnContentChanged();
            
            _listImplementation.UnsetListeners();
            
            ListView = FindViewById<ListView>(Resource.Id.List);
            ListToolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.FilterBar);
            ListToolbar.SetBackgroundColor(ThemeService.GetBrandingColor(BrandElement.Background).ToUIColor());
            ListToolbar.SetTitleTextColor((int)ThemeService.GetBrandingColor(BrandElement.Text).ToUIColor());
            ListToolbar.SetSubtitleTextColor((int)ThemeService.GetBrandingColor(BrandElement.Text).ToUIColor());
            
            _listImplementation.SetListeners();
        }

        protected virtual void OnShowFilterSelector()
        {
            // The session is opened before the dialog and handed to it in the init callback, so
            // the dialog edits this manager's filters.
            var session = FilterManager.BeginEditorSession();
            DialogHandler.ShowDialogForResult<FilterDialog.FilterDialogItem, FilterDialog>("filterDialog",
                dialog => { dialog.EditorSession = session; }, false);
        }

        /// <summary>
        /// Default does nothing; subclasses override it to react to a tapped item.
        /// </summary>
        protected virtual void OnItemSelected(T item)
        {
        }

        public bool IsDesignAllowed
        {
            get => _listImplementation.IsDesignAllowed;
            set => _listImplementation.IsDesignAllowed = value;
        }

        /// <summary>
        /// Default does nothing when design is clicked.
        /// </summary>
        protected virtual void OnDesignClicked()
        {
        }
        
        public void ScrollToItem(T item, bool animated)
        {
            _listImplementation.ScrollToItem(item, animated);
        }

        public void AddBottomMenuItem(ActionMenuItem item)
        {
            _listImplementation.AddBottomMenuItem(item);
        }

        public void SetSearchViewQuery(string query, bool submit = true)
        {
            // The null-conditional call drops a query that arrives after OnDestroy, for example
            // from a barcode scan that finishes late.
            _listImplementation?.SetSearchViewQuery(query, submit);
        }
    }
    
    /// <summary>
    /// Derives from Java.Lang.Object so Android can hold it as a click listener; each click runs
    /// the wrapped action.
    /// </summary>
    class OnUpIconClickHandler : Java.Lang.Object, View.IOnClickListener
    {
        private readonly Action _onUpIconClicked;

        public OnUpIconClickHandler(Action onUpIconClicked)
        {
            _onUpIconClicked = onUpIconClicked;
        }
        
        public void OnClick(View v)
        {
            _onUpIconClicked();
        }
    }
}
