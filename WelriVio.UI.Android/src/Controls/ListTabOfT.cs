/*
 * Shows a searchable, filterable list in a tab, with nearly all list state (items, list view,
 * adapter, search text, design flag) held by a ListImplementation that the tab's properties pass
 * through to. The implementation's item-selected, filter-selector and design events are turned
 * into virtual methods that subclasses override. OnCreateTabView inflates the filterable-list
 * layout and binds the list view, filter toolbar, progress bar and optional add-new button;
 * OnViewCreated and OnStart rebind the list when a subclass supplies its own layout. Listeners on
 * the implementation are set in OnStart and removed in OnStop, and OnDestroy tells the
 * implementation its host is going away.
 */
using System;
using System.Windows.Input;
using Android.OS;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Filters;
using WelriVio.Utility;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// A tab with a searchable, filterable list of T.
    /// </summary>
    public class ListTab<T> : UmaTabView where T : class
    {
        /// <summary>
        /// Every list property below reads and writes this object, so the tab keeps no list state
        /// of its own.
        /// </summary>
        internal ListImplementation<T> ListImplementation { get; }

        internal ListTab(ListImplementation<T> listImplementation)
        {
            ListImplementation = listImplementation;
            // The handlers are lambdas that forward to the virtual methods, so a subclass only
            // overrides those methods. They are subscribed once here and cannot be removed later,
            // because no reference to them is kept.
            ListImplementation.OnItemSelected += (sender, item) => OnItemSelected(item);
            ListImplementation.OnShowFilterSelector += (sender, args) => OnShowFilterSelector();
            ListImplementation.OnDesignClicked += (sender, args) => OnDesignClicked();
        }

        /// <summary>
        /// Subclasses that pass nothing get a new, default ListImplementation.
        /// </summary>
        protected ListTab() : this(new ListImplementation<T>())
        {
        }

        private ICommand _addNewCommand;
        private Google.Android.Material.FloatingActionButton.FloatingActionButton _addNewButton;

        protected ProgressBar ProgressBar { get; private set; }

        /// <summary>
        /// The rows the list shows (filtered and searched by the list implementation).
        /// </summary>
        public ViewableCollection<T> Items
        {
            get => ListImplementation.Items;
            set => ListImplementation.Items = value;
        }

        /// <summary>
        /// When set, the tab shows a floating "add new" button that runs it (enabled while the
        /// command can execute); null hides the button.
        /// </summary>
        public ICommand AddNewCommand
        {
            get => _addNewCommand;
            set
            {
                // The old command is unsubscribed first, so a replaced command no longer changes
                // this tab's button. Setting the same command again unsubscribes and then
                // resubscribes it, which still leaves exactly one handler.
                if (_addNewCommand != null)
                    _addNewCommand.CanExecuteChanged -= AddNewCommand_CanExecuteChanged;
                _addNewCommand = value;
                if (_addNewCommand != null)
                    _addNewCommand.CanExecuteChanged += AddNewCommand_CanExecuteChanged;
                // Applies the new command to the button at once; if the view does not exist yet,
                // UpdateAddNewButton returns and OnCreateTabView applies it later.
                UpdateAddNewButton();
            }
        }

        private void AddNewCommand_CanExecuteChanged(object sender, EventArgs e) => UpdateAddNewButton();

        private void UpdateAddNewButton()
        {
            // The button exists only after OnCreateTabView has run, and only if the layout
            // contains one.
            if (_addNewButton == null)
                return;
            _addNewButton.Visibility = _addNewCommand != null ? ViewStates.Visible : ViewStates.Gone;
            // The comparison with true makes a null command count as disabled.
            _addNewButton.Enabled = _addNewCommand?.CanExecute(null) == true;
        }

        public ListView ListView
        {
            get => ListImplementation.ListView;
            set => ListImplementation.ListView = value;
        }

        public ListAdapter<T> Adapter
        {
            get => ListImplementation.Adapter;
            set => ListImplementation.Adapter = value;
        }

        public bool IsDesignAllowed
        {
            get => ListImplementation.IsDesignAllowed;
            set => ListImplementation.IsDesignAllowed = value;
        }

        public string SearchText
        {
            get => ListImplementation.SearchText;
            set => ListImplementation.SearchText = value;
        }

        /// <summary>
        /// The list with its filter bar and a progress bar.
        /// </summary>
        public override View OnCreateTabView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // With attachToRoot false, the inflated view is only returned here and the fragment
            // framework adds it to the container.
            var view = inflater.Inflate(Resource.Layout.FilterableList, container, false);
            ProgressBar = view.FindViewById<ProgressBar>(Resource.Id.progressbar_loading);
            ListView = view.FindViewById<ListView>(Resource.Id.List);
            // The filter bar toolbar is handed to the implementation, which draws the filter
            // controls there.
            ListImplementation.ListToolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.FilterBar);
            _addNewButton = view.FindViewById<Google.Android.Material.FloatingActionButton.FloatingActionButton>(Resource.Id.FloatingActionButton);
            if (_addNewButton != null)
            {
                _addNewButton.ContentDescription = Properties.Resources.AddNew;
                // The click checks CanExecute again, because the command's state may have changed
                // since the button was last updated.
                _addNewButton.Click += (sender, args) =>
                {
                    if (_addNewCommand?.CanExecute(null) == true)
                        _addNewCommand.Execute(null);
                };
            }
            // Applies a command that was set before the view existed, so the button starts out
            // hidden or shown correctly.
            UpdateAddNewButton();
            return view;
        }

        /// <summary>
        /// A subclass that makes its own view gets its list, progress bar and filter bar found in it.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            var list = view.FindViewById<ListView>(Resource.Id.List);
            // Rebinds only when the created view holds a list other than the one OnCreateTabView
            // found. The ?? operators keep the earlier progress bar and toolbar when the new
            // layout lacks them.
            if (list != null && list != ListView)
            {
                ListView = list;
                ProgressBar = view.FindViewById<ProgressBar>(Resource.Id.progressbar_loading) ?? ProgressBar;
                ListImplementation.ListToolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.FilterBar) ?? ListImplementation.ListToolbar;
            }
        }

        public override void OnStart()
        {
            base.OnStart();
            // A tab that inflates a layout of its own gets that layout's list bound here.
            if (ListView == null && View != null)
            {
                // This is a last fallback for when the list is still unbound; the ??= keeps any
                // toolbar that is already assigned.
                ListView = View.FindViewById<ListView>(Resource.Id.List);
                ListImplementation.ListToolbar ??= View.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.FilterBar);
            }
            // Paired with UnsetListeners in OnStop, so listeners are active only while the tab is
            // started.
            ListImplementation.SetListeners();
        }

        public override void OnStop()
        {
            ListImplementation.UnsetListeners();
            base.OnStop();
        }

        public override void OnDestroy()
        {
            // The implementation is told before the base fragment is torn down.
            ListImplementation.OnDestroyHost();
            base.OnDestroy();
        }

        protected virtual void OnItemSelected(T item)
        {
        }

        protected virtual void OnDesignClicked()
        {
        }

        protected virtual void OnShowFilterSelector()
        {
            // A filter editor session is opened and handed to the filter dialog before it shows,
            // so the dialog edits the filters through that session.
            var session = ListImplementation.FilterManager.BeginEditorSession();
            Activity.DialogHandler.ShowDialogForResult<Dialogs.FilterDialog.FilterDialogItem, Dialogs.FilterDialog>("filterDialog",
                dialog => { dialog.EditorSession = session; }, false);
        }
    }
}
