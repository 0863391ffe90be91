namespace WelriVio.Utility;

using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Search;
using Windows.Storage.Streams;

/// <summary>
/// Provides <see cref="LoggerManager"/> extensions.
/// </summary>
public static class LoggerManagerExtensions
{
	/// <summary>
	/// Returns a default logging folder.
	/// </summary>
	/// <param name="loggerManager">The <see cref="ILoggerManager2"/> instance.</param>
	public static async Task<StorageFolder> GetDefaultLoggingFolderAsync(this ILoggerManager2 loggerManager)
	{
		if (loggerManager == null)
		{
			throw new ArgumentNullException(nameof(loggerManager));
		}

		// Opens the folder when it already exists, so repeated calls share one "Logs" folder under
		// the app's local data and never fail on a second run.
		return await Windows.Storage.ApplicationData.Current.LocalFolder.CreateFolderAsync("Logs", CreationCollisionOption.OpenIfExists);
	}

	/// <summary>
	/// Adds default logging to a LoggerManager.
	/// </summary>
	/// <param name="loggerManager">The <see cref="ILoggerManager2"/> instance on which to add default logging.</param>
	/// <param name="maxLogSize">Max log size in bytes</param>
	/// <param name="maxLogFiles">Max log files</param>
	public static async Task AddDefaultLoggingFolderAsync(this ILoggerManager2 loggerManager, ulong maxLogSize = 1048576, int maxLogFiles = 5)
	{
		if (loggerManager == null)
		{
			throw new ArgumentNullException(nameof(loggerManager));
		}

		// The folder comes from GetDefaultLoggingFolderAsync, so both log sets land in the same
		// "Logs" folder.
		var logFolder = await loggerManager.GetDefaultLoggingFolderAsync();
		loggerManager.AddLoggingFolder(logFolder, maxLogSize, maxLogFiles);
	}

	/// <summary>
	/// Adds default logging to a LoggerManager.
	/// </summary>
	/// <param name="loggerManager">The <see cref="ILoggerManager2"/> instance on which to add default logging.</param>
	/// <param name="loggingFolder">The folder to use for the log.</param>
	/// <param name="maxLogSize">Max log size in bytes</param>
	/// <param name="maxLogFiles">Max log files</param>
	public static void AddLoggingFolder(this ILoggerManager2 loggerManager, StorageFolder loggingFolder, ulong maxLogSize = 1048576, int maxLogFiles = 5)
	{
		if (loggerManager == null)
		{
			throw new ArgumentNullException(nameof(loggerManager));
		}
		if (loggingFolder == null)
		{
			throw new ArgumentNullException(nameof(loggingFolder));
		}

		// Two appenders share one folder; their base names differ ("Log.log" and "Insights.log"),
		// so the file-id parsing in RotatingFileAppender keeps their rotations apart.
		var textAppender = new RotatingFileAppender(loggingFolder, "Log.log", maxLogSize, maxLogFiles);
		var logger = new TextLogger(textAppender);
		loggerManager.AddLogger(logger);

		// A fresh appender is required here: each one owns its own open stream and rotation count.
		textAppender = new RotatingFileAppender(loggingFolder, "Insights.log", maxLogSize, maxLogFiles);
		loggerManager.AddLogger(new TextInsightsLogger(textAppender));
	}
}
