/*
 * Object list page view model that filters the items it inherits by a user search term and starts
 * loading them when the page is navigated to. Arriving on the page turns keyboard focus on and
 * leaving turns it off. Filtering builds a search index on first use and reuses it for later
 * terms.
 */
using System.Collections.Generic;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Lists.ObjectDetails;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Framework.UI;
using WelriVio.UI.Navigation;
using WelriVio.UI.Summaries;
using Prism.Events;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.ObjectDetails
{
   public class ObjectsListPageViewModel : ObjectsListData, INavigationAware
   {
      /// <summary>
      /// Null until a non-empty filter is first applied; OnFilterItem creates it then and nothing
      /// here resets it.
      /// </summary>
      private SummarySearchIndex _searchIndex;


      public ObjectsListPageViewModel(IDataHandler dataHandler,
                                      IAppNavigationService navigationService,
                                      IUiController uiController,
                                      IEventAggregator eventAggregator)
         : base(dataHandler, uiController, eventAggregator, navigationService)
      {
      }

      protected override bool OnFilterItem(ObjectSummary item)
      {
         // A null or empty filter lets every item through.
         if (!string.IsNullOrEmpty(UserFilter))
         {
            if (_searchIndex == null)
            {
               _searchIndex = new SummarySearchIndex(ItemSummaryDef);
               _searchIndex.Items = AllItems;
            }
            // The term is set on each call, so a changed UserFilter applies to the next item
            // checked without rebuilding the index.
            _searchIndex.SearchTerm = UserFilter;
            return _searchIndex.Match(item);
         }
         return true;
      }

      /// <summary>
      /// Gets invoked when Navigating From this page
      /// </summary>
      /// <param name="e"></param>
      /// <param name="state"></param>
      public void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
      {
         this.FocusKeyboard = false;
      }

      /// <summary>
      /// Gets invoked when Navigating To this page
      /// </summary>
      /// <param name="e"></param>
      /// <param name="state"></param>
      public void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
      {
         this.FocusKeyboard = true;

         LoadDataAsync();
      }

      /// <summary>
      /// Lets OnNavigatedTo start LoadAsync without awaiting it, so navigation returns before
      /// loading finishes.
      /// </summary>
      private async void LoadDataAsync()
      {
         await LoadAsync();
      }
   }
}
