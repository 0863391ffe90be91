/*
 * Shows a list of execution instances next to a resizable map, keeping both in step with the view
 * model's ExecutionInstances collection. Each collection change looks up missing coordinates by
 * address and recomputes distances from the view model's centre point. It then rebuilds the
 * pushpin groups and the place list and redraws clustered map icons for the current whole zoom
 * level. Cluster lists are cached per zoom level, and the cache is cleared whenever the place list
 * is rebuilt. A grip bar beside the map follows pointer drags to resize the map column, then fits
 * or collapses the map on release. Clicking an icon opens an info card whose button passes that
 * work task to the view model.
 */
using System.CodeDom.Compiler;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Maps;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;
using System.Reflection;
using Windows.UI.Input;
using Windows.UI;
using Windows.UI.Xaml.Input;
using Windows.Foundation;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.EiDetails;
using WelriVio.Framework;
using WelriVio.UI.Summaries;
using Windows.Devices.Geolocation;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Utility;
using Windows.Services.Maps;
using System.Collections.Specialized;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.Core.Summaries;

namespace Weltador.Mobile.MWorkOrder.Win.Views.EiDetails
{
    /// <summary>
    /// Operation list that provides one page navigation detail view. 
    /// </summary>
    public sealed partial class ExecutionInstancesListPage : Page
    {
        public ExecutionInstancesListPage()
        {
            // DataContext is set before InitializeComponent so XAML bindings see the view model as
            // soon as they load; the localised texts are assigned afterwards because SortBox and
            // OnlyNewBox exist only once the XAML is loaded.
            _viewModel = Resolver.Resolve<ExecutionInstancesListPageViewModel>();
            DataContext = _viewModel;
            this.InitializeComponent();
            SortBox.Header = Localisation.Properties.Resources.SortBy;
            OnlyNewBox.Content = Localisation.Properties.Resources.NewWorkAssignments;
            _viewModel.CenterPointOnMap += ViewModel_CenterPointOnMap;
            // ExecutionInstances must already be non-null here, because the subscription
            // dereferences it.
            _viewModel.ExecutionInstances.CollectionChanged += ExecutionInstances_CollectionChanged;
        }

        #region Dependency Property

        /// <summary>
        /// Bound credential for the map; each non-null value is pushed to the map control as its
        /// service token.
        /// </summary>
        public static readonly DependencyProperty MapCredentialsProperty =
            DependencyProperty.Register("MapCredentials", typeof(string), typeof(ExecutionInstancesListPage), new PropertyMetadata(null, OnMapCredentialsChanged));

        public string MapCredentials
        {
            get => (string)GetValue(MapCredentialsProperty);
            set => SetValue(MapCredentialsProperty, value);
        }

        private static void OnMapCredentialsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                ExecutionInstancesListPage instance = (ExecutionInstancesListPage) d;
                // A null new value leaves the current token unchanged, and any exception while
                // applying the token is discarded.
                if (instance != null && e.NewValue != null)
                {
                    var newToken = e.NewValue as string;
                    instance.bmwMap.MapServiceToken = newToken;
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion //Dependency Property

        #region Fields

        private ExecutionInstancesListPageViewModel _viewModel;

        private bool _isPointerHolding = false;

        /// <summary>
        /// Pointer positions recorded during one grip-bar drag, in order; GetSlideDirection reads
        /// them on release and the release handler clears them.
        /// </summary>
        private List<PointerPoint> _lstLastPPoints;

        /// <summary>
        /// Lower bound for the map column width in pixels; the resize, slide detection and collapse
        /// logic all scale from it, so with 0 every nonzero movement counts.
        /// </summary>
        private double _minMapColumnWidth = 0;

        private Windows.Storage.Streams.RandomAccessStreamReference[] numberIconReferences;

        /// <summary>
        /// Cluster lists keyed by whole zoom level, built from places; ExecutionInstancesDataLoaded
        /// clears this cache whenever places is rebuilt, so no stale clusters survive.
        /// </summary>
        private Dictionary<int, List<Cluster>> clustersForZoomLevel = new Dictionary<int, List<Cluster>>();
        List<PlaceInfo> places = new List<PlaceInfo>();

        /// <summary>
        /// Whole zoom level used for the last icon refresh; it starts at 0, and the zoom handler
        /// compares against it.
        /// </summary>
        int previousZoomLevel = 0;

        #endregion

        #region Properties

        /// <summary>
        /// While the grip bar is held, the map stops hit testing so the drag resizes the column
        /// instead of panning the map; the setter acts only when the value really changes.
        /// </summary>
        public bool IsPointerHolding
        {
            get => _isPointerHolding;
            set
            {
                if (value != _isPointerHolding)
                {
                    _isPointerHolding = value;

                    bmwMap.IsHitTestVisible = !(_isPointerHolding ? true : false);
                }
            }
        }

        #endregion

        #region Event Handlers

        private void ViewModel_CenterPointOnMap(object sender, MapEventArgs e)
        {
            var myMap = this.bmwMap;
        }
        private void ExecutionInstances_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Runs for every kind of collection change, including adds, removes and resets, and
            // rebuilds the whole map state each time.
            this.ExecutionInstancesDataLoaded();
           
        }

