namespace WelriVio.Utility;

using System.Globalization;
using Windows.UI.Xaml.Media;

/// <summary>
/// A display logger that writes its entries to rotating log files.
/// </summary>
public sealed class RotatingFileDisplayLogger : RotatingFileLoggerBase, IRotatingFileDisplayLogger
{
    private const string LogFileFormat = "{0}.log";

    /// <summary>
    /// Creates a new instance of the <see cref="RotatingFileDisplayLogger"/> class.
    /// </summary>
    /// <param name="logFolder">Folder where files will be saved.</param>
    /// <param name="fileName">Name of the file without extension.</param>
    /// <param name="maxFileSize">Maximum size in bytes.</param>
    /// <param name="maxFiles">Maximum amount of files.</param>
    /// <param name="maxDisplayItems">Max amount of displayed items.</param>
    public static IRotatingFileDisplayLogger Create(Windows.Storage.StorageFolder logFolder, string fileName, ulong maxFileSize, int maxFiles, int maxDisplayItems)
    {
        // Adds ".log" to the base name, so files look like "name.log0.txt".
        var textAppender = new RotatingFileAppender(logFolder, string.Format(CultureInfo.InvariantCulture, LogFileFormat, fileName), maxFileSize, maxFiles);
        // Construction goes through Create so the logger always owns a rotating file appender.
        return new RotatingFileDisplayLogger(textAppender, maxDisplayItems);
    }

    private RotatingFileDisplayLogger(ITextAppender textAppender, int maxDisplayItems) : base(textAppender, maxDisplayItems)
    {
    }
}
