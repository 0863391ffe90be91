/*
 * A fragment shell around a ListImplementation. It inflates the filterable-list layout and hands
 * the list view and filter bar to the implementation. It ties the implementation's listeners to
 * the fragment lifecycle: set in OnStart, removed in OnStop, released in OnDestroy. The
 * implementation's item-selected, filter and design events are forwarded to virtual methods for
 * subclasses, and most properties pass straight through to it.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Filters;
using WelriVio.Utility;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// A fragment with a searchable, filterable list of T.
    /// </summary>
    public class ListFragment<T> : UmaFragment where T : class
    {
        internal ListImplementation<T> ListImplementation { get; }

        internal ListFragment(ListImplementation<T> listImplementation)
        {
            ListImplementation = listImplementation;
            // These handlers are added once, at construction, and stay for the fragment's life;
            // the lifecycle methods only attach and detach the view listeners.
            ListImplementation.OnItemSelected += (sender, item) => OnItemSelected(item);
            ListImplementation.OnShowFilterSelector += (sender, args) => OnShowFilterSelector();
            ListImplementation.OnDesignClicked += (sender, args) => OnDesignClicked();
        }

        protected ListFragment() : this(new ListImplementation<T>())
        {
        }

        protected ProgressBar ProgressBar { get; private set; }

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

        public ViewableCollection<T> Items
        {
            get => ListImplementation.Items;
            set => ListImplementation.Items = value;
        }

        public FilterManager<T> FilterManager
        {
            get => ListImplementation.FilterManager;
            set => ListImplementation.FilterManager = value;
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
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.FilterableList, container, false);
            ProgressBar = view.FindViewById<ProgressBar>(Resource.Id.progressbar_loading);
            // The list view is set before the filter bar, whose setter updates the bar's text and
            // visibility at once.
            ListView = view.FindViewById<ListView>(Resource.Id.List);
            ListImplementation.ListToolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.FilterBar);
            return view;
        }

        public override void OnStart()
        {
            base.OnStart();
            // Listeners are set only once the view exists and the fragment has started.
            ListImplementation.SetListeners();
        }

        public override void OnStop()
        {
            ListImplementation.UnsetListeners();
            base.OnStop();
        }

        public override void OnDestroy()
        {
            // Drops the implementation's references to views and menu items along with its
            // listeners.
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
            // A filter editor session is opened first and handed to the dialog when it is created,
            // so the dialog edits this list's filters.
            var session = ListImplementation.FilterManager.BeginEditorSession();
            Activity.DialogHandler.ShowDialogForResult<Dialogs.FilterDialog.FilterDialogItem, Dialogs.FilterDialog>("filterDialog",
                dialog => { dialog.EditorSession = session; }, false);
        }
    }
}
