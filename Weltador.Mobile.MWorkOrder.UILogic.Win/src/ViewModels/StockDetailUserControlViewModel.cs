/*
 * Wraps a StockDetailFormData built from the data handler and UI controller. On navigation it
 * reads a StockNavParam from the parameter and loads the form data for its contract and part
 * number, while leaving the page only defers to the base class.
 */
using System.Collections.Generic;
using Prism.Events;
using Windows.UI.Xaml.Navigation;
using Weltador.Mobile.MWorkOrder.Core.Forms.StockDetails;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Observables;
using WelriVio.UI;
using WelriVio.UI.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels
{
    public class StockDetailUserControlViewModel : EditingViewModel, IStockDetailUserControlViewModel
    {
        private readonly StockDetailFormData _formData;
        public StockDetailFormData FormData => _formData;

        // CTor

        public StockDetailUserControlViewModel(IEventAggregator eventAggregator, IDataHandler dataHandler, IUiController uiController)
            : base(eventAggregator)
        {
            _formData = new StockDetailFormData(dataHandler, uiController);
        }

        /// <summary>
        /// Async void override, so navigation does not wait for the load, and failures cannot be
        /// caught by the caller.
        /// </summary>
        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);

            var locationNavParam = NavigationParameter<StockNavParam>.FromNavigationParameter(e.Parameter);
            // A parameter that yields no StockNavParam skips loading, leaving FormData as it was.
            if (locationNavParam != null)
                await _formData.LoadDataAsync(locationNavParam.Contract, locationNavParam.PartNo);
        }

        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
        }
    }
}
