using System;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Storage;

namespace WelriVio.Utility
{
    /// <summary>
    /// Platform-specific application data source helper implementation for type providers
    /// </summary>
    public class AppDataSourceHelper : IDataSourceHelper
    {
        /// <summary>Static reference to app local folder</summary>
        private static readonly StorageFolder g_folder = ApplicationData.Current.LocalFolder;        

        /// <summary>Does the given local file exist?</summary>
        /// <param name="value">Filename to check</param>
        /// <returns>True if file is found, false if not</returns>
        public bool FileExists(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException("value");
            }

            // Blocks the caller until the lookup finishes; the lookup resumes without the captured
            // context, so this wait does not deadlock a UI thread.
            return GetFileAsync(value).Result != null;
        }

        /// <summary>
        /// Get file asynhronously
        /// </summary>
        /// <param name="value">File name to get</param>
        /// <returns>Task</returns>
        private async Task<StorageFile> GetFileAsync(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException("value");
            }

            StorageFile file = null;

            // Only a missing file is turned into null; access or name errors still propagate to
            // the caller.
            try
            {
                file = await g_folder.GetFileAsync(value).AsTask().ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (FileNotFoundException)
            {
            }

            return file;
        }

        /// <summary>Return the expanded path of a given file</summary>
        /// <param name="value">Filename</param>
        /// <returns>Full filepath</returns>
        public string GetPath(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException("value");
            }

            // Only joins the name onto the local folder path; the file need not exist, and the
            // name is not checked.
            return Path.Combine(g_folder.Path, value);
        }
        
        /// <summary>Normalise a potentially case insensitive file path into the true underlying filename</summary>
        /// <param name="value">Filename</param>
        /// <returns>Normalised filename</returns>
        public string Normalise(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return value;
            }

            // Rejects rooted paths and names with invalid file name characters, so only a plain
            // name inside the local folder is looked up.
            if (value.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || Path.IsPathRooted(value))
            {
                throw new ArgumentOutOfRangeException("value");
            }

            // Storage lookup matches names without regard to case, so the returned file name gives
            // the stored casing.
            StorageFile file = GetFileAsync(value).Result;

            if (file == null)
            {
                // When no file matches, the input comes back unchanged rather than failing.
                return value;
            }

            return file.Name;
        }

        /// <summary>
        /// Delele file async
        /// </summary>
        /// <param name="value">File name to delete</param>
        /// <returns>Task</returns>
        public async Task DeleteFileAsync(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException("value");
            }

            // Deleting a file that does not exist is a no-op, so repeated deletes are harmless.
            try
            {
                StorageFile file = await g_folder.GetFileAsync(value).AsTask().ConfigureAwait(continueOnCapturedContext: false);
                await file.DeleteAsync().AsTask().ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (FileNotFoundException)
            {
            }
        }

        /// <summary>
        /// Get the temp directory for the current app
        /// </summary>
        /// <returns>string containing the path of the temp directory</returns>
        public string GetTemporyDir()
        {
            // Read on each call instead of cached in a static field like the local folder.
            return ApplicationData.Current.TemporaryFolder.Path;
        }
    }
}
