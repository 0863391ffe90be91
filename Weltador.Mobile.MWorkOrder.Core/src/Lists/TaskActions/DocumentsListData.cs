using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Events.Events;
using WelriVio.Framework.Data;
using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Lists;
using Prism.Events;
using System;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.NavParams;

namespace Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions
{
    /// <summary>
    /// Hash set of document models in work task
    /// </summary>
    public class DocumentsListData : ListData<DocumentSummary>
    {
        private readonly IDataHandler _data;
        private readonly IAppNavigationService _navigationService;
        private readonly IUpdateHandler _updateHandler;
        private WorkTask _wt;
        /// <summary>
        /// Guards LoadPreviousDocumentsAsync against a second reload starting while one is in
        /// progress.
        /// </summary>
        private bool _updatingList;
        private long? _taskStepSeq;

        /// <summary>
        /// Gets or sets the RelatedFormData.
        /// </summary>
        public DocumentsFormData RelatedFormData { get; set; }

        /// <summary>
        /// Gets a value indicating whether the 'TaskStep UI' is being used.
        /// </summary>
        public bool IsTaskStep => _taskStepSeq > 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentsListData"/> class.
        /// </summary>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <param name="uiController">
        /// The UiController instance, to access UI changes.
        /// </param>
        /// <param name="eventAggregator">
        /// The event aggregator.
        /// </param>
        public DocumentsListData(
            IDataHandler data,
            IUiController uiController,
            IEventAggregator eventAggregator,
            IAppNavigationService navigationService,
            IUpdateHandler updateHandler)
            : base(uiController, eventAggregator)
        {
            _data = data;
            _navigationService = navigationService;
            _updateHandler = updateHandler;
        }

        /// <summary>
        /// Loads the related model and updates the UI
        /// </summary>
        /// <param name="wt">The active work task.</param>
        /// <param name="taskStepSeq">The task step if using 'TaskStep UI'.</param>
        /// <returns>Task</returns>
        public Task LoadAsync(WorkTask wt, long? taskStepSeq = default)
        {
            _wt = wt;
            _taskStepSeq = taskStepSeq;

            return UpdateAsync();
        }

        /// <summary>
        /// Updates the UI
        /// </summary>
        /// <returns></returns>
        protected override async Task OnUpdateAsync()
        {
            await LoadPreviousDocumentsAsync();
        }

        /// <summary>
        /// Load previous documents
        /// </summary>
        private async Task LoadPreviousDocumentsAsync()
        {
            // A reload is dropped while another is running, and also when no work task has been
            // loaded yet.
            if (_updatingList || _wt == null)
            {
                return;
            }
            _updatingList = true;
            try
            {

            string previousDocNo = null;
            if (RelatedFormData != null && RelatedFormData.DocumentRevision != null)
            {
                // The open form's revision is preferred over the list selection, so an edit in
                // progress keeps its place. OldDocNo is used first so that a renumbered revision
                // can still be matched.
                previousDocNo = RelatedFormData.DocumentRevision.OldDocNo ?? RelatedFormData.DocumentRevision.DocNo;
            }
            else if (SelectedItem != null)
            {
                previousDocNo = SelectedItem.DocumentRevision.OldDocNo ?? SelectedItem.DocumentRevision.DocNo;
            }

            // The IsTaskStep flag only tells the data handler the mode; the rows for this
            // particular step are picked out below.
            var supportingDocCollection = await _data.GetTaskDocumentsAsync(_wt.TaskSeq, IsTaskStep);
            if (supportingDocCollection != null)
            {
                if (IsTaskStep)
                {
                    // The step's key part is matched with its closing caret, so a step sequence of
                    // 12 does not also match a key holding TASK_STEP_SEQ=123.
                    supportingDocCollection =
                        supportingDocCollection.Where(x => x.DocumentRevision.F1KeyRef.Contains($"TASK_STEP_SEQ={_taskStepSeq}^"))
                                               .ToList();
                }

                using (Items.DeferRefresh())
                {
                    Items.Clear();
                    foreach (var supportingDocument in supportingDocCollection)
                    {
                        var docDetail = new DocumentSummary(supportingDocument.DocumentRevision, supportingDocument.MobileDocumentClass);
                        Items.Add(docDetail);
                    }
                }

                // If we had the previous doc, select it.
                SelectedItem = !string.IsNullOrEmpty(previousDocNo)
                                   ? Enumerable.FirstOrDefault(Items, x => x.DocumentRevision.DocNo == previousDocNo || x.DocumentRevision.OldDocNo == previousDocNo)
                                   : null;
            }
            // If the fetch returns null, Items keeps its previous contents.
            }
            finally
            {
                // Reset even if the fetch throws, so later reloads can run.
                _updatingList = false;
            }

            UpdateDocumentThumbnails();
        }

        /// <summary>
        /// Called when [selected item changed].
        /// </summary>
        protected override async void OnSelectedItemChanged()
        {
            base.OnSelectedItemChanged();

            await LoadSelectedDocumentInner();
        }

