/*
 * Page-level view model for the stock detail screen. It takes the title from the part number in
 * the navigation parameter and relays every navigation event to its two child view models, the
 * detail panel and the action selection panel. Both children get the same event args and the same
 * page state dictionary, in the order they were added in the constructor.
 */
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using WelriVio.UI.Observables;
using Prism.Events;
using System.Collections.Generic;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.StockDetails
{
    public class StockDetailPageViewModel : ViewModelBase, INavigationAware
    {
        /// <summary>
        /// Listeners are added details first, then action selection, and both navigation methods
        /// forward in that order.
        /// </summary>
        public StockDetailPageViewModel(
            IAppNavigationService navigationService,
            IDataHandler dataHandler,
            IEventAggregator eventAggregator,
            IStockDetailUserControlViewModel stockDetailUserControlViewModel,
            IStockDetailActionSelectionUserControlViewModel stockDetailActionSelectionUserControlViewModel)
        {
            _navigationService = navigationService;
            _stockDetailUserControlViewModel = stockDetailUserControlViewModel;
            _navigationListeners.Add(StockDetailUserControlViewModel);
            _stockDetailActionSelectionUserControlViewModel = stockDetailActionSelectionUserControlViewModel;
            _navigationListeners.Add(StockDetailActionSelectionUserControlViewModel);


            _dataHandler = dataHandler;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Raises a change notification only when the text actually differs.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged(() => Title);
                }
            }
        }

        public IStockDetailUserControlViewModel StockDetailUserControlViewModel
        {
            get { return _stockDetailUserControlViewModel; }
            set
            {
                if (_stockDetailUserControlViewModel != value)
                {
                    _stockDetailUserControlViewModel = value;
                    OnPropertyChanged(() => StockDetailUserControlViewModel);
                }
            }
        }

        public IStockDetailActionSelectionUserControlViewModel StockDetailActionSelectionUserControlViewModel
        {
            get { return _stockDetailActionSelectionUserControlViewModel; }
            set
            {
                if (_stockDetailActionSelectionUserControlViewModel != value)
                {
                    _stockDetailActionSelectionUserControlViewModel = value;
                    OnPropertyChanged(() => StockDetailActionSelectionUserControlViewModel);
                }
            }
        }

        /// <summary>
        /// The title is set from the parsed StockNavParam before any child runs. Children then get
        /// the unchanged args and the page's state dictionary, in listener order.
        /// </summary>
        public void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            var navParam = NavigationParameter<StockNavParam>.FromNavigationParameter(e.Parameter);

            Title = navParam.PartNo.ToString();
            foreach (var navListener in _navigationListeners)
            {
                navListener.OnNavigatedTo(e, state);
            }
        }

        /// <summary>
        /// Forwards in the same order as on arrival and passes the page's state dictionary to each
        /// child.
        /// </summary>
        public void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            foreach (var navListener in _navigationListeners)
            {
                navListener.OnNavigatedFrom(e, state);
            }

        }

        private bool CanGoToBackPage()
        {
            return _canNavigate;
        }

        /// <summary>
        /// Children that receive forwarded navigation events, filled once in the constructor.
        /// </summary>
        private List<INavigationAware> _navigationListeners = new List<INavigationAware>();
        private bool _canNavigate = true;
        private readonly IAppNavigationService _navigationService;
        private readonly IDataHandler _dataHandler;
        private readonly IEventAggregator _eventAggregator;

        private string _title;
        private IStockDetailUserControlViewModel _stockDetailUserControlViewModel;
        private IStockDetailActionSelectionUserControlViewModel _stockDetailActionSelectionUserControlViewModel;
    }
}
