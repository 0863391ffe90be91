/*
 * Backs the execution-instance list page: it navigates to a detail page and drives a map panel. On
 * arrival it reads an ExecutionInstancesNavParam from the navigation parameter, passes it to the
 * base list through SpecifyNavParam, and then reloads with UpdateAsync. Picking a list row or a
 * map pin builds WorkTaskKey values and opens the execution-instance detail page. Map properties
 * raise change notifications for themselves and for values derived from them, such as
 * MapViewVisibility and GridColumnMapWidth. Choosing a distance refreshes the pin filter and
 * raises CenterPointOnMap with the distance converted to the display units.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Lists;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Framework.Parameters;
using WelriVio.Framework.Profiles;
using WelriVio.Framework.UI;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using WelriVio.UI.Observables;
using WelriVio.UI.Summaries;
using WelriVio.Utility;
using Unity;
using Prism.Events;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.EiDetails
{
    public class ExecutionInstancesListPageViewModel : ExecutionInstanceListData, INavigationAware, IBingMapWrapperViewModel
    {
        /// <summary>
        /// Kept separately from the base class so this class can call the detail-navigation methods
        /// from selection and map handlers.
        /// </summary>
        private readonly IAppNavigationService _navigationService;

        private bool _hasPermissionToViewMap;
        private bool _isMetric;
        private DistanceUnits _displayUnits;
        private SummaryDef _smallDetailOnMap;
        private bool _mapViewIsOpen;
        private double _mapColumnWidth;
        private string _mapCredentials;
        private PushpinItem _centerPoint;
        private ViewableCollection<PushpinItem> _pushpinItems = new ViewableCollection<PushpinItem>();
        private double _zoomLevel;
        private List<SelectableItem<Distance>> _distanceOptions;
        private SelectableItem<Distance> _selectedDistance;

        public IUser UserInfo { get; }

        public ExecutionInstancesListPageViewModel(
            IWorkTaskContext workTaskContext,
            IDataHandler data,
            IUiController uiController,
            IUser userInfo,
            ILocalProfile localProfile,
            IAppParameters appParams,
            IAppNavigationService navigationService,
            IEventAggregator eventAggregator,
            ILogger logger)
            : base(
                data,
                uiController,
                userInfo,
                localProfile,
                appParams,
                navigationService,
                eventAggregator,
                logger)
        {
            _navigationService = navigationService;
            UserInfo = userInfo;
            
            // Fixed at construction; the setter is private, so no outside code can change this
            // value.
            MaxAddressSearchLimit = 10;
        }

        #region INavigationAware

        /// <inheritdoc />
        public void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
        }

        /// <inheritdoc />
        public async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            // Unwraps the typed parameter that the previous page serialized into e.Parameter.
            var navParam = NavigationParameter<ExecutionInstancesNavParam>.FromNavigationParameter(e.Parameter);

            // The parameter must reach the base list before UpdateAsync runs, because the reload
            // works from it.
            SpecifyNavParam(navParam);

            // The method is async void, so navigation returns to the framework before the reload
            // finishes.
            await UpdateAsync();
        }

        /// <inheritdoc />
        protected override void OnSelectedItemChanged()
        {
            // Builds a key for every listed item, not only the selected one, so the detail page
            // receives the whole list with its current position.
            var keys = Items.Select(x => new WorkTaskKey(x.ActiveWorkOrder.WoNo, x.MobileWorkOrder.MobileWorkOrderSeq, x.JtTask.TaskSeq, x.ExecutionInstanceRow.ExecutionInstanceSeq));

            WorkTaskKey currentKey = null;

            // When the selection is cleared, no navigation takes place.
            if (SelectedItem != null)
            {
                // The selected key takes its task sequence from ExecutionInstanceRow, while the
                // list keys above read it from JtTask.
                currentKey = new WorkTaskKey(SelectedItem.ActiveWorkOrder.WoNo, SelectedItem.MobileWorkOrder.MobileWorkOrderSeq, SelectedItem.ExecutionInstanceRow.TaskSeq, SelectedItem.ExecutionInstanceRow.ExecutionInstanceSeq);
            }
            else
            {
                // Returning here keeps a cleared selection from building a nav param with a null
                // current key.
                return;
            }

            var navParam = ExecutionInstancesNavParam.FromList(keys, currentKey);

            _navigationService.NavigateToExecutionInstanceDetail(navParam);
        }

        public void OnMapItemSelected(WorkTaskKey key)
        {
            if (key != null)
            {
                // A pin tap yields a single-key list, so the detail page opens with only that
                // instance.
                var navParam = ExecutionInstancesNavParam.FromList(key);
                _navigationService.NavigateToExecutionInstanceDetail(navParam);
            }
        }
        #endregion
        #region Map Properties
        public event EventHandler<MapEventArgs> CenterPointOnMap;

        public int MaxAddressSearchLimit { get; private set; }

        /// <summary>
        /// Setting this also notifies MapViewVisibility, because that property is computed from the
        /// same field and stores no value of its own.
        /// </summary>
        public bool HasPermissionToViewMap
        {
            get { return _hasPermissionToViewMap; }
            set
            {
                if (_hasPermissionToViewMap != value)
                {
                    _hasPermissionToViewMap = value;
                    OnPropertyChanged(() => HasPermissionToViewMap);
                    OnPropertyChanged(() => MapViewVisibility);
                }
            }
        }

        /// <summary>
        /// Maps the permission flag to XAML visibility: true gives Visible and false gives
        /// Collapsed.
        /// </summary>
        public Visibility MapViewVisibility
        {
            get
            {
                if (_hasPermissionToViewMap)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public bool IsMetric
        {
            get { return _isMetric; }
            set
            {
                if (_isMetric != value)
                {
                    _isMetric = value;

                    OnPropertyChanged(() => IsMetric);
                }

                // This runs even when the value is unchanged, so assigning IsMetric always brings
                // DisplayUnits back into step with it. For example, true gives Kilometers and
                // false gives Miles.
                DisplayUnits = _isMetric ? DistanceUnits.Kilometers : DistanceUnits.Miles;
            }
        }

        public DistanceUnits DisplayUnits
        {
            get { return _displayUnits; }
            set
            {
                if (_displayUnits != value)
                {
                    _displayUnits = value;
                    OnPropertyChanged(() => DisplayUnits);
                }
            }
        }

        public SummaryDef SmallDetailOnMap
        {
            get { return _smallDetailOnMap; }
            set { SetProperty(ref _smallDetailOnMap, value); }
        }

        /// <summary>
        /// Notifies GridColumnMapWidth as well, since opening or closing the map changes the column
        /// width.
        /// </summary>
        public bool MapViewIsOpen
        {
            get { return _mapViewIsOpen; }
            set
            {
                if (_mapViewIsOpen != value)
                {
                    _mapViewIsOpen = value;
                    OnPropertyChanged(() => MapViewIsOpen);
                    OnPropertyChanged(() => GridColumnMapWidth);
                }
            }
        }

        /// <summary>
        /// This is the width the map column uses while it is open; GridColumnMapWidth reads it.
        /// </summary>
        public double MapColumnWidth
        {
            get { return _mapColumnWidth; }
            set
            {
                if (_mapColumnWidth != value)
                {
                    _mapColumnWidth = value;
                    OnPropertyChanged(() => MapColumnWidth);
                    OnPropertyChanged(() => GridColumnMapWidth);
                }
            }
        }

        /// <summary>
        /// While the map is closed the column stays a fixed 50 pixels. While it is open it takes
        /// MapColumnWidth, so 400 gives a 400-pixel column.
        /// </summary>
        public GridLength GridColumnMapWidth
        {
            get
            {
                if (!_mapViewIsOpen)
                    return new GridLength(50, GridUnitType.Pixel);
                return new GridLength(_mapColumnWidth, GridUnitType.Pixel);
            }
        }

        public string MapCredentials
        {
            get { return _mapCredentials; }
            set
            {
                if (_mapCredentials != value)
                {
                    _mapCredentials = value;
                    OnPropertyChanged(() => MapCredentials);
                }
            }
        }

        public PushpinItem CenterPoint
        {
            get { return _centerPoint; }
            set
            {
                if (_centerPoint != value)
                {
                    _centerPoint = value;
                    OnPropertyChanged(() => CenterPoint);
                }
            }
        }

        public ViewableCollection<PushpinItem> PushpinItems
        {
            get { return _pushpinItems; }
            set
            {
                if (_pushpinItems != value)
                {
                    _pushpinItems = value;
                    OnPropertyChanged(() => PushpinItems);
                }
            }
        }

        public double ZoomLevel
        {
            get { return _zoomLevel; }
            set
            {
                if (_zoomLevel != value)
                {
                    _zoomLevel = value;
                    OnPropertyChanged(() => ZoomLevel);
                }
            }
        }

        public List<SelectableItem<Distance>> DistanceOptions
        {
            get { return _distanceOptions; }
            set
            {
                if (_distanceOptions != value)
                {
                    _distanceOptions = value;
                    OnPropertyChanged(() => DistanceOptions);
                    // Also notifies PushpinItems so that views bound to the pins re-read them when
                    // the options list is replaced.
                    OnPropertyChanged(() => PushpinItems);
                }
            }
        }

        public SelectableItem<Distance> SelectedDistance
        {
            get { return _selectedDistance; }
            set
            {
                if (_selectedDistance != value)
                {
                    _selectedDistance = value;
                    OnPropertyChanged(() => SelectedDistance);

                    // The filter is re-evaluated before the map event, so the pins shown match the
                    // circle that will be drawn.
                    PushpinItems.RefreshFilter();

                    var location = CenterPoint;

                    // A null selection is treated as Distance.All, and the event always asks the
                    // map to draw a circle around the current CenterPoint.
                    RaiseCenterPointOnMapEvent(location, SelectedDistance == null ? Distance.All : SelectedDistance.Value, DisplayUnits, true);
                }
            }
        }

        public ViewableCollection<ExecutionInstanceSummary> ExecutionInstances => Items;

        /// <summary>
        /// Decides whether a pin stays visible under the selected distance, and returns true
        /// whenever no limit applies.
        /// </summary>
        private bool PushpinFilter(PushpinItem ppi)
        {
            var filterDistance = SelectedDistance == null ? Distance.All : SelectedDistance.Value;
            if (filterDistance != Distance.All)
            {
                var multiplier = 1.0;

                if (DisplayUnits == DistanceUnits.Miles)
                    multiplier = 0.621371192;

                // Example: a pin at 8 km with Miles displayed gives about 4.97, which passes Five
                // but fails One.
                var convertedDistance = ppi.Distance * multiplier;

                bool withinDistance = false;

                // Each case compares the converted value against its bound, inclusive. Any enum
                // value without a case leaves withinDistance false and hides the pin.
                switch (filterDistance)
                {
                    case Distance.One:
                        withinDistance = convertedDistance <= 1;
                        break;
                    case Distance.Five:
                        withinDistance = convertedDistance <= 5;
                        break;
                    case Distance.Ten:
                        withinDistance = convertedDistance <= 10;
                        break;
                    case Distance.Twenty:
                        withinDistance = convertedDistance <= 20;
                        break;
                    case Distance.Thirty:
                        withinDistance = convertedDistance <= 30;
                        break;
                    case Distance.Fifty:
                        withinDistance = convertedDistance <= 50;
                        break;
                    case Distance.OneHundred:
                        withinDistance = convertedDistance <= 100;
                        break;

                }

                return withinDistance;
            }
            return true;
        }

        /// <summary>
        /// Converts the distance into the requested units before raising the event, and raises
        /// nothing when no handler is attached.
        /// </summary>
        public void RaiseCenterPointOnMapEvent(LocationItem location, Distance distance, DistanceUnits units, bool drawCircle)
        {
            if (CenterPointOnMap != null)
            {
                var converted = DistanceExtensions.To(distance, units);

                CenterPointOnMap(this, new MapEventArgs(location, converted, drawCircle));
            }
        }
        #endregion
    }
}
