/*
 * Wraps one file as two paths: the absolute device path used for all I/O and a relative path kept
 * in step with it. Disk operations run on the thread pool through Task.Run, while
 * GetFolderInfoAsync builds a LocalFolderInfo for the parent of both paths without touching disk.
 */
using System.IO;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Utils;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Utils
{
    internal class LocalFileInfo : ILocalFileInfo
    {
        string _localPath;
        string _path;

        public string FilePath => _path;

        public string FullFilePath => _localPath;

        public LocalFileInfo(string localPath, string path)
        {
            _localPath = localPath;
            _path = path;
        }

        public Task<bool> ExistsAsync() =>
            Task.Run(() => File.Exists(_localPath));

        public Task DeleteAsync() =>
            Task.Run(() => File.Delete(_localPath));
        public Task<Stream> OpenStreamAsync(LocalFileMode mode, LocalFileAccess access) =>
            Task.Run(() =>
            {
                // Creating the parent folder first lets a write succeed in a folder that does not
                // exist yet; it does nothing if the folder exists.
                new FileInfo(_localPath).Directory.Create();
                // Write truncates or creates the file; any other mode uses OpenOrCreate, so even a
                // read creates an empty file, and any access other than ReadWrite opens read-only.
                return (Stream)File.Open(_localPath,
                    mode == LocalFileMode.Write ? FileMode.Create : FileMode.OpenOrCreate,
                    access == LocalFileAccess.ReadWrite ? FileAccess.ReadWrite : FileAccess.Read
                );
            });
        public Task RenameAsync(string newName) =>
            Task.Run(() =>
            {
                var newLocalName = Path.Combine(Path.GetDirectoryName(_localPath), newName);
                File.Move(_localPath, newLocalName);
                // Both fields change only after File.Move succeeds, so a failed move leaves this
                // object pointing at the old file.
                _localPath = newLocalName;
                _path = Path.Combine(Path.GetDirectoryName(_path), newName);
            });

        public Task<ILocalFolderInfo> GetFolderInfoAsync() =>
            Task.FromResult<ILocalFolderInfo>(new LocalFolderInfo(Path.GetDirectoryName(_localPath), Path.GetDirectoryName(_path)));

        /// <summary>
        /// OR-ing in ReadOnly keeps the file's other attributes.
        /// </summary>
        public Task SetReadOnly() =>
            Task.Run(() => File.SetAttributes(_localPath, File.GetAttributes(_localPath) | FileAttributes.ReadOnly));

    }
}