        /// <summary>
        /// Being async void, a failure after the first await cannot reach the caller; failures from
        /// the location lookup are discarded so that the pushpins and icons are still rebuilt from
        /// whatever coordinates exist.
        /// </summary>
        private async void ExecutionInstancesDataLoaded()
        {
            if (this._viewModel.ExecutionInstances == null)
                return;
            try
            {
                await this.UpdateLocations(); //calculate any missing ones 
            }
            catch
            {
            }
            // Groups items by exact coordinate pair, so work orders at the same point share one
            // pushpin; for example, three orders at (51.5, -0.1) become a single PushpinItem
            // holding all three.
            var locationGroups = this._viewModel
                .ExecutionInstances
                .GroupBy(x => new Tuple<double?, double?>(x.MapLatitude, x.MapLongitude))
                .ToArray();
            // The clear and all adds run inside one deferred refresh, which ends when the using
            // block is disposed.
            using (this._viewModel.PushpinItems.DeferRefresh())
            {
                this._viewModel.PushpinItems.Clear();
                    foreach (var group in locationGroups)
                    {
                        var key = group.Key;
                        // Groups whose key lacks either coordinate get no pushpin.
                        if (key.Item1 != null && key.Item2 != null)
                        {
                            var items = new PushpinItem(group.ToList());
                            items.ItemDetail = this._viewModel.SmallDetailOnMap;
                            items.Latitude = key.Item1.Value;
                            items.Longitude = key.Item2.Value;
                            items.NavigationVisibility = Visibility.Visible;

                            this._viewModel.PushpinItems.Add(items);
                        }
                    }
            } 
            var center = this._viewModel.CenterPoint;
            var maxAddressSearchLimit = this._viewModel.MaxAddressSearchLimit;
            var distanceResourceString = this._viewModel.DisplayUnits == DistanceUnits.Kilometers
            ? Weltador.Mobile.MWorkOrder.Localisation.Properties.Resources.Distance_X_km
            : Weltador.Mobile.MWorkOrder.Localisation.Properties.Resources.Distance_X_miles;
            // places is rebuilt from scratch, and the cluster cache must be cleared with it,
            // because cached clusters hold PlaceInfo objects from the previous list.
            places.Clear();
            clustersForZoomLevel.Clear();
            foreach (var workOrder in this._viewModel.ExecutionInstances.ToArray())
            {

                var lat = workOrder.MapLatitude;
                var lon = workOrder.MapLongitude;
                if (lat != null && lon != null)
                {
                    // A missing reported date falls back to the current time, and a missing WoNo
                    // or TaskSeq becomes 0.
                    DateTime allocDate = workOrder.JtTask.ReportedDate ?? DateTime.Now;
                    long woNo = workOrder.MobileWorkOrder.WoNo ?? 0;
                    long taskSeq = workOrder.MobileWorkOrder.TaskSeq ?? 0;
                    var place = new PlaceInfo()
                    {
                        Name = workOrder.MobileWorkOrder.WoNo + " - " + workOrder.MobileWorkOrder.TaskSeq,
                        Location = new PlaceLocation(lat.Value, lon.Value),
                        TaskState = workOrder.StateLabel,
                        AllocDate = allocDate,
                        WoNo = woNo,
                        MobileWorkOrderSeq = workOrder.MobileWorkOrder.MobileWorkOrderSeq,
                        TaskSeq = taskSeq,
                        ExecutionInstanceSeq = workOrder.MobileWorkOrder.ExecutionInstanceSeq,
                        Description = workOrder.JtTask.Description
                    };
                    places.Add(place);
                }
            }
            RefreshMapIcons();
        }
        /// <summary>
        /// Fills in coordinates for items that lack them by geocoding their address text, then
        /// recomputes every item's distance from the view model's centre point.
        /// </summary>
        private async Task UpdateLocations()
        {
            //Calculate Lat/Long for new/edited items and distances.
            var center = this._viewModel.CenterPoint;
            var maxAddressSearchLimit = this._viewModel.MaxAddressSearchLimit;
            var distanceResourceString = this._viewModel.DisplayUnits == DistanceUnits.Kilometers
                    ? Weltador.Mobile.MWorkOrder.Localisation.Properties.Resources.Distance_X_km
                    : Weltador.Mobile.MWorkOrder.Localisation.Properties.Resources.Distance_X_miles;
            ExecutionInstanceSummary[] workOrders = this._viewModel.ExecutionInstances.ToArray();
            // count tallies geocoding calls, not successes, so at most MaxAddressSearchLimit
            // lookups run per pass; with a limit of 5, a sixth item without coordinates stays
            // unlocated until the next pass.
            for (int i = 0, count = 0; i < workOrders.Length; i++)
            {
                var workOrder = workOrders[i];
                double? foundLatitude = workOrder.MapLatitude;
                double? foundLongitude = workOrder.MapLongitude;
                if (foundLatitude == null || foundLongitude == null)
                {
                    JtTaskAddressRow address = workOrder.Address;
                    var inputAddressId = GetInternalAddressId(address, workOrder);
                    if (!string.IsNullOrEmpty(inputAddressId))
                    {
                        if (maxAddressSearchLimit > count)
                        {
                            MapLocationFinderResult addressResult;
                            // Asks for up to three matches with no reference point, and only the
                            // first match is used.
                            addressResult = await MapLocationFinder.FindLocationsAsync(inputAddressId, null, 3);
                            if (addressResult != null && addressResult.Locations?.Count > 0)
                            {
                                foundLatitude = addressResult.Locations[0].Point.Position.Latitude;
                                foundLongitude = addressResult.Locations[0].Point.Position.Longitude;
                            }
                            if (foundLatitude.HasValue && foundLongitude.HasValue)
                            {
                                // Coordinates are written only when both were found, so a failed
                                // lookup leaves the item uncoordinated and it is tried again on
                                // the next pass.
                                workOrder.MapLatitude = foundLatitude.Value;
                                workOrder.MapLongitude = foundLongitude.Value;
                            }
                            // Address is non-null here: GetInternalAddressId returns null for a
                            // null address when a coordinate is missing, which is the only way to
                            // reach this branch.
                            workOrder.Address.AddressId = inputAddressId;
                            count++;
                        }
                    }
                }
            }
            // Update distance
            if (this._viewModel.CenterPoint != null)
            {
                foreach (var workOrder in workOrders)
                {
                    if (workOrder.MapLatitude != null && workOrder.MapLongitude != null)
                    {
                        // The helper's result is divided by 1000 and stored in kilometres, as the
                        // distance filter expects; the label converts it when the units are miles.
                        // For example, 12345 becomes 12.345, shown as 12.3 km or as 7.7 miles.
                        workOrder.Distance = MapHelper.DistanceBetweenPointsLatLong(workOrder.MapLatitude.Value, workOrder.MapLongitude.Value, center.Latitude, center.Longitude) / 1000;
                        workOrder.DistanceLabel = string.Format(distanceResourceString, Math.Round(this._viewModel.DisplayUnits == DistanceUnits.Miles ? workOrder.Distance * 0.621371192 : workOrder.Distance, 1));
                    }
                }
            }
        }
        /// <summary>
        /// Learn the address ID to use to do a location lookup on the address.
        /// First choice is to use the known address ID from the task, 
        /// second choice is to generate an ID from an address, 
        /// third choice is to use the known latitude and longitude (perhaps the address is blank)
        /// "Address ID" must be in the right format to be useful!
        /// </summary>
        private static string GetInternalAddressId(JtTaskAddressRow curAddress, ExecutionInstanceSummary workOrder)
        {
            // Returns the stored AddressId when present; otherwise it builds one from the address
            // parts. Without an address, it returns the two coordinates joined with nothing
            // between them, and only when both are present and in range.
            if (curAddress != null)
            {
                var addressId = curAddress.AddressId;
                if (String.IsNullOrEmpty(addressId))
                {
                    addressId = Utils.GetFullAddressText(
                        curAddress.Address1, curAddress.Address2, curAddress.City,
                        curAddress.County, curAddress.State, curAddress.ZipCode,
                        curAddress.CountryCode
                    );
                }
                return addressId;
            }
            else if (workOrder != null)
            {
                if (workOrder.MapLatitude != null)
                {
                    if (workOrder.MapLongitude != null)
                    {
                        if (IsLatLongInRange(workOrder.MapLatitude.Value, workOrder.MapLongitude.Value))
                        {
                            return workOrder.MapLatitude + "" + workOrder.MapLongitude;
                        }
                    }
                }
            }
            return null;
        }

        

