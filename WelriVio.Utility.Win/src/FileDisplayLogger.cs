using System;
using System.Globalization;
using System.Threading;
using WelriVio.Localization;
using Windows.Storage;

namespace WelriVio.Utility
{
    /// <summary>
    /// A cross-platform display logger primarily useful for debugging.
    /// Writes log messages to a file specified on construction (UWP only).
    /// </summary>
    [System.CLSCompliant(false)]
    public class FileDisplayLogger : FileLogger, IFileDisplayLogger
    {
        private const int WriteWaitTimeoutMs = 5000;

        /// <summary>
        /// Create a file logger, specifying the actual storage file to write log messages to.
        /// 
        /// On UWP this allows you to use the local storage API to get a StorageFile object to write to. 
        /// </summary>
        /// <param name="logFile">Storage file to write messages to</param>
        /// <param name="maxDisplayItems">Truncate the display if more messages are added than the maximum</param>
        /// <returns></returns>
        public new static IFileDisplayLogger Create(StorageFile logFile, int maxDisplayItems)
        {
            return new FileDisplayLogger(logFile, maxDisplayItems);
        }

        /// <summary>
        /// Storage file or null
        /// </summary>
        public StorageFile LogFile { get; set; }

        private SemaphoreSlim _mutex = new SemaphoreSlim(1);

        /// <summary>
        /// Super-class constructor for a new unconnected file logger.
        /// </summary>
        /// <param name="logFile"></param>
        /// <param name="maxDisplayItems"></param>
        protected FileDisplayLogger(StorageFile logFile, int maxDisplayItems) : base(maxDisplayItems)
        {
            LogFile = logFile;
        }

        /// <summary>
        /// This is async void, so callers don't wait for the write and can't see its exceptions.
        /// </summary>
        protected override async void AppendLine(ILogItem item, string line)
        {
            // Most threading problems occur during shutdown from callers that are late to report a message.
            StorageFile logFile = LogFile;
            // The logger reads the fields into locals once, so a concurrent dispose or a change to
            // LogFile can't swap them out mid-call.
            SemaphoreSlim mutex = _mutex;
            if (logFile != null && mutex != null)
            {
                // Lets only one append run at a time, so lines are written whole and in the order
                // they get the lock.
                try
                {
                    await mutex.WaitAsync();
                }
                catch (ObjectDisposedException)
                {
                    // The logger was disposed while this append was waiting; the line is dropped.
                    return;
                }
                try
                {
                    // The wait blocks for up to 5000 ms. On timeout the lock is released while the
                    // write may still be in progress, and the line may be lost.
                    FileIO.AppendLinesAsync(logFile, new[] { line }).AsTask().Wait(WriteWaitTimeoutMs);
                }
                catch (Exception ex)
                {
                    // A failed write loses the line and becomes an error item in the display list,
                    // as FileLogger.Log does for a write that fails before returning.
                    AddItem(String.Format(CultureInfo.CurrentCulture, Strings.LogFileError, ex.FormatXml(false, false)), MessageType.Error);
                }
                finally
                {
                    try
                    {
                        mutex.Release();
                    }
                    catch (ObjectDisposedException)
                    {
                        // The logger was disposed while this append held the lock.
                    }
                }
            }
        }

        /// <summary>
        /// Logging is on only while a log file is set.
        /// </summary>
        protected override bool Logging()
        {
            return LogFile != null;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                // The mutex is disposed through a ref, so AppendLine's null check skips writes
                // that arrive after dispose.
                UsefulExtensions.ThreadSafeDispose(ref _mutex);
            }
        }
    }
}
