using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Framework.Data;
using DataChangedEvent = WelriVio.AppData.DataChangedEvent;
using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;
using WelriVio.Utility;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Core.Services
{
    /// <summary>
    /// Service to manage removal of unused files on the file system
    /// </summary>
    public sealed class FileCleanupService : IFileCleanupService, IDisposable
    {
        private readonly IAppsDataContextProvider _db;
        private readonly ILogger _logger;
        private readonly IEventAggregator _eventAggregator;
        private readonly ILocalStorage _localStorage;

        static readonly TimeSpan MinimumFileCleanupPeriod = TimeSpan.FromMinutes(60);

        private static string[] UploadStates
        {
            get { return new[] { DocumentStatus.Pending.ToString(), DocumentStatus.Uploading.ToString(), DocumentStatus.Cancelled.ToString() }; }
        }

        private DateTime _lastCleanupRun = DateTime.MinValue;

        public FileCleanupService(IAppsDataContextProvider db, ILogger logger, IEventAggregator eventAggregator, ILocalStorage localStorage)
        {
            _db = db;
            _logger = logger;
            _eventAggregator = eventAggregator;
            _localStorage = localStorage;

            _eventAggregator.GetEvent<DataChangedEvent>().Subscribe(OnDataChanged);
            RunInitialCleanup();
        }

        private void OnDataChanged(DataChangedEventArgs args)
        {
            // Only data changes caused by sync trigger a cleanup, and only when one of the four
            // row types that can own files has changed.
            if (args.Cause == "Sync")
            {
                if (args.ChangeSet.HasChanges<ActiveWorkOrderRow>() ||
                    args.ChangeSet.HasChanges<MobileWorkOrderRow>() ||
                    args.ChangeSet.HasChanges<JtTaskRow>() ||
                    args.ChangeSet.HasChanges<JtExecutionInstanceRow>())
                {
                    CleanupInBackgroud();
                }
            }
        }

        /// <summary>
        /// async void so the constructor can start it without waiting; any exception after the
        /// delay stays inside Cleanup, which catches it.
        /// </summary>
        private async void RunInitialCleanup()
        {
            // Delay 5 seconds before doing a file cleanup on app start up to not delay other initial startup processing
            await Task.Delay(5000);
            // Fire off the cleanup in a background task so as not to hold up app startup
            CleanupInBackgroud();
        }

        /// <summary>
        /// Start the cleanup in a background thread
        /// </summary>
        private void CleanupInBackgroud()
        {
            Task.Run(() => Cleanup());
        }

        /// <summary>
        /// Start the cleanup of unused  files
        /// </summary>
        private async Task Cleanup()
        {
            try
            {
                // Runs at most once per MinimumFileCleanupPeriod; a call within 60 minutes of the
                // last run returns without doing anything, so a sync that lands during that window
                // does not trigger a second pass.
                if (_lastCleanupRun > DateTime.UtcNow.Subtract(MinimumFileCleanupPeriod))
                    return;

                // The timestamp is set before the work starts, so a failed or slow run still
                // blocks further runs for the full hour.
                _lastCleanupRun = DateTime.UtcNow;
                var ctx = _db.CreateDataContext();
                await CleanupWorkOrderFoldersAsync(ctx);
                await CleanupOtherPicturesAsync(ctx);
            }
            catch (Exception e)
            {
                // Exceptions are logged as recoverable and swallowed, so a failed cleanup never
                // reaches the caller or the background task.
                _logger.HandleException(ExceptionType.Recoverable, e); // Could break the UI, so use HandleException
            }
        }

        private async Task CleanupWorkOrderFoldersAsync(AppsDataContext ctx)
        {
            // Get a list of work order numbers from the original system
            // We will keep files for these as long as the work order record exists
            var mobileWordOrderRows = ctx.MobileWorkOrders;
            // Rows with a null or empty originating system id are skipped, so such records never
            // keep a folder alive.
            var originatingSystemIdRows = mobileWordOrderRows.Where(i => !string.IsNullOrEmpty(i.OriginatingSystemId));
            var originatingSystemIds = originatingSystemIdRows.Select(i => i.OriginatingSystemId).ToList();

            var workOrdersFolder = await _localStorage.PublicStorage.GetFolderInfoAsync(FolderNames.WorkOrderFolderName);
            var workOrderFolders = await workOrdersFolder.GetFoldersAsync();
            foreach (var folder in workOrderFolders)
            {
                // Folder names are matched against originating system ids ignoring case, so a
                // folder "wo123" is kept for id "WO123".
                if (!originatingSystemIds.Contains(Path.GetFileName(folder.FolderPath), StringComparer.OrdinalIgnoreCase))
                    await folder.DeleteAsync();
            }
        }

        private async Task CleanupOtherPicturesAsync(AppsDataContext ctx)
        {
            var picturesOtherFolderPath = FolderNames.OtherPicturesFolderName;
            var attachmentFileNames = ctx.MobileWorkOrderPictures.ToArray().Select(i => Path.GetFileName(i.FilePath)).ToArray();
            var files = await _localStorage.PublicStorage.GetFolderInfoAsync(picturesOtherFolderPath);
            // A folder that does not exist lists no files.
            var picturesOtherFolderFiles = await files.GetFilesAsync();
            foreach (var file in picturesOtherFolderFiles)
            {
                // The match against attachment file names is exact and case sensitive, unlike
                // the work order folder check above.
                if (!attachmentFileNames.Contains(Path.GetFileName(file.FilePath)))
                {
                    // Delete the file
                    await file.DeleteAsync();
                }
            }
        }

        /// <summary>
        /// Unsubscribing stops further sync events from starting a cleanup; a run already started
        /// is not cancelled.
        /// </summary>
        public void Dispose()
        {
            // Event subscription
            _eventAggregator.GetEvent<DataChangedEvent>().Unsubscribe(OnDataChanged);
        }
    }
}