        #region Map Gripbar Event Handlers

        private void GrdWoMapContainer_PointerMoved(object sender, PointerRoutedEventArgs e)
        {
            // Moves only count while the grip bar is held; each point is recorded for slide
            // detection and resizes the column straight away.
            if (IsPointerHolding)
            {
                PointerPoint pPoint = e.GetCurrentPoint(this);
                _lstLastPPoints.Add(pPoint);
                CalculateColumnWidthFromPixelPoint(pPoint);
            }
        }

        private void CalculateColumnWidthFromPixelPoint(PointerPoint pointerPoint)
        {
            // The map column sits on the right, so its width is the page width minus the pointer's
            // X; for example, a 1000 px view with the pointer at 700 gives a 300 px map column.
            var columnWidthPixels = View.ActualWidth - pointerPoint.Position.X;

            if (!Double.IsNaN(columnWidthPixels))
            {
                SetGridColumnSize(columnWidthPixels);
            }
        }
         
        private void SetGridColumnSize(double columnWidthPixels)
        {
            // A width below the minimum, or NaN, is replaced by twice the minimum; with the
            // default minimum of 0 only negative widths are replaced, and they become 0.
            if (Double.IsNaN(columnWidthPixels) || columnWidthPixels < _minMapColumnWidth)
            {
                columnWidthPixels = _minMapColumnWidth * 2;
            }
            this.gcdMapColumn.Width = new GridLength(columnWidthPixels, GridUnitType.Pixel);
        }

