/*
 * Wraps a path relative to a UWP storage folder and checks, deletes, opens, renames and marks that
 * file read-only through Windows.Storage. Each operation looks the file up again through
 * GetFileAsync, which returns null instead of throwing when the item is missing or is a folder.
 * OpenStreamAsync creates any missing parent folders and the file before opening it. The extension
 * class exposes the underlying StorageFile only for instances of this type.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;

namespace WelriVio.Utility
{
    internal class LocalFileInfo : ILocalFileInfo
    {
        private readonly StorageFolder _rootFolder;
        /// <summary>
        /// The path is relative to _rootFolder and is not readonly because RenameAsync rewrites it.
        /// </summary>
        private string _path;

        public string FilePath => _path;

        public string FullFilePath
        {
            get
            {
                string rootPath = _rootFolder.Path;

                return Path.Combine(rootPath, _path);
            }
        }

        public LocalFileInfo(StorageFolder rootFolder, string path)
        {
            _rootFolder = rootFolder;
            _path = path;
        }

        public async Task<bool> ExistsAsync()
        {
            StorageFile file = await GetFileAsync();

            return file != null;
        }

        public async Task DeleteAsync()
        {
            StorageFile file = await GetFileAsync();

            if (file != null)
                await file.DeleteAsync(StorageDeleteOption.PermanentDelete);
        }

        public async Task<Stream> OpenStreamAsync(LocalFileMode mode, LocalFileAccess access)
        {
            StorageFile file = await GetFileAsync();

            // A missing file is created rather than reported, so "logs/a.txt" creates folder
            // "logs" if needed, then "a.txt" inside it.
            if (file == null)
            {
                string fileName = Path.GetFileName(_path);
                string dirPath = Path.GetDirectoryName(_path);
                StorageFolder parentDir;
                if (string.IsNullOrEmpty(dirPath))
                {
                    parentDir = _rootFolder;
                }
                else
                {
                    parentDir = await _rootFolder.CreateFolderAsync(dirPath, CreationCollisionOption.OpenIfExists);
                }
                file = await parentDir.CreateFileAsync(fileName, CreationCollisionOption.OpenIfExists);
            }

            if (file != null)
            {
                IRandomAccessStream sourceStream = await file.OpenAsync(
                    access == LocalFileAccess.ReadWrite ? FileAccessMode.ReadWrite : FileAccessMode.Read);
                // Truncate empties the content by setting Size to zero; other modes keep the
                // existing content.
                if (mode == LocalFileMode.Truncate)
                {
                    sourceStream.Size = 0;
                    await sourceStream.FlushAsync();
                }

                return sourceStream.AsStream();
            }
            else
            {
                return null;
            }
        }

        private async Task<StorageFile> GetFileAsync()
        {
            try
            {
                // TryGetItemAsync yields null for a missing item, the cast yields null when the
                // path names a folder, and any exception is treated as missing too.
                IStorageItem item = await _rootFolder.TryGetItemAsync(_path);
                StorageFile file = item as StorageFile;

                return file;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task RenameAsync(string newName)
        {
            StorageFile file = await GetFileAsync();

            if (file != null)
            {
                await file.RenameAsync(newName);

                // Fix up the file path to match the new name
                string dirPath = Path.GetDirectoryName(_path);
                // For "logs/a.txt" renamed to "b.txt", GetDirectoryName gives "logs" and the
                // result is "logs\b.txt"; a file at the root gets an empty directory, leaving just
                // the new name.
                _path = Path.Combine(dirPath, newName);
            }
        }

        public Task<ILocalFolderInfo> GetFolderInfoAsync()
        {
            // GetDirectoryName returns null for a root path, so it is replaced with an empty
            // string.
            return Task.FromResult((ILocalFolderInfo)new LocalFolderInfo(_rootFolder, Path.GetDirectoryName(_path) ?? String.Empty));
        }

        public Task SetReadOnly()
        {
            // Uses System.IO on the full path and ORs in ReadOnly so other attributes stay set;
            // the work finishes before the completed task is returned.
            File.SetAttributes(FullFilePath, File.GetAttributes(FullFilePath) | System.IO.FileAttributes.ReadOnly);
            return Task.CompletedTask;
        }

        internal async Task<StorageFile> GetStorageFileAsync()
        {
            // Unlike GetFileAsync, this throws when the file does not exist.
            return await _rootFolder.GetFileAsync(_path);
        }
    }

    /// <summary>
    /// File extension methods that support UWP access.
    /// </summary>
    [System.CLSCompliant(false)]
    public static class LocalStorageWsinRtExtensions
    {
        /// <summary>
        /// Return the UWP Windows.Storage.StorageFile object.
        /// </summary>
        /// <param name="file"></param>
        /// <returns>Return the UWP Windows.Storage.StorageFile, or null if not available</returns>
        public static async Task<StorageFile> GetStorageFileAsync(this ILocalFileInfo file)
        {
            LocalFileInfo localFile = file as LocalFileInfo;
            // Any other ILocalFileInfo implementation yields null.
            return localFile != null ? await localFile.GetStorageFileAsync() : null;
        }
    }
}
