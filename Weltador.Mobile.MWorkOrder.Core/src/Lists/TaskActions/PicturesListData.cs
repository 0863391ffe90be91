using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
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
using WelriVio.Utility;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions
{
    /// <summary>
    /// Hash set of picture models in work task
    /// </summary>
    public class PicturesListData : ListData<PictureSummary>
    {
        private readonly IDataHandler _data;
        private readonly ILogger _logger;
        private WorkTask _wt;
        /// <summary>
        /// Set for the whole rebuild in BuildList, so that a rebuild starting on top of one already
        /// running returns without touching Items.
        /// </summary>
        private bool _updatingList;
        private JtTaskStepRow _selectedTaskStepRow;

        /// <summary>
        /// Gets or sets the RelatedFormData.
        /// </summary>
        public PictureFormData RelatedFormData { get; set; }

        /// <summary>
        /// Gets a value indicating whether the 'TaskStep UI' is being used.
        /// </summary>
        public bool IsTaskStep => _selectedTaskStepRow != null;

        /// <summary>
        /// Initializes a new instance of the <see cref="PicturesListData"/> class.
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
        /// <param name="logger">Handles error and debug logging.</param>
        public PicturesListData(IDataHandler data, IUiController uiController, IEventAggregator eventAggregator, ILogger logger)
            : base(uiController, eventAggregator)
        {
            _data = data;
            _logger = logger;
        }

        /// <summary>
        /// Loads the related model and updates the UI
        /// </summary>
        /// <param name="wt">The active work task.</param>
        /// <param name="taskStep">The task step if using 'TaskStep UI'.</param>
        /// <returns>Task</returns>
        public Task LoadAsync(WorkTask wt, JtTaskStepRow taskStep = null)
        {
            _wt = wt;
            _selectedTaskStepRow = taskStep;
            // The task and step must be stored before UpdateAsync runs, because the reload reads
            // both fields.
            return UpdateAsync();
        }

        /// <summary>
        /// Updates the UI
        /// </summary>
        /// <returns></returns>
        protected override async Task OnUpdateAsync()
        {
            await LoadPreviousPicturesAsync();
        }

        /// <summary>
        /// Load previous pictures
        /// </summary>
        private async Task LoadPreviousPicturesAsync()
        {
            var taskSeq = _wt?.JtTask?.TaskSeq;
            var taskStepSeq = _selectedTaskStepRow?.TaskStepSeq;

            // With no task sequence the list is cleared to empty rather than queried; with a step
            // row only that step's pictures are fetched, otherwise the whole task's.
            var pictures = !taskSeq.HasValue
                               ? new WoPicture[0]
                               : _selectedTaskStepRow == null
                                   ? await _data.GetTaskPictureAsync(taskSeq.Value)
                                   : await _data.GetTaskStepPictureAsync(taskSeq.Value, taskStepSeq);

            BuildList(pictures);
        }

        /// <summary>
        /// Loads a list of pictures
        /// </summary>
        /// <param name="pictures">The new list of pictures to show.</param>
        private void BuildList(IEnumerable<WoPicture> pictures)
        {
            // Only one update at a time.
            if (_updatingList)
            {
                // A rebuild that arrives mid-rebuild is dropped, not queued, so its pictures are
                // not shown until the next update.
                return;
            }

            _updatingList = true;

            // RelatedFormData must be set before the first load, since this line reads it with no
            // null check.
            var previousRowId = RelatedFormData.Picture?.RowId;
            var newArr = pictures.Select(i => new PictureSummary(i.Picture)).ToArray();
            // Deferring the refresh lets the view redraw once after the clear and the adds, not
            // once for each picture.
            using (Items.DeferRefresh())
            {
                Items.Clear();
                foreach (var p in newArr)
                {
                    Items.Add(p);
                }
            }

            // If we had a previous picture, select it.
            SelectedItem = newArr.Where(i =>
                {
                    if (previousRowId.HasValue)
                    {
                        return i.Picture.RowId == previousRowId.GetValueOrDefault();
                    }

                    return false;
                })
                .FirstOrDefault();

            // The guard is released before the thumbnails are requested, so a thumbnail callback
            // that triggers another update is not skipped.
            _updatingList = false;

            UpdatePictureThumbnails();
        }

        /// <summary>
        /// Called when [selected item changed].
        /// </summary>
        protected override async void OnSelectedItemChanged()
        {
            base.OnSelectedItemChanged();

            // An exception here escapes an async void method and cannot be caught by whoever
            // changed the selection.
            await LoadSelectedPictureInner();
        }

        private async Task LoadSelectedPictureInner()
        {
            // A null selection, or a summary without a picture, loads a blank picture form for the
            // same work order and step.
            if (SelectedItem?.Picture != null)
            {
                // Existing picture
                await RelatedFormData.LoadExistingPictureAsync(_wt.MobileWorkOrderSeq, SelectedItem.Picture.SeqNo, _selectedTaskStepRow?.TaskStepSeq);
            }
            else
            {
                // New picture
                await RelatedFormData.LoadNewPicture(_wt.MobileWorkOrderSeq, _selectedTaskStepRow?.TaskStepSeq);
            }
        }

        /// <summary>
        /// Updates picture file statuses
        /// </summary>
        /// <param name="args">
        /// The Picture status changed  event arguments.
        /// </param>
        public void UpdatePictureStatusChanged(PictureStatusChangedEventArgs args)
        {
            foreach (var pictureSummary in Items)
            {
                if (pictureSummary.Picture.RowId == args.RowId)
                {
                    pictureSummary.Status = args.Status;

                    // Needs to update existing thumbnail
                    if (args.Status == DocumentStatus.DOWNLOADING || args.Status == DocumentStatus.UPLOADING)
                    {
                        // Clearing the cached thumbnail makes the platform override build a new
                        // one for a file that is being downloaded or uploaded.
                        pictureSummary.FileThumnail = null;
                    }

                    // The thumbnail is refreshed for every status, not only Download and Upload,
                    // but for other statuses the cached image stays in place.
                    UpdatePictureThumbnail(pictureSummary);
                }
            }
        }

        /// <summary>
        /// Called after the list is updated to trigger loading of file thumbnail
        /// </summary>
        private void UpdatePictureThumbnails()
        {
            try
            {
                foreach (var docDetail in Items)
                {
                    UpdatePictureThumbnail(docDetail);
                }
            }
            catch (Exception ex)
            {
                // An exception from a platform thumbnail override is logged and stops the
                // remaining thumbnails in this pass.
                _logger.HandleException(ExceptionType.Generic, ex);
            }
        }

        /// <summary>
        /// Implemented by platforms across projects to update the given documents thumbnail.
        /// </summary>
        /// <param name="docDetail">Document model for given document.</param>
        public virtual void UpdatePictureThumbnail(PictureSummary docDetail)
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
            if (args.ChangeSet.HasChanges<MobileWorkOrderPictureRow>())
            {
                // Any picture change reloads the list, whatever caused it.
                await UpdateAsync();
            }

            // After the reload, only pictures that are already Downloaded and whose own row
            // changed get a new thumbnail.
            if (args.Cause == "User" && args.ChangeSet.HasChanges<MobileWorkOrderPictureRow>())
            {
                foreach (var pictureSummary in Items)
                {
                    // Reload any previews which are marked as status downloaded - Caused by NewDocumentRevisionSaved.
                    if (pictureSummary.Picture.PictureFileStatus == DocumentStatus.DOWNLOADED.ToString()
                        && args.ChangeSet.HasChanges(
                            typeof(MobileWorkOrderPictureRow),
                            pictureSummary.Picture.RowId))
                    {
                        pictureSummary.FileThumnail = null;
                        UpdatePictureThumbnail(pictureSummary);
                    }
                }
            }

            if (args.Cause == "Sync" && args.ChangeSet.HasChanges<MobileWorkOrderPictureRow>())
            {
                // A sync change reloads the pictures a second time straight after UpdateAsync
                // above.
                await LoadPreviousPicturesAsync();
            }
        }
    }
}