        private void RctMapEventBlocker_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            // Holding starts only if the pointer is captured, so moves and the release keep
            // arriving while the pointer is outside the blocker.
            if (bdrMapEventBlocker.CapturePointer(e.Pointer))
            {
                PointerPressedHolding();
            }
        }

        private void RctMapEventBlocker_Holding(object sender, HoldingRoutedEventArgs e)
        {
            PointerPressedHolding();
        }

        private void PointerPressedHolding()
        {
            if (View != null)
            {
                IsPointerHolding = true;
                SplitBarState(true);
            }
        }
        
        /// <summary>
        /// On release the final width is applied and the drag direction decides the map view. A
        /// left drag, which widens the map, fits it to every place. A right drag fits it only if it
        /// ended left of a limit near the right edge; otherwise the column collapses.
        /// </summary>
        private async void GrdWoMapContainer_PointerReleased(object sender, PointerRoutedEventArgs e)
        {
            if (IsPointerHolding)
            {
                IsPointerHolding = false;
                PointerPoint pPoint = e.GetCurrentPoint(this);
                CalculateColumnWidthFromPixelPoint(pPoint);
                SlideDirection slideDirection = this.GetSlideDirection();
                var placeAddresses = this.places;
                // The box covers every place, not only those in view; when no box is computed, the
                // view and column are left as dragged.
                var boundingBox = GeoboundingBox.TryCompute(placeAddresses.Select(place => place.Location.Geoposition));
                if (boundingBox != null) 
                { 
                    if (slideDirection == SlideDirection.Left)
                    {
                        await bmwMap.TrySetViewBoundsAsync(boundingBox, null, Windows.UI.Xaml.Controls.Maps.MapAnimationKind.None);
                    }
                    else if(slideDirection == SlideDirection.Right)

                    {
                        // For example, a 1000 px view with a minimum of 50 gives a limit of 800,
                        // so a release at 850 collapses the column.
                        var redoDragLimit = View.ActualWidth - _minMapColumnWidth*4;
                        if (pPoint.Position.X < redoDragLimit)
                            await bmwMap.TrySetViewBoundsAsync(boundingBox, null, Windows.UI.Xaml.Controls.Maps.MapAnimationKind.None);
                        else
                            SetGridColumnSize(1);
                            
                    }
                }
                
                SplitBarState(false);
                _lstLastPPoints.Clear();
            }
            else if(bmwMap.Children.Count != 0)
            {
                bmwMap.Children.RemoveAt(0);
            }
        }

