/*
 * Represents a folder by an absolute path and a parallel relative path, and hands out child folder
 * and file objects by appending the same name to both. Lookups by name check only their argument
 * and never touch disk. Listings run on the thread pool and return an empty list when the folder
 * is missing. DeleteAsync removes the folder with everything inside it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Utils;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Utils
{
    internal class LocalFolderInfo : ILocalFolderInfo
    {
        readonly string _localPath;
        readonly string _path;

        public string FolderPath => _path;

        public string FullFolderPath => _localPath;

        public LocalFolderInfo(string localPath, string path)
        {
            _localPath = localPath;
            _path = path;
        }

        public Task<ILocalFolderInfo> GetFolderInfoAsync(string path)
        {
            if (path == null)
                throw new ArgumentNullException(nameof(path));
            // A rooted path would make Path.Combine drop the base and leave this folder, so it is
            // refused here.
            if (Path.IsPathRooted(path))
                throw new ArgumentException("path must not be rooted", nameof(path));
            // With _localPath "/data/files", _path "" and path "WO/123", the child gets
            // "/data/files/WO/123" and "WO/123", because combining with an empty string returns
            // the other part.
            return Task.FromResult<ILocalFolderInfo>(new LocalFolderInfo(
                Path.Combine(_localPath, path),
                Path.Combine(_path, path)));
        }

        public Task<ILocalFileInfo> GetFileInfoAsync(string path)
        {
            if (path == null)
                throw new ArgumentNullException(nameof(path));
            if (Path.IsPathRooted(path))
                throw new ArgumentException("path must not be rooted", nameof(path));
            return Task.FromResult<ILocalFileInfo>(new LocalFileInfo(
                Path.Combine(_localPath, path),
                Path.Combine(_path, path)));
        }

        public Task<IEnumerable<ILocalFolderInfo>> GetFoldersAsync() =>
            Task.Run(() =>
            {
                var ret = new List<ILocalFolderInfo>();
                if (Directory.Exists(_localPath))
                {
                    // EnumerateDirectories yields full paths, so only the name is kept and joined
                    // to both bases to keep the relative path parallel.
                    var names = Directory.EnumerateDirectories(_localPath).Select(n => Path.GetFileName(n));
                    foreach (var name in names)
                    {
                        var localPath = Path.Combine(_localPath, name);
                        var path = Path.Combine(_path, name);
                        ret.Add(new LocalFolderInfo(localPath, path));
                    }
                }
                // The cast makes Task.Run produce a Task of the interface sequence rather than of
                // List.
                return (IEnumerable<ILocalFolderInfo>)ret;
            });

        public Task<IEnumerable<ILocalFileInfo>> GetFilesAsync() =>
            Task.Run(() =>
            {
                var ret = new List<ILocalFileInfo>();
                if (Directory.Exists(_localPath))
                {
                    // Only files directly in this folder are listed, not those in subfolders.
                    var names = Directory.EnumerateFiles(_localPath).Select(n => Path.GetFileName(n));
                    foreach (var name in names)
                    {
                        var localPath = Path.Combine(_localPath, name);
                        var path = Path.Combine(_path, name);
                        ret.Add(new LocalFileInfo(localPath, path));
                    }
                }
                return (IEnumerable<ILocalFileInfo>)ret;
            });

        public Task DeleteAsync() =>
            Task.Run(() => Directory.Delete(_localPath, true));
    }
}
