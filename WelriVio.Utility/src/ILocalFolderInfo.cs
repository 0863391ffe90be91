using System.Collections.Generic;
using System.Threading.Tasks;

namespace WelriVio.Utility
{
    /// <summary>
    /// A folder under one of the two storage roots. Relative paths passed to its methods resolve
    /// from this folder, not from the root.
    /// </summary>
    public interface ILocalFolderInfo
    {
        /// <summary>
        /// The path to the folder relative to the application's public or private directories.
        /// </summary>
        string FolderPath { get; }

        /// <summary>
        /// The full path to the folder.
        /// </summary>
        string FullFolderPath { get; }

        /// <summary>
        /// Get a (potentially nested) folder.
        /// </summary>
        /// <param name="path">The path to the folder, relative to the current folder</param>
        /// <returns>The folder</returns>
        Task<ILocalFolderInfo> GetFolderInfoAsync(string path);

        /// <summary>
        /// Get a (potentially nested) file.
        /// </summary>
        /// <param name="path">The path to the file, relative to the current folder.</param>
        /// <returns></returns>
        Task<ILocalFileInfo> GetFileInfoAsync(string path);

        /// <summary>
        /// Get the subfolders within this folder.
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<ILocalFolderInfo>> GetFoldersAsync();

        /// <summary>
        /// Get the files within this folder.
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<ILocalFileInfo>> GetFilesAsync();

        /// <summary>
        /// Delete the folder and everything in it.
        /// </summary>
        Task DeleteAsync();
    }
}
