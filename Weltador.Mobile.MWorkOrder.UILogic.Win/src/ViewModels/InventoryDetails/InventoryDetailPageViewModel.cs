using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using WelriVio.UI.Observables;
using System.Collections.Generic;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.InventoryDetails
{
    /// <summary>
    /// Page view model that forwards navigation events to its registered child view models.
    /// </summary>
    public class InventoryDetailPageViewModel : ViewModelBase, INavigationAware
    {
        private readonly IAppNavigationService _navigationService;
        /// <summary>
        /// Only the action selection view model is added, and that happens in the constructor;
        /// replacing it later through the property does not change this list.
        /// </summary>
        private List<INavigationAware> _navigationListeners = new List<INavigationAware>();
        private IStockMoveActionSelectionViewModel _inventoryDetailActionSelectionUserControlViewModel;
        public string Title { get => Resources.MoveStock; }
        private bool _canNavigate = true;

        public IStockMoveActionSelectionViewModel InventoryDetailActionSelectionUserControlViewModel
        {
            get => _inventoryDetailActionSelectionUserControlViewModel;
            set
            {
                if (_inventoryDetailActionSelectionUserControlViewModel != value)
                {
                    _inventoryDetailActionSelectionUserControlViewModel = value;
                    OnPropertyChanged(() => InventoryDetailActionSelectionUserControlViewModel);
                }
            }
        }
        public InventoryDetailPageViewModel(IAppNavigationService navigation, IStockMoveActionSelectionViewModel stockMoveActionSelectionViewModel)
        {
            _navigationService = navigation;
            _inventoryDetailActionSelectionUserControlViewModel = stockMoveActionSelectionViewModel;

            _navigationListeners.Add(InventoryDetailActionSelectionUserControlViewModel);
        }

        public void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            var navParam = NavigationParameter<InventoryNavParam>.FromNavigationParameter(e.Parameter);
            // Listeners are called in the order they were added.
            foreach (var item in _navigationListeners)
            {
                item.OnNavigatedTo(e, state);
            }
        }

        public void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            foreach (var item in _navigationListeners)
            {
                item.OnNavigatedFrom(e, state);
            }
        }

        /// <summary>
        /// Method to determine if the application is able to navigate back.
        /// </summary>
        /// <returns>A bool value representing if the application can navigate to the back page.</returns>
        bool CanGoToBackPage()
        {
            // Always true, because _canNavigate is never changed after initialisation.
            return _canNavigate;
        }
        /// <summary>
        /// Method to determine if the navigate back button is to be displayed.
        /// Set true in general and false in application specific cases.
        /// </summary>
        /// <returns>A bool value representing if the navigate button is to be displayed.</returns>
        bool CanDisplay()
        {
            return true;
        }
    }
}