        private void SplitBarState(bool isPressed)
        {
            // Dark brush while the bar is pressed and light after release; both come from the
            // application resources.
            string resource = isPressed
                ? "WeltadorPurpleDarkBrush"
                : "WeltadorPurpleLightBrush";
            var color = Application.Current.Resources[resource] as SolidColorBrush;
            bdrMapEventBlocker.SetValue(Border.BackgroundProperty, color);
        }

        private enum SlideDirection
        {
            Left,
            Right,
            None
        };

        private SlideDirection GetSlideDirection()
        {
            // If the first and last X differ by more than the minimum width, their order decides
            // the direction; for example, 400 then 250 gives Left.
            if (_lstLastPPoints != null && _lstLastPPoints.Any())
            {
                var firstPoint = _lstLastPPoints.FirstOrDefault();
                var lastPoint = _lstLastPPoints.LastOrDefault();
                if (firstPoint != null && lastPoint != null)
                {
                    double firstPosition = firstPoint.Position.X;
                    double lastPosition = lastPoint.Position.X;
                    if (Math.Abs(firstPosition - lastPosition) > _minMapColumnWidth)
                    {
                        return GetDirection(firstPosition, lastPosition);
                    }
                    else
                    {
                        // Sorting the distinct positions puts the smallest first, so this branch
                        // returns Right whenever the pointer moved at all and None when every
                        // point had the same X.
                        var orderedResults = _lstLastPPoints.Select(x => x.Position.X).Distinct().OrderBy(x => x);
                        firstPosition = orderedResults.FirstOrDefault();
                        lastPosition = orderedResults.LastOrDefault();
                        return GetDirection(firstPosition, lastPosition);
                    }
                }
            }
            return SlideDirection.None;
        }

        /// <summary>
        /// Increasing X means Right, decreasing means Left, and equal positions mean None.
        /// </summary>
        private static SlideDirection GetDirection(double firstPosition, double lastPosition)
        {
            if (firstPosition < lastPosition)
            {
                return SlideDirection.Right;
            }
            else if (firstPosition > lastPosition)
            {
                return SlideDirection.Left;
            }
            return SlideDirection.None;
        }
        #endregion //Map Gripbar Event Handlers

