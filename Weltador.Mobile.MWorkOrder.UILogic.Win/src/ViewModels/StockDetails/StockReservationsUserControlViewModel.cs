using Weltador.Mobile.MWorkOrder.Core.Lists;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework.UI;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using WelriVio.UI.Observables;
using Prism.Events;
using System.Collections.Generic;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.StockDetails
{
   public class StockReservationsUserControlViewModel : ViewModelBase, INavigationAware
   {
      public StockReservationsListData ListData { get; }

      public StockReservationsUserControlViewModel(IDataHandler data, IUiController uiController, IEventAggregator eventAggregator)
      {
         ListData = new StockReservationsListData(data, uiController, eventAggregator);
      }

      public async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
      {
         var navigationParameter = NavigationParameter<StockNavParam>.FromNavigationParameter(e.Parameter);
         // The list is activated before the parameter check, so it stays active with no data
         // loaded when no stock parameter arrives.
         ListData.IsActive = true;

         if (navigationParameter != null)
         {
            await ListData.LoadAsync(navigationParameter.Contract, navigationParameter.PartNo);
         }
      }

      public void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
      {
         // A null Uri yields null here, which differs from the string, so the list is deactivated.
         if (e.Uri?.ToString() != "app://external")
         {
            ListData.IsActive = false;
         }
      }
   }
}
