using System.IO;
using System.Threading.Tasks;

namespace WelriVio.Utility
{
    /// <summary>
    /// A file under PrivateStorage or PublicStorage. FilePath is relative to that root, and
    /// FullFilePath is absolute.
    /// </summary>
    public interface ILocalFileInfo
    {
        /// <summary>
        /// The path to the file relative to the application's public or private directories.
        /// </summary>
        string FilePath { get; }

        /// <summary>
        /// The full path to the file.
        /// </summary>
        string FullFilePath { get; }

        /// <summary>
        /// Whether the file exists already
        /// </summary>
        /// <returns></returns>
        Task<bool> ExistsAsync();

        /// <summary>
        /// Delete the file if it exists
        /// </summary>
        Task DeleteAsync();

        /// <summary>
        /// Open the file for reading or writing, as requested
        /// </summary>
        /// <param name="mode">Whether to create a new file or use an existing</param>
        /// <param name="access">Whether to read or write</param>
        /// <returns></returns>
        Task<Stream> OpenStreamAsync(LocalFileMode mode, LocalFileAccess access);

        /// <summary>
        /// Rename the file (the new name will be in the same folder)
        /// </summary>
        /// <param name="newName">The new name for theh file.</param>
        Task RenameAsync(string newName);

        /// <summary>
        /// Get the folder that contains the file
        /// </summary>
        /// <returns></returns>
        Task<ILocalFolderInfo> GetFolderInfoAsync();

        /// <summary>
        /// Sets the file as read only
        /// </summary>
        Task SetReadOnly();
    }

    /// <summary>
    /// The mode to open the file stream in.
    /// </summary>
    public enum LocalFileMode
    {
        /// <summary>
        /// Create a new file.  This will overwrite any file already in that location.
        /// </summary>
        Create,

        /// <summary>
        /// Open an existing file or create a new one if it doesn't already exist.
        /// </summary>
        OpenOrCreate,

        // The other names callers give the two modes.
        Write = Create,
        Truncate = Create,
        Open = OpenOrCreate,
        CreateOrOpen = OpenOrCreate
    }

    /// <summary>
    /// Whether to read or write to the file stream
    /// </summary>
    public enum LocalFileAccess
    {
        /// <summary>
        /// Read from the file
        /// </summary>
        Read,

        /// <summary>
        /// Write to the file
        /// </summary>
        ReadWrite
    }
}