        private static bool IsLatLongInRange(double? currentLatitude, double? currentLongitude)
        {
            if (currentLatitude == null || currentLongitude == null)
                return false;
            // Bounds are inclusive: (90, 180) is in range, while (90.1, 0) is not.
            return !(currentLatitude < -90 || currentLatitude > 90 ||
                     currentLongitude < -180 || currentLongitude > 180);
        }


        /// <summary>
        /// Replaces every map element with one icon per cluster at the cached zoom level, placed at
        /// the cluster centre.
        /// </summary>
        private void RefreshMapIcons()
        { 
            bmwMap.MapElements.Clear();
            var clustersForZoom = GetClustersForZoomLevel(this.previousZoomLevel);
            foreach (var cluster in clustersForZoom)
            {
                Windows.UI.Xaml.Controls.Maps.MapIcon mapIcon = new Windows.UI.Xaml.Controls.Maps.MapIcon();
                mapIcon.Location = new Geopoint(cluster.Location.Geoposition);
                // RemainVisible keeps overlapping icons on screen rather than letting the map hide
                // colliding ones.
                mapIcon.CollisionBehaviorDesired = MapElementCollisionBehavior.RemainVisible;

                // The icon image follows the first place's state label; any other label keeps the
                // control's default icon image.
                if (cluster.Places[0].TaskState == "Assigned")
                {
                    mapIcon.Image = Windows.Storage.Streams.RandomAccessStreamReference.CreateFromUri(new Uri("ms-appx:///Assets/Assigned_map_icon.png"));
                }
                else if (cluster.Places[0].TaskState == "Accepted")
                {
                    mapIcon.Image = Windows.Storage.Streams.RandomAccessStreamReference.CreateFromUri(new Uri("ms-appx:///Assets/Accepted_map_icon.png"));
                }
                else if (cluster.Places[0].TaskState == "Work Started")
                {
                    mapIcon.Image = Windows.Storage.Streams.RandomAccessStreamReference.CreateFromUri(new Uri("ms-appx:///Assets/Work_started_map_icon.png"));
                }
                else if (cluster.Places[0].TaskState == "Waiting At Location")
                {
                    mapIcon.Image = Windows.Storage.Streams.RandomAccessStreamReference.CreateFromUri(new Uri("ms-appx:///Assets/Waiting_map_icon.png"));
                }
                else if (cluster.Places[0].TaskState == "On Route")
                {
                    mapIcon.Image = Windows.Storage.Streams.RandomAccessStreamReference.CreateFromUri(new Uri("ms-appx:///Assets/Onroute_map_icon.png"));
                }
                else if (cluster.Places[0].TaskState == "Incomplete")
                {
                    mapIcon.Image = Windows.Storage.Streams.RandomAccessStreamReference.CreateFromUri(new Uri("ms-appx:///Assets/Incomplete_map_icon.png"));
                }
                // The title is the first place's name, so clicking a cluster icon opens the card
                // for that first place only.
                mapIcon.Title = cluster.Places[0].Name;

                bmwMap.MapElements.Add(mapIcon);
            } 
        }
        private List<Cluster> GetClustersForZoomLevel(int zoomLevel)
        {
            List<Cluster> clusters;
            // Builds clusters only on a cache miss for this zoom level; later refreshes at the
            // same level reuse the list until the cache is cleared.
            if (!clustersForZoomLevel.TryGetValue(zoomLevel, out clusters))
            {
                clusters = BuildClustersForZoomLevel(zoomLevel);
                clustersForZoomLevel[zoomLevel] = clusters;
            }

            return clusters;
        }

