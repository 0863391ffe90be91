/*
 * Pool task list page that adds navigation hooks to PoolTasksListData. Arriving on the page starts
 * a list load, and leaving it does nothing. Selecting a row stores that row's work order sequence
 * and task sequence in the shared work task context, then runs the base selection handling.
 */
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Lists.PoolTasks;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;
using WelriVio.Framework.Data;
using WelriVio.Framework.Parameters;
using WelriVio.Framework.UI;
using WelriVio.UI.Navigation;
using WelriVio.Utility;
using Prism.Events;
using System.Collections.Generic;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.PoolTasks
{
   public class PoolTaskListPageViewModel : PoolTasksListData, INavigationAware
   {
      /// <summary>
      /// Receives the selected task's identifiers; the same instance is exposed read-only through
      /// WorkTaskContext.
      /// </summary>
      private readonly IWorkTaskContext _workTaskContext;
      public IWorkTaskContext WorkTaskContext => _workTaskContext;

      public PoolTaskListPageViewModel(IDataHandler dataHandler, IAppNavigationService navigationService,
                                       IWorkTaskContext workTaskContext, IUiController uiController, IEventAggregator eventAggregator,
                                       ISettings settings, IAppParameters appParams, IPriorities priorities)
                           : base(dataHandler, uiController, eventAggregator, navigationService, settings, appParams, priorities)
      {
         _workTaskContext = workTaskContext;
      }

      #region INavigationAware Implementation

      public void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
      {
         // No result is awaited here, so the navigation returns without waiting for the list load.
         LoadAsync();
      }

      public void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
      {
         // Do nothing.
      }

      #endregion

      protected override void OnDataChanged(DataChangedEventArgs args)
      {
         base.OnDataChanged(args);
      }

      protected override void OnSelectedItemChanged()
      {
         // Clearing the selection leaves the context's current task as it was; only a non-null row
         // replaces it.
         if (SelectedItem != null)
         {
            // The context is updated before base.OnSelectedItemChanged runs, so the new task is
            // already recorded when the base selection logic executes.
            WorkTaskContext.SelectTask(SelectedItem.MobileWorkOrder.MobileWorkOrderSeq, SelectedItem.JtTask.TaskSeq);
         }

         base.OnSelectedItemChanged();
      }
   }
}
