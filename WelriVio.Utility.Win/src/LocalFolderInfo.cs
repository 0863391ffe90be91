using System;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Storage;

namespace WelriVio.Utility
{
    /// <summary>
    /// Represents a folder by its path relative to a root StorageFolder; the path is not checked
    /// against disk until the folder is enumerated or deleted.
    /// </summary>
    internal class LocalFolderInfo : ILocalFolderInfo
    {
        private readonly StorageFolder _rootFolder;
        private readonly string _path;

        public string FolderPath => _path;

        public string FullFolderPath => Path.Combine(_rootFolder.Path, _path);

        public LocalFolderInfo(StorageFolder rootFolder, string path)
        {
            _rootFolder = rootFolder;
            _path = path;
        }

        public Task<ILocalFolderInfo> GetFolderInfoAsync(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            // Rejecting rooted paths matters because Path.Combine discards _path when its second
            // argument is rooted, which would escape this folder's relative location.
            if (Path.IsPathRooted(path))
            {
                throw new ArgumentException("path must not be rooted", "path");
            }
            var fullPath = Path.Combine(_path, path);
            // No storage access happens here, so the task is already completed and the target
            // folder need not exist.
            return Task.FromResult((ILocalFolderInfo)new LocalFolderInfo(_rootFolder, fullPath));
        }

        public Task<ILocalFileInfo> GetFileInfoAsync(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            if (Path.IsPathRooted(path))
            {
                throw new ArgumentException("path must not be rooted", "path");
            }
            var fullPath = Path.Combine(_path, path);
            return Task.FromResult((ILocalFileInfo)new LocalFileInfo(_rootFolder, fullPath));
        }

        public async Task<IEnumerable<ILocalFolderInfo>> GetFoldersAsync()
        {
            var folders = new List<ILocalFolderInfo>();
            var folder = await GetFolderAsync();
            if (folder != null)
            {
                // An empty result list is returned when the folder is missing or the path names a
                // file, rather than throwing.
                var windowsFolders = await folder.GetFoldersAsync();
                foreach (var windowsFolder in windowsFolders)
                {
                    // Each child keeps the same root and a path relative to it, e.g. _path "a" and
                    // child "b" give "a\b".
                    var path = Path.Combine(_path, windowsFolder.Name);
                    folders.Add(new LocalFolderInfo(_rootFolder, path));
                }
            }
            return folders;
        }

        public async Task<IEnumerable<ILocalFileInfo>> GetFilesAsync()
        {
            var files = new List<ILocalFileInfo>();
            var folder = await GetFolderAsync();
            if (folder != null)
            {
                var windowsFiles = await folder.GetFilesAsync();
                foreach (var windowsFile in windowsFiles)
                {
                    var path = Path.Combine(_path, windowsFile.Name);
                    files.Add(new LocalFileInfo(_rootFolder, path));
                }
            }
            return files;
        }

        public async Task DeleteAsync()
        {
            var folder = await GetFolderAsync();
            // A missing folder makes deletion a no-op; with an empty _path the root folder itself
            // is deleted, bypassing the recycle bin.
            if (folder != null)
            {
                await folder.DeleteAsync(StorageDeleteOption.PermanentDelete);
            }
        }

        /// <summary>
        /// Resolves the relative path to a StorageFolder, returning null when the item is absent,
        /// is a file, or the lookup throws.
        /// </summary>
        private async Task<StorageFolder> GetFolderAsync()
        {
            // An empty or null path denotes the root itself, so no lookup is needed.
            if (string.IsNullOrEmpty(_path))
            {
                return _rootFolder;
            }
            try
            {
                var folder = await _rootFolder.TryGetItemAsync(_path);
                return folder as StorageFolder;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
