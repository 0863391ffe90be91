/*
 * Ties a document form and a document list together for the current work task, and offers two
 * actions that pick a document from a file or the camera through the form's commands. Navigating
 * in, plainly or from an action, loads a new document revision into the form and then loads the
 * list, passing the selected task step's sequence or null. While the page is shown, document
 * operation events arrive on the UI thread and go to both form and list. Leaving the page stops
 * them.
 */
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Services;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Events.Events;
using Weltador.Mobile.MWorkOrder.Events.EventArguments;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Forms;
using WelriVio.UI.Navigation;
using WelriVio.UI.Observables;
using WelriVio.UI.Services;
using Unity;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.TaskActions
{
    /// <summary>
    /// A view-model for document management.
    /// </summary>
    public class DocumentManagementViewModel : FormWithListViewModel<DocumentsFormData, AppDocumentsListData, DocumentSummary>, IDocumentManagementViewModel, INavigationAware, IActionNavigationAware
    {
        private readonly IDataHandler _data;
        private readonly IUiController _uiController;
        private readonly IDocumentHandler _documentHandler;

        /// <summary>
        /// Set only by OnActionNavigatedTo and cleared on action navigation away. While null, every
        /// load gets a null step sequence.
        /// </summary>
        private JtTaskStepRow _selectedTaskStepRow;

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentManagementViewModel"/> class.
        /// </summary>
        public DocumentManagementViewModel(
            DocumentsFormData formData,
            AppDocumentsListData listData,
            IDataHandler data,
            IUpdateHandler updateHandler,
            IEventAggregator eventAggregator,
            IAppLookupService lookupController,
            IAppPermissions permissions,
            IWorkTaskContext workTaskContext,
            IDocumentHandler documentHandler,
            IUiController uiController,
            IDialogService dialogService,
            Core.Services.IToastService toast,
            IAppNavigationService navigation)
            : base(formData, listData, workTaskContext, eventAggregator)
        {
            // Gives the list a reference to the form data before any load runs.
            ListData.RelatedFormData = FormData;

            _data = data;
            _uiController = uiController;
            _documentHandler = documentHandler;

            // Both actions reuse the form's own commands, so the toolbar triggers the same logic
            // as the form.
            Actions.Add(new FormDataAction(Resources.File, Symbol.Attach, FormData.SelectDocumentFromGalleryCommand));
            Actions.Add(new FormDataAction(Resources.Camera, Symbol.Camera, FormData.SelectDocumentFromCameraCommand));
        }

        /// <inheritdoc/>
        protected override async void OnExecutionInstanceChanged(WorkTaskChangedEventArgs e)
        {
            // Base handling runs first. Then the list is reloaded before the form, both for the
            // same work task and step.
            base.OnExecutionInstanceChanged(e);

            // A details refresh is not reloaded here; only other change types
            // refresh the list and form.
            if (e.ChangeType != ExecutionInstanceChangeType.Details)
            {
                await ListData.LoadAsync(WorkTaskContext.WorkTask, _selectedTaskStepRow?.TaskStepSeq);
                await FormData.ReloadAsync(WorkTaskContext.WorkTask);
            }
        }

        /// <inheritdoc/>
        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);

            // Subscribing before the load means operation events raised while loading also reach
            // the form and list.
            EventAggregator.GetEvent<DocumentManagementOperationEvent>().Subscribe(OnDocumentStatusChanged, ThreadOption.UIThread);
            await LoadDocumentFormAndList();
        }
        private async Task LoadDocumentFormAndList()
        {
            // The form's new revision is prepared before the list is loaded.
            await LoadSelectedDocumentInner();
            await ListData.LoadAsync(WorkTaskContext.WorkTask, _selectedTaskStepRow?.TaskStepSeq);
        }
        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
            // Pairs with the subscription in OnNavigatedTo, so no events reach this view-model
            // once the page has been left.
            EventAggregator.GetEvent<DocumentManagementOperationEvent>().Unsubscribe(OnDocumentStatusChanged);
        }

        /// <summary>
        /// Form and list each apply the same event arguments, form first.
        /// </summary>
        private void OnDocumentStatusChanged(DocManOperationEventArgs args)
        {
            FormData.UpdateDocumentStatusChanged(args);
            ListData.UpdateDocumentStatusChanged(args);
        }

        /// <inheritdoc/>
        protected override async Task OnSaveChangesAsync()
        {
            // The list is reloaded only when the form reports a successful save. On false, the
            // list keeps its current rows.
            if (await FormData.SaveChangesAsync())
            {
                await ListData.LoadAsync(WorkTaskContext.WorkTask, _selectedTaskStepRow?.TaskStepSeq);
            }
        }

        /// <inheritdoc/>
        protected override async Task OnCancelChangesAsync()
        {
            await FormData.CancelChangesAsync();
        }

        private async Task LoadSelectedDocumentInner()
        {
            // Without an execution instance sequence, the form is left unloaded and only the list
            // loads.
            if (WorkTaskContext.ExecutionInstanceSeq != null)
            {
                await FormData.LoadNewDocumentRevisionAsync(WorkTaskContext.WorkTask, _selectedTaskStepRow?.TaskStepSeq);
            }
        }

        public void OnActionNavigatedFrom(ActionNavigationEventArgs ae, NavigationEventArgs e, IDictionary<string, object> state)
        {
            // Cleared before leaving, so a later plain navigation does not reuse this step.
            _selectedTaskStepRow = null;
            OnNavigatedFrom(e, state);
        }

        public void OnActionNavigatedTo(ActionNavigationEventArgs ae, NavigationEventArgs e, IDictionary<string, object> state)
        {
            // With no source page the selection is cleared. If the source is the task step page
            // but the parameter is not a TaskStepSummary, the selection becomes null. Any other
            // source page keeps the previous selection.
            if (ae.SourcePageType == null)
            {
                _selectedTaskStepRow = null;
            }
            else if (ae.SourcePageType == typeof(TaskStepViewModel))
            {
                var selectedTaskStep = ae.ActionParameter as TaskStepSummary;
                _selectedTaskStepRow = selectedTaskStep?.TaskStep;
            }

            // The step is set before OnNavigatedTo, because its loads read it.
            OnNavigatedTo(e, state);
        }
    }
}