        private List<Cluster> BuildClustersForZoomLevel(int zoomLevel)
        {
            // 2^(zoom+8) scales the fixed radius of 100 to the zoom level: at zoom 10 the scale is
            // 262144 and the radius is about 0.000381 in MapCoordinates units, so clusters shrink
            // as the map zooms in.
            double mapScale = Math.Pow(2, zoomLevel + 8);
            double scaledclusterRadius = 100 / mapScale;

            List<Cluster> clusters = new List<Cluster>();

            foreach (PlaceInfo place in places)
            {
                // Greedy and order-dependent: each place joins the first cluster near enough.
                // During this loop a cluster's Location is still its first place's location,
                // because centres are computed only afterwards.
                Cluster cluster = clusters
                .Where(c => ArePointsNear(place.Location.MapCoordinates, c.Location.MapCoordinates, scaledclusterRadius))
                .FirstOrDefault();

                if (cluster == null)
                {
                    cluster = new Cluster() { Location = place.Location };
                    clusters.Add(cluster);
                }

                cluster.Places.Add(place);
            }

            foreach (Cluster cluster in clusters)
            {
                // Moves each cluster to the mean of its members, which changes where its icon is
                // drawn but not how places were grouped.
                cluster.Location = CalculateCenter(cluster.Places);
            }

            return clusters;
        }


        private bool ArePointsNear(Point point1, Point point2, double threshold)
        {


            double distanceX = point1.X - point2.X;
            double distanceY = point1.Y - point2.Y;
                // Compares squared distances, so no square root is needed; points exactly at the
                // threshold count as not near.
                return ((distanceX * distanceX) + (distanceY * distanceY)) < (threshold * threshold);
        }

        /// <summary>
        /// Plain mean of latitudes and longitudes; for example, (10, 20) and (12, 24) give (11,
        /// 22). Each cluster holds at least one place, so the count is never zero here.
        /// </summary>
        private PlaceLocation CalculateCenter(IList<PlaceInfo> places)
        {
            double x = 0;
            double y = 0;

            foreach (PlaceInfo place in places)
            {
                x += place.Location.Geoposition.Latitude;
                y += place.Location.Geoposition.Longitude;
            }

            return new PlaceLocation(x / places.Count, y / places.Count);
        }

        private void MyMap_ZoomLevelChanged(Windows.UI.Xaml.Controls.Maps.MapControl sender, object args)
        {
            // Truncates the zoom, so 12.7 and 12.2 both map to level 12 and share one cached
            // cluster list.
            int currentZoomLevel = (int)bmwMap.ZoomLevel;

            if (previousZoomLevel != currentZoomLevel)
            {
                // Zoom level has changed, cluster the data again.
                previousZoomLevel = currentZoomLevel;
                RefreshMapIcons(); 
            } else if(previousZoomLevel == 0)
            {  
                RefreshMapIcons();
            }
        }

        private void MyMap_MapElementClick(Windows.UI.Xaml.Controls.Maps.MapControl sender, Windows.UI.Xaml.Controls.Maps.MapElementClickEventArgs args)
        { 
            // Clicking an icon toggles the card: an open card is closed, and otherwise a card is
            // opened for the clicked icon.
            if (bmwMap.Children.Count != 0)
            {
                ClearIconInfoBox();
            }
            else
            {
                AddIconInfoBox(args);
            }   
        }

        /// <summary>
        /// Tapping the map closes any open card.
        /// </summary>
        private void MyMap_MapElementTapped(object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            if (bmwMap.Children.Count != 0)
            {
                ClearIconInfoBox();
            }
        }

