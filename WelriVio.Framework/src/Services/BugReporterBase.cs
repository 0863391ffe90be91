/*
 * Builds a zip bug report at a given path while a non-modal loading dialog is shown. Subclasses
 * add their logs through AddLogFiles, and can use AddLogFile to copy each stream into its own
 * entry. A database export entry is then added when the build is a debug build or the app
 * parameters allow sending logs with data.
 */
using WelriVio.AppData.Database;
using WelriVio.Framework.App;
using WelriVio.Localization;
using WelriVio.Services.Parameters;
using IAppParameters = WelriVio.Framework.Parameters.IAppParameters;
using WelriVio.UI.Services;
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace WelriVio.Framework.Services
{
    public abstract class BugReporterBase : IBugReporter
    {
        protected const string BugReportFileName = "BugReport.zip";

        private readonly IDatabaseController _db;
        private readonly ITouchApp _touchApp;
        private readonly IDialogService _dialogService;
        public abstract void ShowDialog();

        protected BugReporterBase(IDatabaseController db, ITouchApp touchApp, IDialogService dialogService)
        {
            _db = db;
            _touchApp = touchApp;
            _dialogService = dialogService;
        }

        protected async Task CreateBugReport(string path)
        {
            // The using blocks dispose in reverse order. The archive is finished and its central
            // directory written before the file stream closes, and only then is the loading dialog
            // dismissed.
            using (_dialogService.ShowLoadingDialog(Strings.LoadingEllipsis, modal: false))
            using (FileStream zipWriteFileStream = new FileStream(path, FileMode.Create))
            using (ZipArchive archive = new ZipArchive(zipWriteFileStream, ZipArchiveMode.Create))
            {
                await AddLogFiles(archive);
                // The export is decided after the logs are added, so ExportedData.xml, when
                // present, is the last entry.
                if (ShouldExportDatabase())
                    await AddDataExport(archive);
            }
        }

        private Boolean ShouldExportDatabase()
        {
            // The null check lets a missing parameters service fall back to the debug-build flag
            // alone.
            _touchApp.TryResolve<IAppParameters>(out var result);
            return _touchApp.DebugBuild || (result != null && result.IsSendLogsWithDataAllowed());
        }

        protected async Task AddLogFile(ZipArchive archive, string name, Stream source)
        {
            await Task.Run(() =>
            {
                // Disposing the writer closes the entry stream. This must happen before another
                // entry is created, because a ZipArchive in Create mode allows only one open entry
                // at a time.
                using (BinaryWriter writer = new BinaryWriter(archive.CreateEntry(name).Open()))
                {
                    // Copies from the source's current position in 4096-byte chunks until Read
                    // returns 0. For example, a 10000-byte source is written as 4096, 4096 and
                    // 1808 bytes.
                    Byte[] buffer = new Byte[4096];
                    int count;
                    while ((count = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        writer.Write(buffer, 0, count);
                    }
                }
            });
        }

        private async Task AddDataExport(ZipArchive archive)
        {
            await Task.Run(() =>
            {
                // The whole export is produced as one byte array in memory and written in a single
                // call.
                using (Stream dataExport = archive.CreateEntry("ExportedData.xml").Open())
                    dataExport.Write(_db.ExportDataAsBytes());
            });
        }

        protected abstract Task AddLogFiles(ZipArchive archive);
		public abstract void DeleteLogFiles();
    }
}
