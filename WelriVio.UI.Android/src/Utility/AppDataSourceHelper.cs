/*
 * Maps data file names onto the app's private files folder and keeps temporary data in its cache
 * folder.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;

namespace WelriVio.Utility
{
    /// <summary>
    /// Data files live in the app's files folder.
    /// </summary>
    public class AppDataSourceHelper : IDataSourceHelper
    {
        private static string Folder => Application.Context.FilesDir.AbsolutePath;

        public string GetTemporyDir() => Application.Context.CacheDir.AbsolutePath;

        public bool FileExists(string value)
        {
            // A null or empty name throws instead of testing the folder itself.
            if (string.IsNullOrEmpty(value))
                throw new ArgumentNullException(nameof(value));
            return File.Exists(GetPath(value));
        }

        public Task DeleteFileAsync(string value)
        {
            if (string.IsNullOrEmpty(value))
                throw new ArgumentNullException(nameof(value));
            // File.Delete does not throw for a file that does not exist.
            File.Delete(GetPath(value));
            return Task.CompletedTask;
        }

        public string Normalise(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            // Rejects rooted paths and any character in Path.GetInvalidFileNameChars, so
            // Path.Combine in GetPath cannot escape Folder with an absolute name.
            if (value.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || Path.IsPathRooted(value))
                throw new ArgumentOutOfRangeException(nameof(value));
            return value;
        }

        public string GetPath(string value)
        {
            if (string.IsNullOrEmpty(value))
                throw new ArgumentNullException(nameof(value));
            // "data.db" becomes the files folder path followed by "/data.db".
            return Path.Combine(Folder, value);
        }
    }
}
