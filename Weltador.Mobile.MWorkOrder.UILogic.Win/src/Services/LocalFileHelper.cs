using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Services
{
    public class LocalFileHelper
    {
        private readonly ILogger _logger;

        public string FolderName { get; private set; }
        public string DownloadFolderName { get; private set; }
        public string UploadFolderName { get; private set; }

        public LocalFileHelper(string folderName, string downloadFolderName, string uploadFolderName, ILogger logger = null)
        {
            FolderName = folderName;
            DownloadFolderName = downloadFolderName;
            UploadFolderName = uploadFolderName;
            _logger = logger;
        }

        /// <summary>
        /// Create the folder
        /// Only call this of you want to save files
        /// </summary>
        /// <param name="operationType">If null returns the base folder, else the operation type</param>
        /// <returns>Ensures that a folder exists and returns that folder</returns>
        public async Task<StorageFolder> GetDocumentFolder(OperationType? operationType, string woNoFolderId)
        {
            // OpenIfExists makes repeated calls return the same folder instead of failing, so even
            // read and delete paths create the folder if it is not there yet.
            StorageFolder storageFolder = await KnownFolders.PicturesLibrary.CreateFolderAsync(GetFolderLocation(operationType, woNoFolderId), CreationCollisionOption.OpenIfExists);

            return storageFolder;
        }

        /// <summary>
        /// Gets the folder location of the operation type
        /// </summary>
        /// <param name="folderType">If null returns the base folder, else the operation type</param>
        /// <returns></returns>
        private string GetFolderLocation(OperationType? folderType, string woNoFolderId)
        {
            if (folderType == null)
                return FolderName;

            // Every value other than Download maps to the upload folder.
            var combineFolders = folderType == OperationType.Download
                                     ? DownloadFolderName
                                     : UploadFolderName;

            // A null or empty id gives the folder shared by all orders. For example,
            // FolderName\DownloadFolderName rather than FolderName\DownloadFolderName\12345.
            return string.IsNullOrEmpty(woNoFolderId)
                     ? Path.Combine(FolderName, combineFolders)
                     : Path.Combine(FolderName, combineFolders, woNoFolderId);
        }

        /// <summary>
        /// Clears all the files in the folder used to host downloaded files
        /// </summary>
        /// <returns></returns>
        public async Task<bool> DeleteFolderOnLocalDriveAsync(OperationType operationType, string woNoFolderId)
        {
            var storageFolder = await GetDocumentFolder(operationType, woNoFolderId);
            // Removes the folder itself together with its contents. Because GetDocumentFolder
            // creates a missing folder first, this returns true unless an exception is thrown.
            await storageFolder.DeleteAsync();
            return true;
        }

        /// <summary>
        /// Deletes the file with the given name from the folder of the operation type
        /// </summary>
        /// <returns></returns>
        public async Task<bool> DeleteFileOnLocalDriveAsync(OperationType operationType, string fileName, string woNoFolderId)
        {
            // A null or empty name returns false without touching storage.
            if (!string.IsNullOrEmpty(fileName))
            {
                var storageFolder = await GetDocumentFolder(operationType, woNoFolderId);
                var items = await storageFolder.GetItemsAsync();

                foreach (var item in items)
                {
                    // Exact, case-sensitive match. Only the first matching item is deleted, and it
                    // may be a folder as well as a file.
                    if (item.Name == fileName)
                    {
                        await item.DeleteAsync();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
		/// Returns a storage file based on the file name match
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns>StorageFile</returns>
		public async Task<StorageFile> GetSavedFileFromLocalDrive(OperationType operationType, string fileName, long woNo)
        {
            // The number becomes its decimal text, for example 42 becomes "42", so it resolves to
            // the same folder as the string overload.
            return await GetSavedFileFromLocalDrive(operationType, fileName, woNo.ToString());
        }

        /// <summary>
        /// Returns a storage file based on the file name match
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns>StorageFile</returns>
        public async Task<StorageFile> GetSavedFileFromLocalDrive(OperationType operationType, string fileName, string woNoFolderId)
        {
            var storageFolder = await GetDocumentFolder(operationType, woNoFolderId);
            return await GetSavedFileFromLocalDriveInner(fileName, storageFolder);
        }

        /// <summary>
        /// Returns the file it has been provided with a filename
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="storageFolder"></param>
        /// <returns></returns>
        private async Task<StorageFile> GetSavedFileFromLocalDriveInner(string fileName, StorageFolder storageFolder)
        {
            // Depth-first search in the order the folder lists its items. A subfolder listed
            // before a matching file is searched first, so a same-named file deeper down can be
            // returned instead.
            var items = await storageFolder.GetItemsAsync();

            var count = items.Count();

            foreach (var i in items)
            {
                var type = i.GetType();
                // Exact type comparison, so only items whose runtime type is StorageFile or
                // StorageFolder are considered; any other item is skipped.
                if (type == typeof(StorageFile))
                {
                    // A null fileName never matches, so the whole tree is walked and null is
                    // returned. The comparison is ordinal and case-sensitive.
                    if (fileName != null && fileName.Equals(i.Name))
                        return i as StorageFile;

                    continue;
                }

                if (type == typeof(StorageFolder))
                {
                    var file = await GetSavedFileFromLocalDriveInner(fileName, (StorageFolder)i);
                    if (file != null)
                        return file;
                }
            }

            return null;
        }

        /// <summary>
        /// Copies the storage file to the local folder
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public async Task CopyFileToLocalFolderAsync(StorageFile file, string woNoFolderId)
        {
            await RenameCopyFileToLocalFolderAsync(file, file.Name, woNoFolderId);
        }

        /// <summary>
        /// Copies the storage file to the local folder with a new file name
        /// </summary>
        /// <param name="file"></param>
        /// <param name="desiredFileName"></param>
        /// <returns>The storage file has been renamed</returns>
        public async Task<string> RenameCopyFileToLocalFolderAsync(StorageFile file, string desiredFileName, string woNoFolderId)
        {
            if (file != null)
            {
                // The source is opened before the destination is created. If the source cannot be
                // opened, an existing file of the same name in the download folder is left
                // untouched.
                using (var inputStream = await file.OpenAsync(FileAccessMode.Read))
                {
                    // The copy always goes to the download folder. ReplaceExisting overwrites a
                    // file of the same name there.
                    var destinationFile = await CreateFileInFolderAsync(OperationType.Download, desiredFileName, woNoFolderId);

                    using (var outputStream = await destinationFile.OpenStreamForWriteAsync())
                    {
                        await inputStream.AsStream().CopyToAsync(outputStream);
                    }

                    // Returns the full path of the copy, not just its name.
                    return destinationFile.Path;
                }
            }

            return null;
        }

        /// <summary>
        /// Saves the file to the local drive
        /// </summary>
        /// <param name="file"></param>
        /// <param name="woNo"></param>
        /// <returns></returns>
        public async Task<bool> SavedFileToLocalDrive(StorageFile file, string woNo)
        {
            await Task.FromResult(false);
            return false;
        }

        /// <summary>
        /// Gets the file path where the documents are downloaded
        /// </summary>
        /// <returns></returns>
        public async Task<string> GetDownloadDocumentFolderPathAsync(string woNoFolderId)
        {
            var folder = await GetDocumentFolder(OperationType.Download, woNoFolderId);

            return folder.Path;
        }

        /// <summary>
        /// Creates the temp uple file for uploading
        /// </summary>
        /// <param name="fileTempName"></param>
        /// <returns></returns>
        public async Task<string> CreateTemporaryUploadFile(string fileTempName, string woNoFolderId)
        {
            try
            {
                // Returns only the file name, not the path. On failure the error is logged when a
                // logger is present and null is returned.
                var createFileResult = await CreateFileInFolderAsync(OperationType.Download, fileTempName, woNoFolderId);
                return createFileResult.Name;
            }
            catch (Exception ex)
            {
                if (_logger != null)
                    _logger.HandleException(ExceptionType.Unhandled, ex);
                return null;
            }
        }

        /// <summary>
        /// Creates the file in the folder of the operation type, replacing an existing one
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public async Task<StorageFile> CreateFileInFolderAsync(OperationType operationType, string fileName, string woNoFolder)
        {
            var storageFolder = await GetDocumentFolder(operationType, woNoFolder);

            // ReplaceExisting means an existing file with this name is replaced by an empty one.
            return await storageFolder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);
        }

        /// <summary>
        /// Reads the storage file into a Base64 string
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public async Task<string> ReadFileToString(StorageFile file)
        {
            if (file != null)
            {
                using (var dataStream = await file.OpenReadAsync())
                using (var dataReader = new DataReader(dataStream))
                {
                    // The buffer is sized from the stream length, so the whole file is read in one
                    // load.
                    var bytes = new byte[dataStream.Size];
                    await dataReader.LoadAsync((uint)dataStream.Size);
                    dataReader.ReadBytes(bytes);

                    return Convert.ToBase64String(bytes);
                }
            }

            return null;
        }

        /// <summary>
        /// Saves a binary array to a file
        /// </summary>
        /// <param name="imageByteArray"></param>
        /// <param name="fileName"></param>
        public async Task<StorageFile> SaveBytesToFileAsync(byte[] imageByteArray, string fileName, string woNoFolderId, OperationType operationlocation = OperationType.Download)
        {
            if (imageByteArray != null && !string.IsNullOrEmpty(fileName))
            {
                try
                {
                    var createFileResult = await CreateFileInFolderAsync(operationlocation, fileName, woNoFolderId);
                    // By this point any earlier file of the same name has already been replaced.
                    // If the write throws, the new file stays behind and null is returned.
                    await Windows.Storage.FileIO.WriteBytesAsync(createFileResult, imageByteArray);
                    return createFileResult;
                }
                catch (Exception ex)
                {
                    if (_logger != null)
                        _logger.HandleException(ExceptionType.Unhandled, ex);
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the storage file into a byte array
        /// </summary>
        /// <param name="file"></param>
        public async Task<byte[]> StorageFileToByteArrayAsync(StorageFile file)
        {
            if (file != null)
            {
                try
                {
                    IRandomAccessStream fileStream = await file.OpenAsync(FileAccessMode.Read);
                    // Reads from position 0, so the whole file is returned regardless of the
                    // stream's current position.
                    var reader = new DataReader(fileStream.GetInputStreamAt(0));
                    await reader.LoadAsync((uint)fileStream.Size);
                    var _byteArray = new byte[fileStream.Size];
                    reader.ReadBytes(_byteArray);
                    return _byteArray;
                }
                catch (Exception ex)
                {
                    // Errors are logged only when a logger was supplied; in either case null is
                    // returned.
                    if (_logger != null)
                        _logger.HandleException(ExceptionType.Unhandled, ex);
                }
            }

            return null;
        }
    }
}
