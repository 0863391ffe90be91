/*
 * Provides helpers over ILocalStorage for a private "Temp" folder, and for copying a stream into a
 * local file. The first request for the temporary folder in a process starts one deletion of that
 * folder. Every concurrent or later caller awaits that same task before getting the folder, so the
 * cleanup finishes before any temporary file is handed out. GetTemporaryFile builds on this and
 * picks an unused name derived from a preferred name, or falls back to a GUID.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace WelriVio.Utility
{
    public static class LocalStorageExtensions
    {
        private const string TempFolderName = "Temp";
        /// <summary>
        /// Static for the process. It is set only after a successful delete.
        /// </summary>
        private static bool _hasEmptiedTempFolder = false;
        // The first request's delete, started once per process and awaited by every request.
        private static readonly object TempFolderLock = new object();
        private static Task _emptyTempFolderTask;

        public static async Task WriteStreamAsync(this ILocalFileInfo file, Stream stream)
        {
            using (var targetStream = await file.OpenStreamAsync(LocalFileMode.Create, LocalFileAccess.ReadWrite))
            {
                // Copies from the stream's current position in 10240-byte chunks, writing only the
                // bytes each read returned, until ReadAsync returns 0.
                var buffer = new byte[10 * 1024];
                int numBytesRead;
                while ((numBytesRead = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    await targetStream.WriteAsync(buffer, 0, numBytesRead);
                }
            }
        }

        public static async Task<ILocalFolderInfo> GetTemporaryFolder(this ILocalStorage storage)
        {
            Task emptyTask;
            lock (TempFolderLock)
            {
                // The lock lets only one caller create the delete task. The await happens after
                // the lock is released, because C# does not allow await inside a lock statement.
                if (_emptyTempFolderTask == null && !_hasEmptiedTempFolder)
                {
                    _emptyTempFolderTask = storage.EmptyTemporaryFolder();
                }
                emptyTask = _emptyTempFolderTask;
            }
            if (emptyTask != null)
            {
                await emptyTask;
            }
            return await storage.PrivateStorage.GetFolderInfoAsync(TempFolderName);
        }

        public static async Task<ILocalFileInfo> GetTemporaryFile(this ILocalStorage storage, string preferredName, string fileExt)
        {
            var tempFolder = await storage.GetTemporaryFolder();

            var fileName = CleanStringForFileName(preferredName);
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                try
                {
                    int attempt = 0;
                    // Tries the cleaned name, then "name (1)" up to "name (19)", and returns the
                    // first that does not exist; e.g. if "Report.pdf" is taken, "Report (1).pdf"
                    // is tried next.
                    while (attempt < 20)
                    {
                        string attemptedName = fileName;
                        if (attempt > 0)
                        {
                            attemptedName += $" ({attempt})";
                        }

                        var tempFile = await tempFolder.GetFileInfoAsync(attemptedName + "." + fileExt);
                        if (!await tempFile.ExistsAsync())
                        {
                            return tempFile;
                        }

                        attempt += 1;
                    }
                }
                catch
                {
                    //Ignoring as will be handled by the guid-based fallback caller
                }
            }

            // Reached when the cleaned name is blank, all 20 candidates exist, or a lookup threw.
            // The "N" format gives 32 hex digits without hyphens.
            var fileGuid = Guid.NewGuid().ToString("N");
            return await tempFolder.GetFileInfoAsync(fileGuid + "." + fileExt);
        }

        private static string CleanStringForFileName(string preferredName)
        {
            if (preferredName == null)
            {
                return string.Empty;
            }

            preferredName = preferredName.Trim();

            // Removes every character the platform disallows in file names, so "a/b?c" becomes
            // "abc" where those are invalid. The result is then cut to 200 characters, and the
            // timeout bounds the regex match.
            var regex = new Regex(string.Format("[{0}]", Regex.Escape(new string(Path.GetInvalidFileNameChars()))),
                RegexOptions.None, TimeSpan.FromSeconds(10));
            preferredName = regex.Replace(preferredName, String.Empty);

            const int maxLength = 200;
            if (preferredName.Length > maxLength)
            {
                preferredName = preferredName.Substring(0, maxLength);
            }
            return preferredName;
        }

        public static async Task EmptyTemporaryFolder(this ILocalStorage storage)
        {
            try
            {
                var folder = await storage.PrivateStorage.GetFolderInfoAsync(TempFolderName);
                await folder.DeleteAsync();
                // If the delete throws, this stays false, but the task stored by
                // GetTemporaryFolder is still set, so the delete is not started again in this
                // process.
                _hasEmptiedTempFolder = true;
            }
            catch
            {
                // Swallow any errors
            }
        }
    }
}
