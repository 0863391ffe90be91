/*
 * Manages a picture form and its picture list for the current work task, optionally narrowed to
 * one task step. Arriving by normal navigation or by an action from the task step page sets the
 * step filter, then loads the list followed by either the selected existing picture or a fresh
 * form. While the page is shown through normal navigation, picture status events update both form
 * and list on the UI thread, and leaving the page unsubscribes. Successful saves and execution
 * instance changes reload using the same step filter.
 */
namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.TaskActions
{
   using System;
   using System.Collections.Generic;
   using System.Threading.Tasks;
   using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
   using Weltador.Mobile.MWorkOrder.Core.Summaries;
   using Weltador.Mobile.MWorkOrder.Events.Events;
   using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
   using WelriVio.UI.Navigation;
   using Prism.Events;
   using Windows.UI.Xaml.Navigation;

   /// <summary>
   /// Pictures view model class.
   /// </summary>
   public class PicturesViewModel : FormWithListViewModel<PictureFormData, AppPicturesListData, PictureSummary>,
      IPicturesViewModel, INavigationAware, IActionNavigationAware
   {
      /// <summary>
      /// Step row that filters the list and the form; null means the whole task. It is only
      /// assigned in OnActionNavigatedTo.
      /// </summary>
      private Data.JtTaskStepRow _selectedTaskStepRow;
      private bool _isTaskStepView;

      /// <summary>
      /// Initializes a new instance of the <see cref="PicturesViewModel" /> class.
      /// </summary>
      public PicturesViewModel(PictureFormData formData, AppPicturesListData listData, IEventAggregator eventAggregator,
         IWorkTaskContext workTaskContext)
         : base(formData, listData, workTaskContext, eventAggregator)
      {
         // Linking the list to this form lets LoadPictureAndList load the list's selected picture
         // into the form.
         ListData.RelatedFormData = FormData;
      }

      /// <inheritdoc/>
      protected async override void OnExecutionInstanceChanged(Events.EventArguments.WorkTaskChangedEventArgs e)
      {
         base.OnExecutionInstanceChanged(e);
         if (e.ChangeType == Events.EventArguments.ExecutionInstanceChangeType.ExecutionInstance)
         {
            // The list is loaded before the form, and ConfigureAwait(true) resumes on the captured
            // context for the form reload.
            await ListData.LoadAsync(WorkTaskContext.WorkTask, _selectedTaskStepRow).ConfigureAwait(true);
            await FormData.ReloadAsync(WorkTaskContext.WorkTask, _selectedTaskStepRow?.TaskStepSeq).ConfigureAwait(false);
         }
      }

      /// <inheritdoc/>
      public async override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
      {
         base.OnNavigatedTo(e, state);
         // The handler runs on the UI thread, so both status updates below run on the UI
         // thread.
         EventAggregator.GetEvent<PictureStatusChangedEvent>().Subscribe(OnPictureStatusChanged, ThreadOption.UIThread);
         await LoadPictureAndList().ConfigureAwait(true);
      }

      private async Task LoadPictureAndList()
      {
         await ListData.LoadAsync(WorkTaskContext.WorkTask, _selectedTaskStepRow).ConfigureAwait(true);
         // Without an execution instance only the list is loaded and the form is left unchanged.
         if (WorkTaskContext.ExecutionInstanceSeq != null)
         {
            FormData.IsTaskStepView = _isTaskStepView;
            // With a selected list item, the form loads that picture by its SeqNo; otherwise the
            // form is reloaded for the task and step.
            if (ListData.SelectedItem != null && ListData.RelatedFormData != null)
            {
               await ListData.RelatedFormData
                  .LoadExistingPictureAsync(WorkTaskContext.WorkTask, ListData.SelectedItem.Picture.SeqNo,
                     _selectedTaskStepRow?.TaskStepSeq).ConfigureAwait(false);
            }
            else
            {
               await FormData.ReloadAsync(WorkTaskContext.WorkTask, _selectedTaskStepRow?.TaskStepSeq).ConfigureAwait(false);
            }
         }
      }

      protected override Task OnCancelChangesAsync()
      {
         // Clears the selection before the base cancel runs, so the cancelled picture is no longer
         // selected.
         ListData.SelectedItem = null;
         return base.OnCancelChangesAsync();
      }

      private void OnPictureStatusChanged(PictureStatusChangedEventArgs args)
      {
         FormData.UpdatePictureStatusChanged(args);
         ListData.UpdatePictureStatusChanged(args);
      }

      /// <inheritdoc/>
      public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
      {
         base.OnNavigatedFrom(e, state);
         EventAggregator.GetEvent<PictureStatusChangedEvent>().Unsubscribe(OnPictureStatusChanged);
      }

      public void OnActionNavigatedFrom(ActionNavigationEventArgs ae, NavigationEventArgs e, IDictionary<string, object> state)
      {
         // Leaving through an action works like normal navigation away, which also unsubscribes
         // the status handler.
         OnNavigatedFrom(e, state);
      }

      public async void OnActionNavigatedTo(ActionNavigationEventArgs ae, NavigationEventArgs e,
         IDictionary<string, object> state)
      {
         // Reset first so a step from an earlier visit cannot filter a navigation that did not
         // come from the task step page.
         _selectedTaskStepRow = null;
         // This path does not call OnNavigatedTo, so it does not subscribe to picture status
         // events.
         if (ae.SourcePageType == typeof(TaskStepViewModel))
         {
            _isTaskStepView = true;
            // If the parameter is not a TaskStepSummary, the step stays null and the whole task is
            // loaded.
            var taskStepSummary = (ae.ActionParameter as TaskStepSummary);
            _selectedTaskStepRow = taskStepSummary?.TaskStep;
            await LoadPictureAndList().ConfigureAwait(true);
         }
         else
         {
            _isTaskStepView = false;
            OnNavigatedTo(e, state);
         }
      }

      protected async override Task OnSaveChangesAsync()
      {
         // The list and form reload only when the save reports success; a failed save keeps the
         // edited form.
         if (await FormData.SaveChangesAsync().ConfigureAwait(true))
         {
            await LoadPictureAndList().ConfigureAwait(true);
         }
      }
   }
}
