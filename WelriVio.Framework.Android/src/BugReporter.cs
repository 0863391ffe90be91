/*
 * Android side of the bug report: after the user confirms, the base class writes the zip into the
 * cache folder, calling AddLogFiles to copy the logging folder's files into it, and the zip is
 * then offered through a share chooser. DeleteLogFiles clears that same folder.
 */
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using AndroidX.Core.Content;
using WelriVio.AppData.Database;
using WelriVio.Framework.Properties;
using WelriVio.Framework.Services;
using WelriVio.UI.Services;
using WelriVio.Utility;

namespace WelriVio.Framework
{
    /// <summary>
    /// Builds a bug report from the log files and, when allowed, a database export, and hands the
    /// zip to the app the user picks to send it.
    /// </summary>
    public class BugReporter : BugReporterBase
    {
        private readonly IDialogService _dialogService;
        private readonly ILoggerManager _loggerManager;
        private readonly IActivityService _activityService;

        public BugReporter(IDatabaseController db, IDialogService dialogService, ILoggerManager loggerManager, IActivityService activityService, ITouchApp touchApp)
            : base(db, touchApp, dialogService)
        {
            _dialogService = dialogService;
            _loggerManager = loggerManager;
            _activityService = activityService;
        }

        public override async void ShowDialog()
        {
            // A declined confirmation ends here without creating a report.
            if (!await _dialogService.Confirm(Resources.ReportBug, Resources.BugReportExportMethod, Resources.Email))
                return;
            var context = Application.Context;
            var path = Path.Combine(context.CacheDir.AbsolutePath, BugReportFileName);
            await CreateBugReport(path);
            var intent = new Intent(Intent.ActionSend);
            intent.SetType("application/zip");
            // FileProvider gives a content URI only when the authority, the package name plus
            // ".fileprovider", matches a provider declared by the app whose paths cover the cache
            // folder.
            intent.PutExtra(Intent.ExtraStream, FileProvider.GetUriForFile(context, context.PackageName + ".fileprovider", new Java.IO.File(path)));
            // Lets the receiving app read the zip through that URI.
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            var chooser = Intent.CreateChooser(intent, Resources.ReportBug);
            // Starting an activity from the application context needs NewTask, so the current
            // activity is used when there is one.
            if (_activityService.CurrentActivity != null)
                _activityService.CurrentActivity.StartActivity(chooser);
            else
                context.StartActivity(chooser.AddFlags(ActivityFlags.NewTask));
        }

        protected override async Task AddLogFiles(ZipArchive archive)
        {
            foreach (var file in Directory.GetFiles(_loggerManager.GetDefaultLoggingFolder()))
            {
                // ReadWrite sharing lets a log file that is still open for writing be read.
                using (var source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    await AddLogFile(archive, Path.GetFileName(file), source);
            }
        }

        public override void DeleteLogFiles()
        {
            // Deletes only the folder's files; subfolders are left.
            foreach (var file in Directory.GetFiles(_loggerManager.GetDefaultLoggingFolder()))
                File.Delete(file);
        }
    }
}
