/*
 * Builds a bug report from the app's local data and offers to email it or save it to the device.
 * ShowDialog asks the user which to do and then calls ExportDataToEmail or ExportDataToFolder.
 * Both paths gather the same inputs: a database export, written only when the app parameters allow
 * sending data, plus copies of the .txt files in the Logs folder. All temporary files, and the
 * BugReport.zip archive, are created in the app's local folder, and names are reused with
 * replace-on-collision, so a new report overwrites the previous one. The email path deletes its
 * temporary files after the compose window is shown; the folder path keeps only the zip.
 */
using WelriVio.Framework.Parameters;
using WelriVio.Framework.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Windows.ApplicationModel.Email;
using Windows.Foundation.Metadata;
using Windows.Storage;
using Windows.Storage.Search;
using Windows.Storage.Streams;
using Windows.UI.Popups;

namespace WelriVio.Framework
{
    public class BugReporter
    {
        private IDatabaseController _db;
        private IAppParameters _appParameters;
        private StorageFolder _appFolder;

        /// <summary>
        /// Captures the local folder once; every file this class creates, copies or zips lives
        /// directly in it.
        /// </summary>
        public BugReporter(IDatabaseController db, IAppParameters appParameters)
        {
            _db = db;
            _appParameters = appParameters;
            _appFolder = ApplicationData.Current.LocalFolder;
        }

        /// <summary>
        /// Async void, so callers cannot await it and any exception from an export is not returned
        /// to them.
        /// </summary>
        public async void ShowDialog()
        {
            var dialog = new MessageDialog(Resources.BugReportExportMethod, Resources.ReportBug);

            var emailAction = new UICommand(Resources.Email, (cmd) => { });
            var saveAction = new UICommand(Resources.SaveToDevice, (cmd) => { });
            var cancelAction = new UICommand(WelriVio.UI.Properties.Resources.Cancel, (cmd) => { });
            
            dialog.Options = MessageDialogOptions.None;
            dialog.Commands.Add(emailAction);
            dialog.DefaultCommandIndex = 0;
            dialog.CancelCommandIndex = 0;
            dialog.Commands.Add(saveAction);
            // Points cancel at the last command added so far, the save option, until the platform
            // check below decides whether a separate Cancel button exists.
            dialog.CancelCommandIndex = (uint)(dialog.Commands.Count - 1);

            // When the hardware-buttons type is present, no Cancel button is added and the cancel
            // index is set to uint.MaxValue, meaning no command is treated as cancel.
            if (ApiInformation.IsTypePresent("Windows.Phone.UI.Input.HardwareButtons"))
            {
                dialog.CancelCommandIndex = uint.MaxValue;
            }
            else
            {
                dialog.Commands.Add(cancelAction);
                dialog.CancelCommandIndex = (uint)(dialog.Commands.Count - 1);
            }

            var dialogResult = await dialog.ShowAsync();
            // A null result means the dialog closed without a chosen command, so the cancel
            // handler runs; it does nothing, and neither export starts.
            if (dialogResult == null)
                cancelAction.Invoked.Invoke(cancelAction);

            if (dialogResult == emailAction)
            {
                await ExportDataToEmail();
            }
            else if (dialogResult == saveAction)
            {
                await ExportDataToFolder();
            }
        }

        /// <summary>
        /// Saves the report to the device by zipping the collected files, deleting the unzipped
        /// inputs, and showing the zip's path.
        /// </summary>
        private async Task ExportDataToFolder()
        {
            var currentTempFilesToRemove = new List<StorageFile>();

            if (_appParameters.IsBugReporterAllowedToSendData)
            {
                currentTempFilesToRemove.Add(await GetExportedDataFile());
            }

            currentTempFilesToRemove.AddRange(await GetLogFiles());

            StorageFile bugReportFile = await ZipFiles(currentTempFilesToRemove);

            // Deletion comes after ZipFiles has finished, because zipping reads each file by its
            // path.
            foreach (var file in currentTempFilesToRemove)
            {
                await file.DeleteAsync();
            }

            var title = Resources.SuccessExclamationMark;
            var message = string.Format(Resources.FileHasBeenSavedTo, bugReportFile.Path);
            var okAction = new UICommand(WelriVio.UI.Properties.Resources.Ok,(cmd) => { });
            
            var dialog = new MessageDialog(message, title);
            dialog.Options = MessageDialogOptions.None;
            dialog.Commands.Add(okAction);
            dialog.DefaultCommandIndex = 0;
            dialog.CancelCommandIndex = 0;

            if (await dialog.ShowAsync() == null)
                okAction.Invoked.Invoke(okAction);
        }

