using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using WelriVio.UI.Observables;
using WelriVio.UI.Summaries;
using WelriVio.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml.Navigation;
using NavigationMode = Windows.UI.Xaml.Navigation.NavigationMode;
using Windows.UI.Xaml;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels
{
    /// <summary> 
    /// Represents the objects that are used in the data binding
    /// between the StockLocationUserControl view and StockLocationUserControlViewModel.
    /// </summary>
    public class StockLocationUserControlViewModel : ViewModelBase, IStockLocationsUserControlViewModel, INavigationAware
    {
        /// <summary>
        /// The summary columns for the summary tile.
        /// </summary>
        private SummaryDef _detail;

        /// <summary>
        /// The locations available for the stock.
        /// </summary>
        private ViewableCollection<StockLocationSummary> _stockLocations;

        /// <summary>
        /// The datahandler used to communicate with the client server.
        /// </summary>
        private readonly IDataHandler _dataHandler;

        /// <summary>
        /// The detail controller to fetch detail descriptors with.
        /// </summary>
        private readonly IDetailController _detailController;

        #region Public properties

        /// <summary>
        /// Gets and sets the summary columns for the summary tile.
        /// </summary>
        public SummaryDef Detail
        {
            get
            {
                return _detail;
            }
            set
            {
                if (_detail != value)
                {
                    _detail = value;
                    OnPropertyChanged(() => Detail);
                }
            }
        }

        /// <summary>
        /// Gets and sets the locations available for the stock.
        /// </summary>
        public ViewableCollection<StockLocationSummary> StockLocations
        {
            get
            {
                return _stockLocations;
            }
            set
            {
                if (_stockLocations != value)
                {
                    _stockLocations = value;
                    OnPropertyChanged(() => StockLocations);
                }
            }
        }

        /// <summary>
        /// The command used to open the stock detail designer.
        /// </summary>
        public System.Windows.Input.ICommand OpenStockDetailDesignerCommand { get; private set; }

        #endregion

        /// <summary>
        /// Create an instance of StockLocationUserControlViewModel.
        /// </summary>
        /// <param name="dataHandler">The datahandler to communicate with the client server.</param>
        /// <param name="detailController">The detail controller to fetch detail descriptors.</param>
        public StockLocationUserControlViewModel(IDataHandler dataHandler, IDetailController detailController)
        {
            _dataHandler = dataHandler;
            _detailController = detailController;
            // The detail descriptor is fetched once here and is not refreshed on later
            // navigations, so the tile columns stay fixed for the lifetime of this view model.
            Detail = _detailController.GetDetail(typeof(StockLocationSummary), null);
            // The collection is created once and only cleared and refilled afterwards, so bindings
            // and the designer keep referring to the same instance.
            StockLocations = new ViewableCollection<StockLocationSummary>();
            OpenStockDetailDesignerCommand = Command.FromMethod(OpenStockDetailDesigner);
        }
        #region Navigation

        /// <summary>
        /// Perform navigation to a view. Retrieve the parameters and populate the view fields.
        /// </summary>
        /// <param name="navigationParameter">The parameterused in the navigation.</param>
        /// <param name="navigationMode">The navigation mode of the view. </param>
        /// <param name="viewModelState">The state parameter.</param>
        public async void OnNavigatedTo(object navigationParameter, NavigationMode navigationMode, Dictionary<string, object> viewModelState)
        {
            // The parameter must carry a StockNavParam; its Contract and PartNo together select
            // which part's stock locations are loaded.
            var p = NavigationParameter<StockNavParam>.FromNavigationParameter(navigationParameter);
            var stock = await _dataHandler.GetStockLocationDetailsAsync(p.Contract, p.PartNo);
            // When no stock record comes back, the list is left as it was rather than cleared, so
            // a missing part shows the previous or empty list.
            if (stock != null)
            {
                // Refresh is deferred so the view sees one update for the whole clear-and-refill
                // instead of one per added row.
                using (StockLocations.DeferRefresh())
                {
                    StockLocations.Clear();
                    foreach (var row in stock.MobileMaterialLocations)
                    {
                        StockLocations.Add(new StockLocationSummary(row));
                    }
                }
            }
        }
        /// <summary>
        /// Perform navigation to a view. Retrieve the parameters and populate the view fields.
        /// </summary>
        /// <param name="e">The navigation parameters.</param>
        /// <param name="state">The state parameter.</param>
        public async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            // This overload repeats the other OnNavigatedTo and takes the parameter from the event
            // args, so both navigation paths fill the list the same way.
            var p = NavigationParameter<StockNavParam>.FromNavigationParameter(e.Parameter);
            var stock = await _dataHandler.GetStockLocationDetailsAsync(p.Contract, p.PartNo);
            if (stock != null)
            {
                using (StockLocations.DeferRefresh())
                {
                    StockLocations.Clear();
                    foreach (var row in stock.MobileMaterialLocations)
                    {
                        StockLocations.Add(new StockLocationSummary(row));
                    }

                }
            }
        }

        /// <summary>
        /// Perform navigation away from the view. Clearing the fields.
        /// </summary>
        /// <param name="e">The navigation parameters.</param>
        /// <param name="state">The state parameter.</param>
        public void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            if (e.Uri?.ToString() != "app://external")
            {
                StockLocations.Clear();
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// Open the stock detail designer.
        /// </summary>
        private void OpenStockDetailDesigner()
        {
            // The live StockLocations collection is handed to the designer so it can show current
            // rows while the layout is edited.
            _detailController.OpenDetailDesigner(typeof(StockLocationSummary), null, StockLocations);
        }

        #endregion
    }
}
