/*
 * Keeps media library item files in step with a server: each sync pass uploads items marked for
 * upload, marks newly seen non-binary items for download and fetches them, then asks the media
 * handler to clean up old media at most every thirty minutes. Passes come from a ten-minute timer,
 * enabled in OnStart, and from data change events touching media libraries or their items. Each
 * item's progress is saved as its AttachmentStatus through a fresh data context and announced with
 * a MediaStatusChangedEvent. The pass ends by reporting how many uploads are still waiting or have
 * failed, and most steps stop early once the service is no longer running.
 */
using WelriVio.AppData;
using WelriVio.AppData.Attachments.Media;
using WelriVio.AppData.Model;
using WelriVio.Data.Sync;
using WelriVio.Data;
using WelriVio.Data.Transitions;
using WelriVio.Localization;
using WelriVio.Services.Sync;
using WelriVio.Utility;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace WelriVio.Services.Attachments.Media
{
   public sealed class MediaSyncService : SyncServiceBase, IMediaSyncService
   {
      /// <summary>
      /// Server resource paths are built from this projection name; uploads go to the item set and
      /// downloads to the stream function.
      /// </summary>
      private const string ProjectionName = "MobileAttachments.svc";
      private const string DownloadResourceName = ProjectionName + "/GetMediaFileStream";
      private const string UploadResourceName = ProjectionName + "/MediaItemSet";
      /// <summary>
      /// Passed to UploadFile as the column that receives the uploaded stream.
      /// </summary>
      private const string MediaObjectColumn = "MediaObject";
      /// <summary>
      /// Minimum gap between two calls to the media handler's cleanup.
      /// </summary>
      private static readonly TimeSpan DeleteOldMediaCheckPeriod = TimeSpan.FromMinutes(30);

      private readonly ILogger _logger;
      private readonly IDataContextProvider _db;
      private readonly IMediaHandler _mediaHandler;
      private readonly IAttachmentComms _comms;
      private readonly IInsightsLogger _insightsLogger;

      /// <summary>
      /// Including UploadingToServer means an item left in that state by an interrupted pass is
      /// picked up again on the next pass.
      /// </summary>
      private static readonly AttachmentStatus[] PendingUploadStatuses = new[]
      {
         AttachmentStatus.PendingUpdateToServer,
         AttachmentStatus.UploadingToServer
      };

      private static readonly AttachmentStatus[] PendingDownloadStatuses = new[]
      {
         AttachmentStatus.PendingDownloadFromServer,
         AttachmentStatus.DownloadingFromServer
      };

      /// <summary>
      /// Telemetry dependency target derived once from the configured service URL and reused by
      /// every upload, download and failure record.
      /// </summary>
      private readonly string _dependencyTarget;

      public MediaSyncService(IEventAggregator eventAggregator, ILogger logger, IDataContextProvider dbContext, IMediaHandler mediaHandler, IAttachmentComms comms, IInsightsLogger insightsLogger, ISettings settings)
         : base(nameof(MediaSyncService), logger, eventAggregator)
      {
         _logger = logger;
         _comms = comms;
         _db = dbContext;
         _mediaHandler = mediaHandler;
         _insightsLogger = insightsLogger;

         SyncTriggerer.TimerInterval = TimeSpan.FromMinutes(10);

         // A missing settings object or Login group makes url null, which is passed on unchanged.
         var url = settings?.GetSubGroup("Login")?.Get("ServiceUrl");
         _dependencyTarget = Insights.BaseUrlToDependencyTarget(url, ServiceId);
      }

      /// <summary>
      /// MinValue makes the first pass after construction always run the cleanup.
      /// </summary>
      private DateTime _lastCleanupOldMedia = DateTime.MinValue;

      protected override void OnStart()
      {
         base.OnStart();
         // Paired with the Unsubscribe in OnStop so a stopped service no longer requests syncs on
         // data changes.
         EventAggregator.GetEvent<DataChangedEvent>().Subscribe(OnDataChanged);
         SyncTriggerer.IsTimerEnabled = true;
      }

      protected override void OnStop()
      {
         SyncTriggerer.IsTimerEnabled = false;
         EventAggregator.GetEvent<DataChangedEvent>().Unsubscribe(OnDataChanged);

         base.OnStop();
      }

      private void OnDataChanged(DataChangedEventArgs args)
      {
         // Only changes to media items or libraries request a sync; other changes are ignored.
         if (args.ChangeSet.HasChanges<MediaLibraryItem>() ||
             args.ChangeSet.HasChanges<MediaLibrary>())
         {
            RequestSync();
         }
      }

      protected override async Task OnSyncAsync()
      {
         // When offline, without comms or stopped, the pass does nothing and the syncing status is
         // never begun.
         if (_comms != null && _comms.IsOnline && IsRunning)
         {
            BeginSyncingStatus();

            try
            {
               // A null context skips both transfers, but cleanup still runs and both counts below
               // become zero.
               var ctx = _db.CreateDataContext();
               if (ctx != null)
               {
                  var mediaToUpload = GetMediaToUpload(ctx);
                  if (mediaToUpload.Length > 0)
                  {
                     await UploadMedia(mediaToUpload);
                  }

                  var mediaToDownload = GetMediaToDownload(ctx);
                  if (mediaToDownload.Length > 0)
                  {
                     await DownloadMedia(mediaToDownload);
                  }
               }

               await CleanupOldMedia();

               // If the service stopped during the pass, neither end status is reported.
               if (IsRunning)
               {
                  // Example: 3 items pending and 1 failed gives the MediaUploadsWaiting text with
                  // 3, a newline, then MediaUploadFailing, and the pass ends as failed.
                  var pendingUploadCount = ctx == null ? 0 : ctx.MediaLibraryItems.Count(x => x.AttachmentStatus == AttachmentStatus.PendingUpdateToServer);
                  var failedUploadCount = ctx == null ? 0 : ctx.MediaLibraryItems.Count(x => x.AttachmentStatus == AttachmentStatus.UploadingToServerFailed);
                  string uploadWaitingMessage = null;
                  if (pendingUploadCount > 1)
                  {
                     uploadWaitingMessage = string.Format(Strings.MediaUploadsWaiting, pendingUploadCount);
                  }
                  else if (pendingUploadCount == 1)
                  {
                     uploadWaitingMessage = Strings.MediaUploadWaiting;
                  }
                  if (failedUploadCount > 0)
                  {
                     string uploadFailuresMessage = null;
                     if (failedUploadCount > 1)
                     {
                        uploadFailuresMessage = string.Format(Strings.MediaUploadsFailing, failedUploadCount);
                     }
                     else if (failedUploadCount == 1)
                     {
                        uploadFailuresMessage = Strings.MediaUploadFailing;
                     }
                     if (uploadWaitingMessage != null)
                     {
                        uploadFailuresMessage = uploadWaitingMessage + Environment.NewLine + uploadFailuresMessage;
                     }
                     // Any failed upload makes the pass end as failed even though no exception was
                     // thrown.
                     EndSyncingStatusFail(uploadFailuresMessage);
                  }
                  else
                  {
                     EndSyncingStatusSuccess(uploadWaitingMessage);
                  }
               }
            }
            catch (Exception e)
            {
               // Catches exceptions from context creation, selection, cleanup and counting;
               // per-item transfer errors are already caught in the loops.
               var failReason = HandleException(e);
               EndSyncingStatusFail(failReason);
            }
         }
      }

      private MediaLibraryItem[] GetMediaToUpload(FwDataContext ctx)
      {
         var mediaToSend = ctx.MediaLibraryItems.Where(x => PendingUploadStatuses.Contains((AttachmentStatus)x.AttachmentStatus)).ToArray();
         if (mediaToSend.Any())
         {
            // Some may already be sent, but the status not updated (if moved from another project dir, eg)
            var transitionItems = ctx.TransitionRows.Where(x => x.ProjectionName == "MobileAttachments" && x.EntitySetName == "MediaLibraryItems").OrderBy(x => x.RowId).ToArray();
            // Example: pending items with RowId 5, 7 and 9 and a transition row whose
            // ModifiedRowId is 7 leave 5 and 9 to upload; the ordering does not change which items
            // are removed.
            if (transitionItems.Any())
            {
               var sentMedia = mediaToSend.Join(transitionItems, mli => mli.RowId, t => t.ModifiedRowId, (mli, t) => mli).ToArray();
               // Except compares the same instances taken from mediaToSend, so matched items are
               // removed.
               return mediaToSend.Except(sentMedia).ToArray();
            }
         }
         return mediaToSend;
      }

      /// <summary>
      /// A failure on one item marks only that item as failed with the exception message, and the
      /// loop goes on; it stops at the next item once the service is not running.
      /// </summary>
      private async Task UploadMedia(MediaLibraryItem[] mediaToUpload)
      {
         if (mediaToUpload.Length == 0 || !IsRunning)
         {
            return;
         }

         _logger.Information("[MediaSyncService] Uploading {0} media", mediaToUpload.Length.ToString());
         var itemCountProperties = new Dictionary<string, object> { ["itemCount"] = mediaToUpload.Length.ToString() };
         _insightsLogger?.TrackEvent("MediaUpload", "Media", itemCountProperties);

         SetStatusDetail(Strings.UploadingMedia);
         foreach (var mediaItem in mediaToUpload)
         {
            if (!IsRunning)
            {
               break;
            }

            try
            {
               await UploadMedia(mediaItem);
            }
            catch (Exception e)
            {
               UpdateStatus(mediaItem, AttachmentStatus.UploadingToServerFailed, e.Message);
               _logger.HandleException(ExceptionType.Default, e);
            }
         }
         SetStatusDetail(null);
      }

      /// <summary>
      /// The item is marked uploading before any file work, and a missing local file marks it
      /// failed without a reason.
      /// </summary>
      private async Task UploadMedia(MediaLibraryItem mediaItem)
      {
         UpdateStatus(mediaItem, AttachmentStatus.UploadingToServer);
         var file = await _mediaHandler.GetLocalFileForMediaAsync(mediaItem);
         // The item's ETag is sent with the upload.
         var eTag = mediaItem.GetETagString();
         if (await file.ExistsAsync())
         {
            var queryParams = GetQueryParams(mediaItem, true);

            using (var stream = await file.OpenStreamAsync(LocalFileMode.Open, LocalFileAccess.Read))
            {
               var fileName = Path.GetFileName(file.FilePath);
               // Size in kilobytes with two decimals, e.g. 1536 bytes gives "1.50".
               var fileSize = (stream.Length / 1024.0).ToString("0.00"); // KB
               _logger.Information("[MediaSyncService] Uploading media: {0} [{1} KB]", fileName, fileSize);

               var startUpload = DateTimeOffset.Now;

               await _comms.UploadFile(UploadResourceName, queryParams, MediaObjectColumn, stream, eTag);

               var endUpload = DateTimeOffset.Now;
               var properties = new Dictionary<string, object> { ["fileName"] = fileName, ["fileSize"] = fileSize };
               _insightsLogger?.TrackTime("MediaUpload success", startUpload, endUpload - startUpload, properties);
               // Successful uploads are recorded with their duration; failures are recorded by
               // UpdateStatus with zero duration.
               _insightsLogger?.TrackDependency("UPLOAD", mediaItem.Name, _dependencyTarget, "Media", startUpload.DateTime, endUpload - startUpload, true);
            }
            UpdateStatus(mediaItem, AttachmentStatus.UploadingToServerSuccess);

            _logger.Information("[MediaSyncService] Media upload completed for {0}", Path.GetFileName(file.FilePath));
         }
         else
         {
            UpdateStatus(mediaItem, AttachmentStatus.UploadingToServerFailed);
         }
      }

      /// <summary>
      /// Items with no status that are not binary files are first marked pending download through a
      /// separate context and saved, then the pending query runs again so they are included.
      /// </summary>
      private MediaLibraryItem[] GetMediaToDownload(FwDataContext ctx)
      {
         // Binary files are never marked for download here, so they are only fetched if their
         // status is set elsewhere.
         var newItems = ctx.MediaLibraryItems.Where(x => x.AttachmentStatus == null && x.MediaItemType != MediaType.BinaryFile).ToArray();
         if (newItems.Length != 0)
         {
            var ctxForUpdates = _db.CreateDataContext();
            foreach (var mediaItem in newItems)
            {
               ctxForUpdates.MediaLibraryItems.Attach(mediaItem);
               mediaItem.AttachmentStatus = AttachmentStatus.PendingDownloadFromServer;
            }
            ctxForUpdates.SubmitChanges(false);
         }

         return ctx.MediaLibraryItems.Where(x => PendingDownloadStatuses.Contains((AttachmentStatus)x.AttachmentStatus)).ToArray();
      }

      /// <summary>
      /// Besides stopping, the loop also stops while the database is not yet initialized; that
      /// check runs inside the try, so an error from it marks the current item failed.
      /// </summary>
      private async Task DownloadMedia(MediaLibraryItem[] mediaToDownload)
      {
         if (mediaToDownload.Length == 0 || !IsRunning)
         {
            return;
         }

         _logger.Information("[MediaSyncService] Downloading {0} media", mediaToDownload.Length.ToString());
         var itemCountProperties = new Dictionary<string, object> { ["itemCount"] = mediaToDownload.Length.ToString() };
         _insightsLogger?.TrackEvent("MediaDownload", "Media", itemCountProperties);

         SetStatusDetail(Strings.DownloadingMedia);

         foreach (var media in mediaToDownload)
         {
            try
            {
               if (!IsRunning || IsInitializing())
               {
                  break;
               }

               await DownloadMedia(media);
            }
            catch (Exception e)
            {
               UpdateStatus(media, AttachmentStatus.DownloadingFromServerFailed, e.Message);
               _logger.HandleException(ExceptionType.Default, e);
            }
         }
         SetStatusDetail(null);
      }

      /// <summary>
      /// An existing local file is not fetched again; the item goes straight to
      /// DownloadingFromServerSuccess.
      /// </summary>
      private async Task DownloadMedia(MediaLibraryItem mediaItem)
      {
         if (!IsRunning)
         {
            return;
         }
         UpdateStatus(mediaItem, AttachmentStatus.DownloadingFromServer);
         var file = await _mediaHandler.GetLocalFileForMediaAsync(mediaItem);
         if (!await file.ExistsAsync())
         {
            var queryParams = GetQueryParams(mediaItem);

            _logger.Information("[MediaSyncService] Downloading media: {0}", file.FilePath);

            var startDownload = DateTimeOffset.Now;

            await _comms.DownloadFile(DownloadResourceName, queryParams, file);

            var endDownload = DateTimeOffset.Now;
            var properties = new Dictionary<string, object> { ["fileName"] = mediaItem.Name };
            _insightsLogger?.TrackTime("MediaDownload success", startDownload, endDownload - startDownload, properties);
            _insightsLogger?.TrackDependency("DOWNLOAD", mediaItem.Name, _dependencyTarget, "Media", startDownload.DateTime, endDownload - startDownload, true);

            // With no stored file name the file has no known extension, so one is worked out from
            // its content.
            if (String.IsNullOrEmpty(mediaItem.MediaFile))
            {
               await FixFileExtension(mediaItem, file);
            }
         }
         UpdateStatus(mediaItem, AttachmentStatus.DownloadingFromServerSuccess);
      }

      /// <summary>
      /// The extension found from the content is appended directly to the current file name, saved
      /// as MediaFile, and the file is then renamed. If the context is null the name is not saved,
      /// but the rename still happens.
      /// </summary>
      private async Task FixFileExtension(MediaLibraryItem mediaItem, ILocalFileInfo file)
      {
         FileType fileType;
         using (var stream = await file.OpenStreamAsync(LocalFileMode.Open, LocalFileAccess.Read))
         {
            fileType = new FileTypeChecker().GetFileType(stream);
         }

         if (fileType?.Extension != null)
         {
            var fileName = Path.GetFileName(file.FilePath) + fileType.Extension;

            var ctx = _db.CreateDataContext();
            if (ctx != null)
            {
               ctx.MediaLibraryItems.Attach(mediaItem);
               mediaItem.MediaFile = fileName;
               ctx.SubmitChanges(false);
            }

            // Once MediaFile is set, the handler may point to a different path; any file already
            // there is deleted so the rename does not collide with it.
            try
            {
               // Get the new file location as we need to delete any existing file
               var newFileLocation = await _mediaHandler.GetLocalFileForMediaAsync(mediaItem);
               if (await newFileLocation.ExistsAsync())
               {
                  await newFileLocation.DeleteAsync();
               }
            }
            catch
            {
               // Might not have filter set, so we can't be sure on new file name until MediaFile is updated
            }

            await file.RenameAsync(fileName);
         }
      }

      /// <summary>
      /// Uploads send LibraryId, LibraryItemId and ItemId; downloads send only ItemId.
      /// </summary>
      private Dictionary<string, object> GetQueryParams(MediaLibraryItem mediaItem, bool upload = false)
      {
         var result = new Dictionary<string, object>();

         if (upload)
         {
            result["LibraryId"] = mediaItem.LibraryId;
            result["LibraryItemId"] = mediaItem.LibraryItemId;
         }

         result["ItemId"] = mediaItem.ItemId;

         return result;
      }

      private async Task CleanupOldMedia()
      {
         if (!IsRunning)
         {
            return;
         }
         var now = DateTime.UtcNow;
         // Example: last cleanup at 10:00 UTC, a pass at 10:20 skips it and a pass at 10:31 runs
         // it.
         if (_lastCleanupOldMedia <= now.Subtract(DeleteOldMediaCheckPeriod))
         {
            _logger.Trace("[MediaSyncService] Deleting old media");

            await _mediaHandler.CleanupOldMedia();

            // Set only after the cleanup returns, so a thrown exception leaves the old time and
            // the next pass tries again.
            _lastCleanupOldMedia = now;
         }
      }

      /// <summary>
      /// Does nothing once the service is stopped: no save, no event and no telemetry. A
      /// non-failure status clears FailReason because failReason defaults to null.
      /// </summary>
      private void UpdateStatus(MediaLibraryItem media, AttachmentStatus status, string failReason = null)
      {
         if (!IsRunning)
         {
            return;
         }
         var ctx = _db.CreateDataContext();
         if (ctx != null)
         {
            // Attaching to a fresh context before setting properties lets that context track and
            // save the new values.
            ctx.MediaLibraryItems.Attach(media);
            media.AttachmentStatus = status;
            media.FailReason = failReason;
            ctx.SubmitChanges(false);
            EventAggregator.GetEvent<MediaStatusChangedEvent>().Publish(new MediaStatusChangedEventArgs(media.RowId, status, failReason));
         }

         // Failure telemetry is sent even when no context could be created, with a zero duration
         // and the current local time.
         if (status == AttachmentStatus.DownloadingFromServerFailed || status == AttachmentStatus.UploadingToServerFailed)
         {
            var eventName = status == AttachmentStatus.DownloadingFromServerFailed ? "MediaDownload failure" : "MediaUpload failure";
            var properties = new Dictionary<string, object> { ["fileName"] = media.Name, ["failureReason"] = failReason };
            _insightsLogger?.TrackEvent(eventName, "Media", properties);

            var dependencyType = status == AttachmentStatus.DownloadingFromServerFailed ? "DOWNLOAD" : "UPLOAD";
            _insightsLogger?.TrackDependency(dependencyType, media.Name, _dependencyTarget, "Media", DateTime.Now, TimeSpan.Zero, false);
         }
      }

      /// <summary>
      /// Reads InitializeStatus from the first database info row and reports initializing while it
      /// is below Initialized; a null context counts as initialized.
      /// </summary>
      private bool IsInitializing()
      {
         var ctx = _db.CreateDataContext();
         if (ctx == null)
         {
            return false;
         }
         return ctx.DatabaseInfos.Select(x => x.InitializeStatus).FirstOrDefault() < WelriVio.Data.Sync.InitializeStatus.Initialized;
      }
   }
}