        private void AddIconInfoBox(MapElementClickEventArgs args)
        {
            // Matches the clicked icon to a place by name, so when two places share a name, the
            // first in places is shown.
            Windows.UI.Xaml.Controls.Maps.MapIcon myClickedIcon = args.MapElements.FirstOrDefault(x => x is MapIcon) as MapIcon;
            var place = this.places.FirstOrDefault(x => x.Name == myClickedIcon.Title);
            if (place != null)
            {
                SolidColorBrush soildColorBrush = new SolidColorBrush(Colors.WhiteSmoke);
                // The colour strip on the card follows the state label, with WhiteSmoke for any
                // unlisted state; both waiting and started states use the same colour.
                if (place.TaskState == "Assigned")
                {
                    soildColorBrush = new SolidColorBrush(Colors.DodgerBlue);
                }
                else if (place.TaskState == "Accepted")
                {
                    soildColorBrush = new SolidColorBrush(Colors.GreenYellow);
                }
                else if (place.TaskState == "Work Started")
                {
                    soildColorBrush = new SolidColorBrush(Colors.MediumVioletRed);
                }
                else if (place.TaskState == "Waiting At Location")
                {
                    soildColorBrush = new SolidColorBrush(Colors.MediumVioletRed);
                }
                else if (place.TaskState == "On Route")
                {
                    soildColorBrush = new SolidColorBrush(Colors.Orange);
                }
                else if (place.TaskState == "Incomplete")
                {
                    soildColorBrush = new SolidColorBrush(Colors.FloralWhite);
                }

                // The card is a fixed 180 by 80 grid whose children stack in the order added.
                // Those are a white background, a 30 px colour strip, and the title, state and
                // description texts at increasing top offsets.
                var border = new Grid()
                {
                    Width = 180,
                    Height = 80,
                    Margin = new Thickness(-12)
                };



                var rect1 = new Rectangle {
                    Fill = new SolidColorBrush(Colors.White),
                    StrokeThickness = 3,
                    Width = 180,
                    Height = 80
                };

                border.Children.Add(rect1);


                var rect2 = new Rectangle
                {

                    HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Left,
                    Height = 80,
                    VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Top,
                    Width = 30,
                    Fill = soildColorBrush
                };

                border.Children.Add(rect2);


                var title = new TextBlock
                {
                        HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Left,
                        Margin = new Thickness(38,10,0,0),
                        TextWrapping = TextWrapping.Wrap,
                        Text = myClickedIcon.Title,
                        FontSize = 14,
                        Foreground = new SolidColorBrush(Colors.Black),
                        VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Top
                    };
                    border.Children.Add(title);


                var storedState = new TextBlock
                {
                    Text = place.TaskState,
                    FontSize = 10,
                    Foreground = new SolidColorBrush(Colors.Black),
                    HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Left,
                    VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Top,
                    TextWrapping = TextWrapping.Wrap,
                    Margin = new Thickness(38, 30, 0,  0)
                };
                border.Children.Add(storedState);


                var instructions = new TextBlock();
               
                    instructions.Text = place.Description;
                    instructions.FontSize = 10;
                    instructions.Foreground = new SolidColorBrush(Colors.Black);
                    instructions.HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Left;
                    instructions.VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Top;
                    instructions.TextWrapping = TextWrapping.Wrap;
                    instructions.Margin = new Thickness(38, 47, 0, 0);
                    border.Children.Add(instructions);



                // The button covers the whole card and is added last so it sits on top; clicking
                // anywhere on the card sends that place's key to the view model.
                var action = new Button{Width = 180, Height=80};
                action.Click += (s, e) =>
                {
                    var viewModel = this.DataContext as ExecutionInstancesListPageViewModel;

                    WorkTaskKey workTaskKey =
                        new WorkTaskKey(place.WoNo, place.MobileWorkOrderSeq, place.TaskSeq, place.ExecutionInstanceSeq);
                    if (workTaskKey != null && viewModel != null)
                        viewModel.OnMapItemSelected(workTaskKey);

                };
                
                border.Children.Add(action);

                // Anchors the card at the icon's location; as the first map child, it is what the
                // closing handlers remove.
                MapControl.SetLocation(border, myClickedIcon.Location);
                bmwMap.Children.Add(border);

            }
        }
         

        private void ClearIconInfoBox()
        {
            if (bmwMap.Children.Count != 0)
            {
                // Removes only the first child, which is the card added by AddIconInfoBox.
                bmwMap.Children.RemoveAt(0);
            }
        }
        #endregion //Event Handlers
        #region Initiation
        private void DetailPanel_PointerReleased(object sender, PointerRoutedEventArgs e)
        {
            // Releasing the pointer on a summary panel selects that panel's summary in the view
            // model; anything else is ignored.
            var detailPanel = sender as SummaryPanel;
            if (detailPanel != null)
            {
                var viewModel = DataContext as ExecutionInstancesListPageViewModel;
                var summary = detailPanel.DataContext as ExecutionInstanceSummary;
                if (summary != null && viewModel != null)
                {
                    viewModel.SelectedItem = summary;
                }
            }
        }
        #endregion //Initialisation

    }
}