        private async Task LoadSelectedDocumentInner()
        {
            if (SelectedItem != null)
            {
                var docTaskSeq = SelectedItem.DocumentRevision.GetDocTaskSequenceFromKeyRef();

                // When the key reference has no parsable task sequence, the loaded task's sequence
                // is used; with no task loaded, taskSeq stays 0.
                if (!long.TryParse(docTaskSeq.StrTaskSeq, out var taskSeq) && _wt != null)
                {
                    taskSeq = _wt.JtTask.TaskSeq;
                }

                // When the key reference has no parsable step sequence and the step view is off,
                // taskStepSeq stays 0 and that 0 is passed on.
                if (!long.TryParse(docTaskSeq.StrTaskStepSeq, out var taskStepSeq) && IsTaskStep)
                {
                    taskStepSeq = _taskStepSeq.Value;
                }

                // On the Windows build the document opens in the form beside the list; on other
                // builds the user is taken to a separate document page.
                if (Behaviours.ForWindowsOSSpecific)
                {
                    if (SelectedItem.DocumentRevision == null)
                    {
                        // New document revision
                        await RelatedFormData.LoadNewDocumentRevisionAsync(_wt, taskStepSeq);
                    }
                    else
                    {
                        // Existing document revision
                        await RelatedFormData.LoadExistingDocumentRevisionAsync(_wt, SelectedItem.DocumentRevision.RowId, taskStepSeq);
                    }
                }
                else
                {
                    _navigationService.NavigateToDocument(DocumentNavParam.FromDocumentRevision(_wt.MobileWorkOrderSeq, taskStepSeq, SelectedItem.DocumentRevision));
                }
            }
            else if (Behaviours.ForWindowsOSSpecific)
            {
                // Selected item is being set to null as part of the UpdateAsync cycle

                // We don't want to call this for iOS until we've redirected the user to an
                // edit document form.
                await RelatedFormData.LoadNewDocumentRevisionAsync(_wt, _taskStepSeq);
            }
        }

        /// <summary>
        /// Updates document file statuses
        /// </summary>
        /// <param name="args">
        /// The document changed  event arguments.
        /// </param>
        public void UpdateDocumentStatusChanged(DocManOperationEventArgs args)
        {
            foreach (var documentSummary in Items)
            {
                if (documentSummary.DocumentRevision.RowId == args.RowId)
                {
                    documentSummary.Status = args.Status;

                    // Needs to update existing thumbnail
                    if (args.Status == DocumentStatus.DOWNLOADING || args.Status == DocumentStatus.UPLOADING)
                    {
                        // Clearing the cached thumbnail forces the platform override to build a
                        // new one for a file in transit.
                        documentSummary.FileThumnail = null;
                    }

                    UpdateDocumentThumbnail(documentSummary);
                }
            }
        }

        /// <summary>
        /// Called after the list is updated to trigger loading of file thumbnail
        /// </summary>
        private void UpdateDocumentThumbnails()
        {
            try
            {
                for (var i = 0; i < Items.Count; i++)
                {
                    var docDetail = Items[i];
                    UpdateDocumentThumbnail(docDetail);
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed without logging, and the remaining thumbnails in this
                // pass are skipped.
                _ = ex.Message;
            }
        }

        /// <summary>
        /// Implemented by platforms across projects to update the given documents thumbnail.
        /// </summary>
        /// <param name="docDetail">Document model for given document.</param>
        public virtual void UpdateDocumentThumbnail(DocumentSummary docDetail)
        {
            // Implemented by platforms across projects to update the given documents thumbnail.
        }

        /// <summary>
        /// Called when [data changed].
        /// </summary>
        /// <param name="args">The arguments.</param>
        protected override async void OnDataChanged(DataChangedEventArgs args)
        {
            base.OnDataChanged(args);
            if (args.ChangeSet.HasChanges<MobileDocumentRevisionRow>())
            {
                // Any document revision change reloads the list, whatever caused it.
                await UpdateAsync();
            }

            // Only revisions already marked Downloaded and whose own row is in the change set get
            // a new thumbnail.
            if (args.Cause == "User" && args.ChangeSet.HasChanges<MobileDocumentRevisionRow>())
            {
                foreach (var documentSummary in Items)
                {
                    // Reload any previews which are marked as status downloaded - Caused by NewDocumentRevisionSaved.
                    if (documentSummary.DocumentRevision.DocLineState == DocumentStatus.DOWNLOADED.ToString()
                        && args.ChangeSet.HasChanges(
                            typeof(MobileDocumentRevisionRow),
                            documentSummary.DocumentRevision.RowId))
                    {
                        documentSummary.FileThumnail = null;
                        UpdateDocumentThumbnail(documentSummary);
                    }
                }
            }

            if (args.Cause == "Sync" && args.ChangeSet.HasChanges<MobileDocumentRevisionRow>())
            {
                // A sync change runs a second reload after UpdateAsync; it goes through UpdateAsync
                // too, so it waits behind a running reload instead of dropping a later one.
                await UpdateAsync();
            }
        }
    }
}
