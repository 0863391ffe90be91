/*
 * Keeps document files on the device in step with the server by moving EdmFile rows through upload
 * and download attachment statuses. A pass runs when the base class triggers a sync: on a
 * ten-minute timer, or when a DataChangedEvent touches EdmFile or MobileDocClass rows. Each pass
 * first uploads queued files. It then marks push-to-mobile documents that have no status as
 * download-queued and downloads them. It ends with a throttled cleanup of old documents and a
 * summary status. Status changes made through UpdateStatus are saved in a fresh data context and
 * published as DocumentStatusChangedEvent, and the work between files stops once the service is no
 * longer running.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Prism.Events;
using Weltador.Cloud.Client.Exceptions;
using WelriVio.Services.Sync;
using WelriVio.Utility;
using WelriVio.Data;
using WelriVio.Data.Sync;
using WelriVio.Database;
using WelriVio.AppData.Attachments.Documents;
using WelriVio.AppData;
using WelriVio.AppData.Model;
using WelriVio.AppData.Messages;
using WelriVio.Metadata;
using WelriVio.Localization;

namespace WelriVio.Services.Attachments.Documents
{
  public sealed class DocumentSyncService : SyncServiceBase, IDocumentSyncService, IDisposable
  {
    #region Private constants

    private const string ProjectionName = "MobileAttachments.svc";
    private const string DownloadResourceName = ProjectionName + "/GetDocFileStream";
    private const string UpLoadResourceName = ProjectionName + "/EdmFileSet";
    private const string DocObjectColumn = "FileData";

    /// <summary>
    /// Cleanup of old documents runs at most once in this period, measured against
    /// _lastCleanupOldDocuments.
    /// </summary>
    private static readonly TimeSpan DeleteOldDocumentsCheckPeriod = TimeSpan.FromMinutes(30);

    /// <summary>
    /// The in-progress statuses count as pending as well, so a file left Uploading or Downloading
    /// by an interrupted pass is picked up again on the next pass.
    /// </summary>
    private static readonly AttachmentStatus[] PendingUploadStatuses = { AttachmentStatus.UploadQueued, AttachmentStatus.Uploading };
    private static readonly AttachmentStatus[] PendingDownloadStatuses = { AttachmentStatus.DownloadQueued, AttachmentStatus.Downloading };

    #endregion

    #region Private fields

    private readonly ILogger _logger;
    private readonly IDataContextProvider _db;
    private readonly IDocumentHandler _documentHandler;
    private readonly IAttachmentComms _comms;
    private readonly IMetadata _metadata;

    private readonly IInsightsLogger _insightsLogger;
    /// <summary>
    /// Worked out once from the Login group's ServiceUrl setting; the null-conditional calls pass
    /// null through when settings or the group is absent.
    /// </summary>
    private readonly string _dependencyTarget;

    /// <summary>
    /// Starting at MinValue makes the first pass always run the cleanup.
    /// </summary>
    private DateTime _lastCleanupOldDocuments = DateTime.MinValue;

    #endregion

    #region Constructors

    public DocumentSyncService(IDataContextProvider db, IEventAggregator eventAggregator, IDocumentHandler documentHandler, ILogger logger, IAttachmentComms comms, IMetadata metadata, IInsightsLogger insightsLogger, ISettings settings)
      : base("DocumentSyncService", logger, eventAggregator)
    {
      _logger = logger;
      _db = db;
      _comms = comms;
      _documentHandler = documentHandler;
      _insightsLogger = insightsLogger;
      SyncTriggerer.TimerInterval = TimeSpan.FromMinutes(10);
      _metadata = metadata;

      _dependencyTarget = Insights.BaseUrlToDependencyTarget(settings?.GetSubGroup("Login")?.Get("ServiceUrl"), ServiceId);
    }
    #endregion

    #region Public methods

    /// <inheritdoc/>
    protected override void OnStart()
    {
      base.OnStart();

      // The subscription made here is removed in OnStop, so data changes only request a sync while
      // the service is started.
      EventAggregator.GetEvent<DataChangedEvent>().Subscribe(OnDataChanged);
      SyncTriggerer.IsTimerEnabled = true;
    }

    /// <inheritdoc/>
    protected override void OnStop()
    {
      SyncTriggerer.IsTimerEnabled = false;

      EventAggregator.GetEvent<DataChangedEvent>().Unsubscribe(OnDataChanged);
      base.OnStop();
    }
    #endregion

    #region Event handlers

    /// <summary>
    /// Only changes to document rows or document classes matter, because these decide which files
    /// are queued for upload or download.
    /// </summary>
    private void OnDataChanged(DataChangedEventArgs args)
    {
      if (args.ChangeSet.HasChanges<EdmFile>() || args.ChangeSet.HasChanges<MobileDocClass>())
        RequestSync();
    }
    #endregion

    #region Sync methods

    protected override async Task OnSyncAsync()
    {
      // Returning before BeginSyncingStatus means an offline or stopped service shows no syncing
      // status at all for this pass.
      if (_comms == null || !_comms.IsOnline || !IsRunning)
        return;

      BeginSyncingStatus();

      try
      {
        var ctx = _db.CreateDataContext();

        // Uploads run before downloads, so local changes go out before new server files are queued
        // and fetched.
        var filesToUpload = GetFilesToUpload(ctx);
        if (filesToUpload.Length > 0)
          await UploadFiles(filesToUpload);

        var filesToDownload = GetFilesToDownload(ctx);
        if (filesToDownload.Length > 0)
          await DownloadFiles(filesToDownload);

        await CleanupOldDocuments();

        // If the service stopped during the pass, no end status is reported.
        if (IsRunning)
        {
          // Files still UploadQueued at this point were not reached in this pass, for example
          // because the loop broke when the service stopped. With 3 such files the message is
          // DocumentUploadsWaiting formatted with 3; with exactly 1 it is the singular string.
          var uploadingFiles = ctx.EdmFiles.Count(x => x.AttachmentStatus == AttachmentStatus.UploadQueued);
          var uploadFailingFiles = ctx.EdmFiles.Count(x => x.AttachmentStatus == AttachmentStatus.UploadFailed);

          var endReason = (string)null;
          if (uploadingFiles > 1)
            endReason = string.Format(Strings.DocumentUploadsWaiting, uploadingFiles);
          else if (uploadingFiles == 1)
            endReason = Strings.DocumentUploadWaiting;

          // Failures turn the whole pass into a failed sync. With 2 waiting and 1 failing, the
          // message is the waiting text, a newline, then DocumentUploadFailing.
          if (uploadFailingFiles > 0)
          {
            var extraReason = uploadFailingFiles == 1 ? Strings.DocumentUploadFailing : string.Format(Strings.DocumentUploadsFailing, uploadFailingFiles);

            if (endReason != null)
              extraReason = endReason + Environment.NewLine + extraReason;

            EndSyncingStatusFail(extraReason);
          }
          else
          {
            EndSyncingStatusSuccess(endReason);
          }
        }
      }
      catch (Exception ex)
      {
        // Any exception outside the per-file handlers, such as one from cleanup or the queries,
        // ends the pass as failed, using the message returned by the base class.
        var message = HandleException(ex);
        EndSyncingStatusFail(message);
      }
    }
    #endregion

    #region Private files methods
    /// <summary>
    /// Rows without an ObjKey are left out and stay in their queued status.
    /// </summary>
    private EdmFile[] GetFilesToUpload(FwDataContext ctx)
    {
      return ctx.EdmFiles
        .Where(x => x.ObjKey != null && PendingUploadStatuses.Contains((AttachmentStatus)x.AttachmentStatus))
        .ToArray();
    }

    private async Task UploadFiles(EdmFile[] edmFiles)
    {
      if (edmFiles.Length == 0 || !IsRunning)
        return;

      _logger.Information("[DocumentSyncService] Uploading {0} documents", edmFiles.Length.ToString());

      _insightsLogger?.TrackEvent("DocumentUpload", "Documents", new Dictionary<string, object> { { "itemCount", edmFiles.Length.ToString() } });

      SetStatusDetail(Strings.UploadingDocuments);

      // Each file has its own try block, so one failure marks only that file UploadFailed, records
      // the exception message, and the loop moves on.
      foreach (var edmFile in edmFiles)
      {
        try
        {
          if (!IsRunning)
            break;

          await UploadFile(edmFile);
        }
        catch (Exception ex)
        {
          UpdateStatus(edmFile, AttachmentStatus.UploadFailed, ex.Message);
          _logger.HandleException(ExceptionType.Normal, ex);
        }
      }

      SetStatusDetail(null);
    }

    /// <summary>
    /// Marks the row Uploading before any I/O, so an exception part-way through leaves a status
    /// that the next pass treats as pending. If no local file exists, the row becomes UploadFailed
    /// with no reason text.
    /// </summary>
    private async Task UploadFile(EdmFile edmFile)
    {
      UpdateStatus(edmFile, AttachmentStatus.Uploading);

      var file = await _documentHandler.GetLocalFileForDocumentAsync(edmFile);
      var eTag = edmFile.GetETagString();

      if (await file.ExistsAsync())
      {
        var queryParams = GetQueryParams(edmFile);

        using (var stream = await file.OpenStreamAsync(LocalFileMode.CreateOrOpen, LocalFileAccess.Read))
        {
          var fileName = System.IO.Path.GetFileName(file.FilePath);
          // Size in kilobytes to two decimals, e.g. a 1536-byte stream gives "1.50".
          var fileSize = (stream.Length / 1024d).ToString("0.00");

          _logger.Information("[DocumentSyncService] Uploading file: {0} [{1} KB]", fileName, fileSize);

          var startUpload = DateTimeOffset.Now;
          await _comms.UploadFile(UpLoadResourceName, queryParams, DocObjectColumn, stream, eTag, true, edmFile.FileName);

          var endUpload = DateTimeOffset.Now;

          _insightsLogger?.TrackTime("DocumentUpload success", startUpload, endUpload.Subtract(startUpload), new Dictionary<string, object> { { "fileName", fileName }, { "fileSize", fileSize } });
          _insightsLogger?.TrackDependency("UPLOAD", fileName, _dependencyTarget, "Documents", startUpload.DateTime, endUpload.Subtract(startUpload), true);
        }

        // Set only after the upload call returns without throwing; an exception skips this and is
        // handled by UploadFiles.
        UpdateStatus(edmFile, AttachmentStatus.Uploaded);

        _logger.Information("[DocumentSyncService] File upload completed for {0}", System.IO.Path.GetFileName(file.FilePath));
      }
      else
      {
        UpdateStatus(edmFile, AttachmentStatus.UploadFailed);
      }
    }

    /// <summary>
    /// First queues new work: documents whose class has PushToMobile true and whose status is still
    /// null are set to DownloadQueued in a separate context. It then queries ctx for everything
    /// queued or downloading, which includes files left from earlier passes.
    /// </summary>
    private EdmFile[] GetFilesToDownload(FwDataContext ctx)
    {
      var edmFiles = (from edmFile in ctx.EdmFiles
                      join docClass in ctx.MobileDocClasses on edmFile.DocClass equals docClass.DocClass
                      where docClass.PushToMobile == FndBoolean.True && edmFile.AttachmentStatus == null
                      select edmFile).ToArray();

      if (edmFiles.Length > 0)
      {
        var dataContext = _db.CreateDataContext();
        foreach (var edmFile in edmFiles)
        {
          dataContext.EdmFiles.Attach("MobileAttachments", edmFile);
          edmFile.AttachmentStatus = AttachmentStatus.DownloadQueued;
        }

        dataContext.SubmitChanges(false);
      }

      return ctx.EdmFiles
        .Where(x => PendingDownloadStatuses.Contains((AttachmentStatus)x.AttachmentStatus))
        .ToArray();
    }

    private async Task DownloadFiles(EdmFile[] edmFiles)
    {
      if (edmFiles.Length == 0 || !IsRunning)
        return;

      _logger.Information("[DocumentSyncService] Downloading {0} documents", edmFiles.Length.ToString());

      _insightsLogger?.TrackEvent("DocumentDownload", "Documents", new Dictionary<string, object> { { "itemCount", edmFiles.Length.ToString() } });

      SetStatusDetail(Strings.DownloadingDocuments);

      foreach (var edmFile in edmFiles)
      {
        try
        {
          // Downloads also stop while database initialization has not reached
          // OtherDataInitialized.
          if (!IsRunning || IsInitializing())
            break;

          await DownloadFile(edmFile);
        }
        catch (Exception ex)
        {
          UpdateStatus(edmFile, AttachmentStatus.DownloadFailed, ex.Message);
          _logger.HandleException(ExceptionType.Normal, ex);
        }
      }

      SetStatusDetail(null);
    }

    /// <summary>
    /// When the local file already exists, no request is made and the row is simply marked
    /// Available.
    /// </summary>
    private async Task DownloadFile(EdmFile edmFile)
    {
      if (!IsRunning)
        return;

      UpdateStatus(edmFile, AttachmentStatus.Downloading);

      var file = await _documentHandler.GetLocalFileForDocumentAsync(edmFile);

      if (!await file.ExistsAsync())
      {
        var queryParams = GetQueryParams(edmFile);

        _logger.Information("[DocumentSyncService] Downloading document: {0}", file.FilePath);

        var startDownload = DateTimeOffset.Now;
        await _comms.DownloadFile(DownloadResourceName, queryParams, file);
        var endDownload = DateTimeOffset.Now;

        _insightsLogger?.TrackTime("DocumentDownload success", startDownload, endDownload.Subtract(startDownload), new Dictionary<string, object> { { "fileName", edmFile.FileName } });
        _insightsLogger?.TrackDependency("DOWNLOAD", edmFile.FileName, _dependencyTarget, "Documents", startDownload.DateTime, endDownload.Subtract(startDownload), true);
      }

      UpdateStatus(edmFile, AttachmentStatus.Available);
    }

    /// <summary>
    /// Starts from the row's own key fields, then replaces them with the server's values when a
    /// client-to-server key mapping exists. Only names already in the dictionary are replaced.
    /// FileNo stays unquoted and every other replaced value is wrapped in single quotes, e.g. a
    /// server DocNo 1001 becomes "'1001'" and FileNo 1 becomes "1".
    /// </summary>
    private Dictionary<string, object> GetQueryParams(EdmFile edmFile)
    {
      const string NameOfDocClass = "DocClass";
      const string NameOfDocNo = "DocNo";
      const string NameOfDocSheet = "DocSheet";
      const string NameOfDocRev = "DocRev";
      const string NameOfDocType = "DocType";
      const string NameOfFileNo = "FileNo";
      const string NameOfFileName = "FileName";

      var queryParams = new Dictionary<string, object>();

      queryParams[NameOfDocClass] = edmFile.DocClass;
      queryParams[NameOfDocNo] = edmFile.DocNo;
      queryParams[NameOfDocSheet] = edmFile.DocSheet;
      queryParams[NameOfDocRev] = edmFile.DocRev;
      queryParams[NameOfDocType] = edmFile.DocType;
      queryParams[NameOfFileNo] = edmFile.FileNo;
      queryParams[NameOfFileName] = edmFile.FileName;

      var primaryKey = GetServerPrimaryKey(edmFile);
      if (primaryKey != null)
      {
        foreach (var primaryKeyPart in primaryKey.Values)
        {
          if (queryParams.ContainsKey(primaryKeyPart.Item1.PropertyName))
          {
            if (primaryKeyPart.Item1.PropertyName == "FileNo")
              queryParams[primaryKeyPart.Item1.PropertyName] = ObjectConverter.ToString(primaryKeyPart.Item2);
            else
              queryParams[primaryKeyPart.Item1.PropertyName] = $"'{ObjectConverter.ToString(primaryKeyPart.Item2)}'";
          }
        }
      }

      return queryParams;
    }

    /// <summary>
    /// Builds the row's key from metadata as a key-separated string and looks it up in
    /// ClientKeysMap under the server table name. It returns null when no key can be built or no
    /// mapping row exists, and the caller then keeps the local values.
    /// </summary>
    private ObjPrimaryKey GetServerPrimaryKey(EdmFile edmFile)
    {
      var clientPrimaryKey = ObjPrimaryKey.FromPrimaryKey(_metadata.MetaModel, edmFile);

      if (clientPrimaryKey != null)
      {
        var clientKeys = clientPrimaryKey.ToKeySeparatedValues();

        var ctx = _db.CreateDataContext();

        var tableName = MessageUtils.ClientTableNameToServerTableName(edmFile.TableName);
        var keysMap = ctx.ClientKeysMap.FirstOrDefault(x => x.TableName == tableName && x.ClientKeys == clientKeys);
        if (keysMap != null)
          return ObjPrimaryKey.FromKeySeparatedValues(ctx.EdmFiles.Entity, keysMap.ServerKeys);
      }

      return null;
    }

    private async Task CleanupOldDocuments()
    {
      if (!IsRunning)
        return;

      var utcNow = DateTime.UtcNow;

      // With a 30-minute period and the last cleanup at 10:00, a pass at 10:20 skips it and a pass
      // at 10:30 runs it, since the comparison is inclusive.
      if (_lastCleanupOldDocuments <= utcNow.Subtract(DeleteOldDocumentsCheckPeriod))
      {
        _logger.Trace("[DocumentSyncService] Deleting old documents");

        await _documentHandler.CleanupOldDocuments();
        // Updated only after the cleanup succeeds; if it throws, the exception reaches OnSyncAsync
        // and the cleanup is tried again on the next pass.
        _lastCleanupOldDocuments = utcNow;
      }
    }

    /// <summary>
    /// Does nothing once the service has stopped, so the status is then neither saved nor
    /// published, and the row keeps its previous status.
    /// </summary>
    private void UpdateStatus(EdmFile edmFile, AttachmentStatus status, string failReason = null)
    {
      if (!IsRunning)
        return;

      // We dont mutate the incoming edmFile in a change tracking context because it avoids pulling down the documents store (BLOB) from the database.
      // Instead we reference the edm file using its primary key in a new context, mutate this and submit.
      var ctx = _db.CreateDataContext();
      ctx.EdmFiles.Attach("MobileAttachments", edmFile);
      // The changes are made after Attach so that the new context tracks them. Passing no
      // failReason clears any earlier FailReason.
      edmFile.AttachmentStatus = status;
      edmFile.FailReason = failReason;

      ctx.SubmitChanges(false);

      // Published after the submit, so listeners that reread the row see the new status.
      EventAggregator.GetEvent<DocumentStatusChangedEvent>().Publish(new DocumentStatusChangedEventArgs(edmFile.RowId, status, failReason));

      // Failures are also sent to the insights logger as an event and as an unsuccessful
      // dependency call with zero duration, tagged DOWNLOAD or UPLOAD to match the status.
      if (status == AttachmentStatus.DownloadFailed || status == AttachmentStatus.UploadFailed)
      {
        var eventName = (status == AttachmentStatus.DownloadFailed ? "DocumentDownload failure" : "DocumentUpload failure");
        var eventData = new Dictionary<string, object>
        {
          { "fileName", edmFile.FileName },
          { "failureReason", failReason }
        };

        _insightsLogger?.TrackEvent(eventName, "Documents", eventData);

        var dependencyName = (status == AttachmentStatus.DownloadFailed ? "DOWNLOAD" : "UPLOAD");
        _insightsLogger?.TrackDependency(dependencyName, edmFile.FileName, _dependencyTarget, "Documents", DateTime.Now, TimeSpan.Zero, false);
      }
    }

    /// <summary>
    /// Reads the first DatabaseInfos row's InitializeStatus and compares it against
    /// OtherDataInitialized.
    /// </summary>
    private bool IsInitializing()
    {
      return _db.CreateDataContext().DatabaseInfos.Select(x => x.InitializeStatus).FirstOrDefault() < InitializeStatus.OtherDataInitialized;
    }
    #endregion
  }
}
