/*
 * Activity base classes that show a list through a SummaryListAdapter, with the row layout taken
 * from a SummaryDef supplied by an ISummaryDefController. The one-parameter class builds the
 * adapter in Initialize. It forwards design requests, layout variant updates and designer opening
 * to the controller, keyed by the item type and an optional layout name. The two-parameter class
 * adds typed ListData, filtering and item access over a shared ListImplementation. It keeps the
 * scroll position across saved state and shows the progress bar while the list data reports
 * IsUpdating.
 */
using System;
using System.ComponentModel;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Controls;
using WelriVio.UI.Filters;
using WelriVio.UI.Lists;
using WelriVio.UI.Observables;
using WelriVio.Utility;
using Orientation = WelriVio.Utility.Orientation;

namespace WelriVio.UI.Summaries
{
    public class SummaryListActivity<TListData, TSummary> : SummaryListActivity<TSummary> where TListData : ListDataBase<TSummary> where TSummary : class
    {
        /// <summary>
        /// The same instance that was handed to the base constructor, kept here with its full
        /// generic type.
        /// </summary>
        private readonly ListImplementation<TListData, TSummary> _listImplementation;

        internal SummaryListActivity(ListImplementation<TListData, TSummary> listImplementation) : base(listImplementation)
        {
            _listImplementation = listImplementation;
        }
        protected SummaryListActivity() : this(new ListImplementation<TListData, TSummary>())
        {
        }

        public TListData ListData {
            get { return _listImplementation.ListData; }
            // Moves the PropertyChanged subscription from the old list data to the new one, so a
            // replaced object no longer drives this activity; assigning null only detaches.
            set {
                if (_listImplementation.ListData != null)
                    _listImplementation.ListData.PropertyChanged -= ListData_PropertyChanged;
                _listImplementation.ListData = value;
                if (_listImplementation.ListData != null)
                    _listImplementation.ListData.PropertyChanged += ListData_PropertyChanged;
            }
        }

        #region Private State

        /// <summary>
        /// First visible row, saved with the instance state and reapplied on every list data
        /// property change.
        /// </summary>
        private int _currentListItemIndex;

        #endregion

        private void ListData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs for any property, not only IsUpdating, so refreshed data scrolls back to the
            // remembered row.
            ListView?.SetSelection(_currentListItemIndex);

            if (e.PropertyName == "IsUpdating")
                ProgressBar.Visibility = ListData.IsUpdating ? ViewStates.Visible : ViewStates.Gone;
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The saved row is read only when there is saved state and the list view exists;
            // otherwise it stays 0.
            if (savedInstanceState != null && ListView != null)
            {
                _currentListItemIndex = savedInstanceState.GetInt("CurrentListItem");
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Stored under CurrentListItem, the key that OnCreate reads back.
            outState.PutInt("CurrentListItem", ListView.FirstVisiblePosition);
            _currentListItemIndex = ListView.FirstVisiblePosition;
            base.OnSaveInstanceState(outState);
        }

        public FilterManager<TSummary> FilterManager { 
            get
            {
                return _listImplementation.FilterManager;
            } 
        }

        public ViewableCollection<TSummary> Items
        {
            get
            {
                return _listImplementation.Items;
            }
        }

    }

    public class SummaryListActivity<T> : ListActivity<T> where T : class
    {
        internal SummaryListActivity(ListImplementation<T> listImplementation) : base(listImplementation)
        {
        }

        protected SummaryListActivity() : this(new ListImplementation<T>())
        {
        }

        /// <summary>
        /// Throws on a null controller. The variant is updated with no orientation before the
        /// definition is fetched and given to a new adapter, and UpdateLayout and
        /// OpenSummaryDefDesigner act only once that adapter exists.
        /// </summary>
        protected void Initialize(ISummaryDefController summaryDefController, string layoutName = null)
        {
            if (summaryDefController == null)
                throw new ArgumentNullException("summaryDefController");

            _summaryDefController = summaryDefController;
            IsDesignAllowed = _summaryDefController.IsDesignerAllowed;

            summaryDefController.UpdateSummaryDefVariant(typeof(T), layoutName, null);
            SummaryDef = summaryDefController.GetSummaryDef(typeof(T), layoutName);
            _layoutName = layoutName;

            IsDesignAllowed = _summaryDefController.IsDesignerAllowed;

            _adapter = new SummaryListAdapter<T> { SummaryDef = SummaryDef };
            Adapter = _adapter;
        }

        private ISummaryDefController _summaryDefController;
        private SummaryListAdapter<T> _adapter;
        private String _layoutName;

        protected override async void OnDesignClicked()
        {
            await OpenSummaryDefDesigner();
        }
               
        /// <summary>
        /// Does nothing until Initialize has set an adapter with a definition; after that it asks
        /// the controller to update the variant for this type, layout name and orientation.
        /// </summary>
        protected virtual void UpdateLayout(Orientation? desiredOrientation = null)
        {
            if (_adapter?.SummaryDef != null)
            {
                _summaryDefController.UpdateSummaryDefVariant(typeof(T), _layoutName, desiredOrientation);
            }
        }

        /// <summary>
        /// Returns false when no definition is set; otherwise returns the controller's result.
        /// </summary>
        protected virtual async System.Threading.Tasks.Task<bool> OpenSummaryDefDesigner()
        {
            if (_adapter?.SummaryDef != null)
                return await _summaryDefController.OpenSummaryDefDesigner(typeof(T), _layoutName);
            return false;
        }

        /// <summary>
        /// Hides the base property with a typed one; the cast throws if the base holds another
        /// adapter type.
        /// </summary>
        public new SummaryListAdapter<T> Adapter
        {
            get
            {
                return (SummaryListAdapter<T>)base.Adapter;
            }
            set
            {
                base.Adapter = value;
            }

        }

        public SummaryDef SummaryDef { get; private set; }

        /// <summary>
        /// A Filter whose predicate type is fixed to T.
        /// </summary>
        public class Filter : Filter<T>
        {
            public Filter(string label, Predicate<T> predicate) : base(label, predicate)
            {
            }
        }

    }
}
