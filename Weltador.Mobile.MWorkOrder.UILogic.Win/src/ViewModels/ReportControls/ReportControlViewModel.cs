/*
 * Builds an HTML report for the current work task, writes it into a per-user, per-work-order
 * folder under the pictures library, and exposes the outcome to XAML bindings through commands and
 * change-notified properties. Setting WorkTask derives the report file name and label. The show
 * and save commands both call GenerateReportAsync, which gets HTML from the report handler and
 * passes it to SaveStringToLocalFileAsync; that method resolves the folder through
 * GetDocumentFolderAsync and GetFolderLocation. Any failure comes back as a null file, which the
 * commands turn into a failure text in ReportCreationMessage. WorkTask must be set before either
 * command can produce a file.
 */
using Weltador.Mobile.MWorkOrder.Core.Reporting;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.UI;
using WelriVio.UI.Observables;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Text;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.System;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.ReportControls
{
    public class ReportControlViewModel : ViewModelBase, IReportControlViewModel
    {
        #region Constants
        /// <summary>
        /// Folder segments are joined under the per-user documents folder by GetFolderLocation; the
        /// templates name is not read anywhere in this class.
        /// </summary>
        private const string REPORTS_FOLDERNAME = "Reports";
        private const string REPORTSTEMPLATES_FOLDERNAME = "ReportTemplates";
        /// <summary>
        /// Placeholder {1} is a prefix and {0} the displayed work order number; passing null for
        /// {1} formats it as empty, so "1234" yields "WorkOrder_1234_Report" and the label format
        /// yields "WorkOrder 1234".
        /// </summary>
        private const string WORKORDER_REPORTNAME_FORMAT = "{1}WorkOrder_{0}_Report";
        private const string WORKORDER_REPORTNAME_FORMAT_NAME = "{1}WorkOrder {0}";
        #endregion

        #region Member Variables
        /// <summary>
        /// Holds the documents folder name joined with the user id, so each user's reports sit in a
        /// separate subtree.
        /// </summary>
        string _documentManagementFolderName;
        private readonly IWorkTaskContext _workOrderContext;
        private readonly IReportHandler _reportHandler;

        #endregion

        #region Properties

        private string _reportFileName;
        private WorkTask _workTask;
        private string _reportLabel;
        private StorageItemThumbnail _fileThumnail;
        private Visibility _defaultThumbnailVisibility;
        private string _reportCreationMessage;

        public ICommand ShowReportCommand { get; private set; }
        public ICommand SaveReportCommand { get; private set; }
        public ICommand SendReportCommand { get; private set; }

        private bool _isSaveReportAllowed = true;
        public bool IsSaveReportAllowed
        {
            get { return _isSaveReportAllowed; }
            set
            {
                if (_isSaveReportAllowed != value)
                {
                    _isSaveReportAllowed = value;
                    OnPropertyChanged(() => IsSaveReportAllowed);
                }
            }
        }

        private bool _isSendReportAllowed = true;
        public bool IsSendReportAllowed
        {
            get { return _isSendReportAllowed; }
            set
            {
                if (_isSendReportAllowed != value)
                {
                    _isSendReportAllowed = value;
                    OnPropertyChanged(() => IsSendReportAllowed);
                }
            }
        }

        private bool _isNextAllowed = true;
        public bool IsNextAllowed
        {
            get { return _isNextAllowed; }
            set
            {
                if (_isNextAllowed != value)
                {
                    _isNextAllowed = value;
                    OnPropertyChanged(() => IsNextAllowed);
                }
            }
        }

        public string ReportFileName
        {
            get { return _reportFileName; }
            set
            {
                if (_reportFileName != value)
                {
                    _reportFileName = value;
                    OnPropertyChanged(() => ReportFileName);
                }
            }
        }

        public WorkTask WorkTask
        {
            get { return _workTask; }
            set
            {
                if (_workTask != value)
                {
                    _workTask = value;
                    if (_workTask != null)
                    {
                        // Both names come from ActiveWorkOrder, so a non-null task is expected to
                        // carry an active work order or this line throws.
                        ReportFileName = string.Format(WORKORDER_REPORTNAME_FORMAT, _workTask.ActiveWorkOrder.WoNoDisplay, null);
                        ReportLabel = string.Format(WORKORDER_REPORTNAME_FORMAT_NAME, _workTask.ActiveWorkOrder.WoNoDisplay, null);
                    }
                    else
                    {
                        // Clearing the task also clears both names, so GenerateReportAsync cannot
                        // reuse a previous task's file name.
                        ReportFileName = string.Empty;
                        ReportLabel = string.Empty;
                    }
                    OnPropertyChanged(() => WorkTask);
                }
            }
        }

        public string WoNo
        {
            get
            {
                // Unlike the file name, this value comes from the execution instance sequence, not
                // from the displayed work order number.
                if (WorkTask != null)
                    return WorkTask.JtExecutionInstance.ExecutionInstanceSeq.ToString();
                return null;
            }
        }

        public string ReportLabel
        {
            get { return _reportLabel; }
            set
            {
                if (_reportLabel != value)
                {
                    _reportLabel = value;
                    OnPropertyChanged(() => ReportLabel);
                }
            }
        }

        public StorageItemThumbnail FileThumnail
        {
            get { return _fileThumnail; }
            set
            {
                if (_fileThumnail != value)
                {
                    _fileThumnail = value;
                    OnPropertyChanged(() => FileThumnail);
                    // Keeps the placeholder image in step with the thumbnail: null shows the
                    // default image, any thumbnail hides it.
                    DefaultThumbnailVisibility = _fileThumnail == null ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Only set by the FileThumnail setter; its default value is Visible, so the placeholder
        /// shows until a thumbnail is assigned.
        /// </summary>
        public Visibility DefaultThumbnailVisibility
        {
            get { return _defaultThumbnailVisibility; }
            private set
            {
                if (_defaultThumbnailVisibility != value)
                {
                    _defaultThumbnailVisibility = value;
                    OnPropertyChanged(() => DefaultThumbnailVisibility);
                }
            }
        }

        public string ReportCreationMessage
        {
            get { return _reportCreationMessage; }
            set
            {
                if (_reportCreationMessage != value)
                {
                    _reportCreationMessage = value;
                    OnPropertyChanged(() => ReportCreationMessage);
                }
            }
        }
        #endregion Properties

        public ReportControlViewModel(IDataHandler data, IUser userInfo, IWorkTaskContext workTaskContext, IReportHandler reportHandler)
        {
            _workOrderContext = workTaskContext;
            _reportHandler = reportHandler;

            _documentManagementFolderName = System.IO.Path.Combine(data.DocumentsFolderName, userInfo.UserId);

            //initialize commands
            ShowReportCommand = Command.FromMethod(OnShowReportCommand);
            SaveReportCommand = Command.FromMethod(OnSaveReportCommand);
            SendReportCommand = Command.FromMethod(OnSendReportCommand);
        }

        #region Event Handlers

        private void OnSendReportCommand()
        {

        }

        /// <summary>
        /// Generates and saves the report, then opens it; the message is only set after the
        /// launcher call returns.
        /// </summary>
        private async void OnShowReportCommand()
        {
            var file = await GenerateReportAsync(WorkTask);
            if (file != null)
            {
                // Opening needs the saved StorageFile, so it only happens when generation
                // succeeded.
                await LaunchWebPage(file);
                ReportCreationMessage = Resources.ReportSaved;
            }
            else
            {
                ReportCreationMessage = Resources.FailedToSaveChanges;
            }
        }

        /// <summary>
        /// Same generation path as the show command, but only reports success or failure without
        /// opening the file.
        /// </summary>
        private async void OnSaveReportCommand()
        {
            var file = await GenerateReportAsync(WorkTask);
            ReportCreationMessage = file != null ? Resources.ReportSaved : Resources.FailedToSaveChanges;
        }

        #endregion Event Handlers

        #region Helpers
        /// <summary>
        /// Asks the system to open the file with its default handler, preferring that the calling
        /// app keep half of the screen.
        /// </summary>
        private static async Task LaunchWebPage(StorageFile file)
        {
            var options = new LauncherOptions { DesiredRemainingView = ViewSizePreference.UseHalf };
            var launched = await Launcher.LaunchFileAsync(file, options);
        }

        private async Task<StorageFolder> GetDocumentFolderAsync(string woNoFolderId)
        {
            // OpenIfExists lets repeated saves for the same work order land in the same folder
            // instead of failing.
            return await KnownFolders.PicturesLibrary.CreateFolderAsync(GetFolderLocation(woNoFolderId), CreationCollisionOption.OpenIfExists);
        }

        private string GetFolderLocation(string woNoFolderId)
        {
            return string.IsNullOrEmpty(woNoFolderId) ?
                System.IO.Path.Combine(_documentManagementFolderName, REPORTS_FOLDERNAME) :
                System.IO.Path.Combine(_documentManagementFolderName, REPORTS_FOLDERNAME, woNoFolderId);
        }

        private async Task<StorageFile> SaveStringToLocalFileAsync(string woNoFolderId, string filename, string content)
        {
            // Any exception from folder creation, file creation or writing ends here and the
            // method returns null.
            try
            {
                // ReplaceExisting overwrites an earlier report with the same name, so saving twice
                // keeps one file per work order.
                var file = await (await GetDocumentFolderAsync(woNoFolderId)).CreateFileAsync(filename, CreationCollisionOption.ReplaceExisting);
                // The HTML string is written as UTF-8 bytes.
                var bytes = Encoding.UTF8.GetBytes(content.ToCharArray());
                // Disposing the stream on leaving the using block closes the file after the bytes
                // are written.
                using (var stream = await file.OpenStreamForWriteAsync())
                    stream.Write(bytes, 0, bytes.Length);
                return file;
            }
            catch (Exception e)
            {
                _ = e.Message;
            }
            return null;
        }

        /// <summary>
        /// Depth-first search of a folder and its subfolders for a file whose name equals fileName
        /// exactly; the first match in enumeration order wins, and null means no match anywhere in
        /// the tree.
        /// </summary>
        private async Task<StorageFile> GetSavedFileFromLocalDriveInner(string fileName, StorageFolder storageFolder)
        {
            //Get the items in the current folder.
            var list = await storageFolder.GetItemsAsync();

            //Enumerate
            var count = list.Count();

            foreach (var item in list)
            {
                // The exact runtime type is compared, so items of any subclass are neither matched
                // nor searched.
                if (item.GetType() == typeof(StorageFile))
                {
                    //For every file in the current folder, check the file name
                    if (fileName.Equals(item.Name))
                    {
                        //Get the file
                        return item as StorageFile;
                    }
                }
                else if (item.GetType() == typeof(StorageFolder))
                {
                    // Recursing into each subfolder before the remaining items means a deeper
                    // match can be returned ahead of a later sibling file.
                    var file = await GetSavedFileFromLocalDriveInner(fileName, item as StorageFolder);
                    if (file != null)
                    {
                        return file;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the saved HTML file, or null when no task is set or any step throws.
        /// </summary>
        public async Task<StorageFile> GenerateReportAsync(WorkTask wt)
        {
            try
            {
                // The check uses the WorkTask property, while the content, folder and name come
                // from the wt argument and the ReportFileName derived from WorkTask.
                if (WorkTask != null)
                {
                    var reportContent = await _reportHandler.GetWorkOrderHtmlReportAsync(wt);
                    // ReportFileName was set from WorkTask, so "WorkOrder_1234_Report" becomes
                    // "WorkOrder_1234_Report.html".
                    var filename = string.Format("{0}.html", ReportFileName);
                    // The displayed work order number doubles as the subfolder name, so each work
                    // order gets its own report folder.
                    return await SaveStringToLocalFileAsync(wt.ActiveWorkOrder.WoNoDisplay, filename, reportContent);
                }
            }
            catch (Exception e)
            {
                _ = e.Message;
            }
            // Reached both when WorkTask is null and after a caught exception; callers cannot tell
            // these cases apart.
            return null;
        }
        #endregion
    }
}