        /// <summary>
        /// Builds an email with the report files attached and deletes the temporary files once the
        /// compose window has been shown.
        /// </summary>
        private async Task ExportDataToEmail()
        {
            var email = new EmailMessage();
            email.Subject = Resources.BugReport;
            email.Body = Resources.PleaseCheckTheAttachedFiles;

            var attachments = new List<EmailAttachment>();
            StorageFile bugReportFile = null;
            StorageFile attachmentFileToRemove = null;

            if (_appParameters.IsBugReporterAllowedToSendData)
            {
                var file = await GetExportedDataFile();
                bugReportFile = file;

                // An export larger than 10,000,000 bytes is zipped and the zip is attached
                // instead. For example, a 12,000,000-byte export goes out as BugReport.zip, and a
                // 5,000-byte one goes out as BugReport.xml.
                if (new FileInfo(bugReportFile.Path).Length > 10000000)
                {
                    attachmentFileToRemove = await ZipFile(bugReportFile);
                    var attachment = RandomAccessStreamReference.CreateFromFile(attachmentFileToRemove);
                    attachments.Add(new EmailAttachment(attachmentFileToRemove.Name, attachment));
                }
                else
                {
                    var attachment = RandomAccessStreamReference.CreateFromFile(bugReportFile);
                    attachments.Add(new EmailAttachment(bugReportFile.Name, attachment));
                }
            }

            IEnumerable<StorageFile> logFiles = await GetLogFiles();

            foreach (var logFile in logFiles)
            {
                var logAttachment = RandomAccessStreamReference.CreateFromFile(logFile);
                attachments.Add(new EmailAttachment(logFile.Name, logAttachment));
            }

            foreach (var att in attachments)
            {
                email.Attachments.Add(att);
            }

            await EmailManager.ShowComposeNewEmailAsync(email);

            // The attachments come from these files, so they are deleted only after the compose
            // call returns.
            if (attachmentFileToRemove != null) await attachmentFileToRemove.DeleteAsync();
            if (bugReportFile != null) await bugReportFile.DeleteAsync();
            foreach (var logFile in logFiles) await logFile.DeleteAsync();
        }

        /// <summary>
        /// Writes the database export to BugReport.xml in the local folder and returns that file.
        /// </summary>
        private async Task<StorageFile> GetExportedDataFile()
        {
            var file = await _appFolder.CreateFileAsync("BugReport.xml", CreationCollisionOption.ReplaceExisting);
            // The export and the write run on a worker thread, away from the caller's UI context.
            await Task.Run(async () =>
            {
                var data = _db.ExportDataAsBytes();

                using (var stream = await file.OpenStreamForWriteAsync())
                {
                    stream.Write(data, 0, data.Length);
                }
            });

            return file;
        }

        /// <summary>
        /// Copies every .txt file found by the query on the Logs folder into the local folder and
        /// returns the copies. The originals are left in place, so the callers delete only the
        /// copies.
        /// </summary>
        private async Task<IEnumerable<StorageFile>> GetLogFiles()
        {
            var logFiles = new List<StorageFile>();

            var logFolder = await _appFolder.GetFolderAsync("Logs");

            var options = new QueryOptions(CommonFileQuery.DefaultQuery, new[] { ".txt" });
            var logFilesInLog = await logFolder.CreateFileQueryWithOptions(options).GetFilesAsync();

            foreach (var file in logFilesInLog)
            {
                // A copy with the same name replaces any earlier copy in the local folder.
                var copied = await file.CopyAsync(_appFolder, file.Name, NameCollisionOption.ReplaceExisting);
                logFiles.Add(copied);
            }
            return logFiles;
        }

        private async Task<StorageFile> ZipFile(StorageFile file)
        {
            return await ZipFiles(new[] { file });
        }

        /// <summary>
        /// Writes each file into BugReport.zip as an entry named after the file. The zip replaces
        /// any existing one, including an earlier zip given as an input.
        /// </summary>
        private async Task<StorageFile> ZipFiles(IEnumerable<StorageFile> files)
        {
            var createdZipFile = await _appFolder.CreateFileAsync("BugReport.zip", CreationCollisionOption.ReplaceExisting);
            using (var zipStream = new FileStream(createdZipFile.Path, FileMode.Create))
            using (var archive = new ZipArchive(zipStream, ZipArchiveMode.Create))
            {
                foreach (var file in files)
                {
                    using (var fileStream = new BinaryWriter(archive.CreateEntry(file.Name).Open()))
                    using (var reader = File.OpenRead(file.Path))
                    {
                        // Copies the file in chunks of up to 4096 bytes. For example, a
                        // 10,000-byte file is written as 4096, 4096 and then 1808 bytes.
                        var buffer = new byte[4096];
                        int bytesRead = 0;
                        while ((bytesRead = reader.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            fileStream.Write(buffer, 0, bytesRead);
                        }
                    }
                }
            }
            return createdZipFile;
        }
    }
}
