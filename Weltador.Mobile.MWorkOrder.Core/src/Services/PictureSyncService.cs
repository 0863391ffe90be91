/*
 * Keeps work-order picture files in step between the device and the server: it downloads pictures
 * missing locally and uploads pictures waiting to go up. A pass starts when the service is built
 * and again on each data change that is a sync or touches picture rows. Every pass runs on a
 * background task behind a one-slot semaphore, so passes never overlap and queue in turn. Within a
 * pass, rows are read once, the pending ones are set aside, downloads run first, then uploads.
 * Every status change is saved at once and published as a PictureStatusChangedEvent, so listeners
 * can follow each row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Events.Events;
using WelriVio.Framework.Data;
using DataChangedEvent = WelriVio.AppData.DataChangedEvent;
using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;
using WelriVio.Services.Comm.TouchApps;
using WelriVio.Utility;
using Unity;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Core.Services
{
    public sealed class PictureSyncService : IPictureSyncService, IDisposable
    {
        private const string ResourceName_Upload = "mWorkOrder.MobileWorkOrderPictureUpload";
        private const string ResourceName_Download = "mWorkOrder.MobileWorkOrderPictureDownload";
        /// <summary>
        /// Statuses are stored on the row as enum names, so the set is kept as strings; rows in any
        /// of these statuses are picked up by a full scan, which is how an UploadErrorRetry row
        /// gets another try.
        /// </summary>
        private static readonly string[] PendingStatuses = new[]
        {
            DocumentStatus.Pending.ToString(), DocumentStatus.Uploading.ToString(), DocumentStatus.UploadErrorRetry.ToString()
        };
        private readonly IEventAggregator _eventAggregator;
        private readonly ILogger _logger;
        private readonly IAppsDataContextProvider _db;
        private readonly IPictureHandler _pictureHandler;
        private readonly TouchAppsCommsBase _comms;
        /// <summary>
        /// Allows one pass at a time; Sync callers queue on it from the thread pool.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim _lock = new System.Threading.SemaphoreSlim(1);

        public PictureSyncService(
            IEventAggregator eventAggregator,
            ILogger logger,
            IAppsDataContextProvider dbContext,
            IPictureHandler pictureHandler,
            [OptionalDependency]TouchAppsCommsBase comms)
        {
            _eventAggregator = eventAggregator;
            _logger = logger;
            _comms = comms;
            _db = dbContext;
            _pictureHandler = pictureHandler;

            _eventAggregator.GetEvent<DataChangedEvent>().Subscribe(OnDataChanged);

            // The first pass runs with null args, so it scans every pending picture left from
            // earlier runs.
            Sync();
        }

        private void OnDataChanged(DataChangedEventArgs args)
        {
            // Changes to other tables start no pass unless the change's cause is "Sync".
            if (args.Cause == "Sync" || args.ChangeSet.HasChanges<MobileWorkOrderPictureRow>())
            {
                Sync(args);
            }
        }

        public void Sync(DataChangedEventArgs args = null)
        {
            // The comms dependency is optional; without it no pass is ever started and statuses
            // stay as they are.
            if (_comms == null)
            {
                return;
            }

            // Returns at once; the caller cannot await the pass or see its errors.
            Task.Run(async () =>
            {
                await _lock.WaitAsync();

                try
                {
                    await SyncAsync(args);
                }
                finally
                {
                    _lock.Release();
                }
            });
        }

        /// <summary>
        /// With null args, scans every picture in a pending status. Otherwise it scans only the
        /// picture rows the change names, and skips rows that no longer exist.
        /// </summary>
        private async Task SyncAsync(DataChangedEventArgs args)
        {

            var ctx = _db.CreateDataContext();
            {
                IQueryable<MobileWorkOrderPictureRow> pictures;
                if (args == null)
                {
                    // Read once: the upload step gets the rows the download step has just marked
                    // Pictured, not a new query that leaves them out.
                    pictures = ctx.MobileWorkOrderPictures.Where(x => PendingStatuses.Contains(x.PictureFileStatus)).ToArray().AsQueryable();
                }
                else
                {
                    // Only the picture rows the change names; rows that no longer exist are skipped.
                    var rowIds = args.ChangeSet.GetChangedRowIds().Where(x => x.Item1 == "mobile_work_order_picture").Select(x => x.Item2).ToArray();
                    // The whole picture table is read into memory and then filtered by the changed
                    // row ids.
                    pictures = ctx.MobileWorkOrderPictures.ToArray()
                        .Where(x => rowIds.Contains(x.RowId))
                        .AsQueryable();
                }

                var totalCount = 0;

                // Only the rows pending upload when read are uploaded. They are taken before the
                // download step, which marks them Pictured.
                var picturesToUpload = pictures.Where(x => PendingStatuses.Contains(x.PictureFileStatus)).ToArray();
                // The pass reads downloadCount from here, not the number of rows marked Pictured.
                var downloadCount = await DownloadPictures(ctx, pictures);
                if (downloadCount > 0)
                {
                    DebugLog("[PictureSyncService] Downloaded " + downloadCount + " pictures.");
                    totalCount += downloadCount;
                }

                // Gets the array taken before the download step, so rows in a pending status that
                // download just set to Pictured are still uploaded.
                var uploadCount = await UploadPictures(ctx, picturesToUpload);
                if (uploadCount > 0)
                {
                    DebugLog("[PictureSyncService] Uploaded " + uploadCount + " pictures.");
                    totalCount += uploadCount;
                }
                if (totalCount > 0)
                {
                    DebugLog("[PictureSyncService] Done syncing " + totalCount + " pictures.");
                }
            }
        }

        private async Task<int> DownloadPictures(AppsDataContext ctx, IEnumerable<MobileWorkOrderPictureRow> picturesToDownload)
        {
            // Counts by the same rule as the filter on the next line, so the logged figure matches
            // the rows walked.
            DebugLog($"[PictureSyncService] Checking for downloads: {picturesToDownload.Count(x => x.PictureFileStatus != DocumentStatus.Pictured.ToString())} pictures");
            var count = 0;

            picturesToDownload = picturesToDownload.Where(x => x.PictureFileStatus != DocumentStatus.Pictured.ToString()).ToArray();

            foreach (var picture in picturesToDownload)
            {
                try
                {
                    var file = await _pictureHandler.GetLocalFileForPictureAsync(picture);
                    // A file already on the device is not fetched again; the row is only marked
                    // Pictured and is not counted.
                    if (!await file.ExistsAsync())
                    {
                        UpdateStatus(ctx, picture, DocumentStatus.Downloading);
                        var uriString = CreatePictureUriString(ctx, picture);
                        DebugLog("[PictureSyncService] Downloading picture: " + file.FullFilePath);
                        using (var response = await _comms.GetFileAsResponseStream(ResourceName_Download, uriString))
                        {
                            await file.WriteStreamAsync(response.Stream);
                        }
                        // The local path is saved only after the stream has been written to the
                        // file.
                        UpdateFilePath(ctx, picture, file.FullFilePath);
                        count++;
                    }
                    UpdateStatus(ctx, picture, DocumentStatus.Pictured);
                }
                catch (Exception ex)
                {
                    // A failure on one row marks it DownloadError and the loop goes on with the
                    // next row; DownloadError is not a pending status, so full scans do not pick
                    // it up again.
                    UpdateStatus(ctx, picture, DocumentStatus.DownloadError);
                    _logger.HandleException(ExceptionType.Temporary, ex);
                }
            }

            return count;
        }


        private async Task<int> UploadPictures(AppsDataContext ctx, IEnumerable<MobileWorkOrderPictureRow> pictureToUpload)
        {
            DebugLog($"[PictureSyncService] Uploading {pictureToUpload.Count(x => x.PictureFileStatus != DocumentStatus.Pictured.ToString())} pictures");
            var count = 0;

            foreach (var row in pictureToUpload)
            {
                var fileUri = CreatePictureUriString(ctx, row);
                try
                {
                    UpdateStatus(ctx, row, DocumentStatus.Uploading);
                    using (var stream = await _pictureHandler.GetStreamForPictureUploadAsync(row))
                    {
                        // Both a local stream and a server key for the row's SeqNo are needed;
                        // otherwise the row goes to UploadErrorRetry and waits for a later full
                        // scan.
                        if (stream != null && ctx.IsServerKeyReceived("mobile_work_order_picture", row.SeqNo.ToString()))
                        {
                            DebugLog("[PictureSyncService] Uploading file: " + System.IO.Path.GetFileName(row.FilePath) + " [" + ((double)stream.Length / 1024).ToString("0.00") + " KB]");
                            if (await _comms.UploadDocumentFile(ResourceName_Upload, fileUri, stream))
                            {
                                UpdateStatus(ctx, row, DocumentStatus.Uploaded);
                                DebugLog("[PictureSyncService] File upload completed for " + System.IO.Path.GetFileName(row.FilePath));
                                count++;
                            }
                            else
                            {
                                // A false result from the upload call is treated like a missing
                                // stream: the row stays pending for a retry.
                                UpdateStatus(ctx, row, DocumentStatus.UploadErrorRetry);
                            }
                        }
                        else
                        {
                            UpdateStatus(ctx, row, DocumentStatus.UploadErrorRetry);
                        }
                    }
                }
                catch (Exception ex)
                {
                    UpdateStatus(ctx, row, DocumentStatus.UploadErrorRetry);
                    _logger.HandleException(ExceptionType.Temporary, ex);
                }
            }
            return count;
        }

        private void DebugLog(string message)
        {
        }

        private string CreatePictureUriString(AppsDataContext ctx, MobileWorkOrderPictureRow pictureRow)
        {
            // Each call asks for a new message id, which costs two database submits. With TaskSeq
            // 5, no step or instance seq and SeqNo 7 the result is
            // "?__device_id=…&__message_id=…&task_seq=5&seq_no=7".
            var sb = new StringBuilder($"?__device_id={_comms.DeviceId}&__message_id={GetForcedMessageId(ctx)}");
            if (pictureRow.TaskSeq.HasValue)
            {
                sb.Append($"&task_seq={pictureRow.TaskSeq}");
            }
            if (pictureRow.TaskStepSeq.HasValue)
            {
                sb.Append($"&task_step_seq={pictureRow.TaskStepSeq.Value}");
            }
            if (pictureRow.ExecutionInstanceSeq.HasValue)
            {
                sb.Append($"&execution_instance_seq={pictureRow.ExecutionInstanceSeq}");
            }
            sb.Append($"&seq_no={pictureRow.SeqNo}");

            return sb.ToString();
        }

        /// <summary>
        /// Gets a fresh id by saving a throwaway transition row, reading the RowId it was given,
        /// and deleting it again.
        /// </summary>
        private static long GetForcedMessageId(AppsDataContext ctx)
        {
            var row = new WelriVio.Data.Transitions.TransitionRow();
            ctx.TransitionRows.InsertOnSubmit(row);
            row.TableName = "TempEntry";
            ctx.SubmitChanges(false);
            // RowId is read after the first submit, once the row has been saved.
            var id = row.RowId;
            ctx.TransitionRows.DeleteOnSubmit(row);
            ctx.SubmitChanges(false);

            return id;
        }

        private void UpdateStatus(AppsDataContext ctx, MobileWorkOrderPictureRow pictureRow, DocumentStatus status)
        {
            var statusStr = status.ToString();
            // Setting a row to the status it already has writes nothing and publishes no event.
            if (statusStr != pictureRow.PictureFileStatus)
            {
                // The row is attached to this context before the change, so the submit saves it.
                ctx.MobileWorkOrderPictures.Attach(pictureRow);
                pictureRow.PictureFileStatus = statusStr;
                ctx.SubmitChanges(false);

                _eventAggregator.GetEvent<PictureStatusChangedEvent>().Publish(new PictureStatusChangedEventArgs(status, pictureRow.RowId));
            }
        }

        /// <summary>
        /// Saves the path with no event, unlike UpdateStatus.
        /// </summary>
        private static void UpdateFilePath(AppsDataContext ctx, MobileWorkOrderPictureRow pictureRow, string filePath)
        {
            ctx.MobileWorkOrderPictures.Attach(pictureRow);
            pictureRow.FilePath = filePath;
            ctx.SubmitChanges(false);
        }

        public void Dispose()
        {
            // Unsubscribing first means no new pass is started while the semaphore is disposed.
            _eventAggregator.GetEvent<DataChangedEvent>().Unsubscribe(this.OnDataChanged);
            _lock.Dispose();
        }
    }
}
