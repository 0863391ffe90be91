using System.IO;
using Android.App;

namespace WelriVio.Utility
{
    public static class LoggerManagerExtensions
    {
        /// <summary>
        /// The Logs folder in the app's files folder, made when missing.
        /// </summary>
        public static string GetDefaultLoggingFolder(this ILoggerManager loggerManager)
        {
            return Directory.CreateDirectory(Path.Combine(Application.Context.FilesDir.AbsolutePath, "Logs")).FullName;
        }
    }
}
