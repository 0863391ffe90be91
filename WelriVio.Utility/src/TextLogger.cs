using System;
using System.Linq;

namespace WelriVio.Utility
{
    /// <summary>
    /// Writes each log entry as a single line through the appender, flushing only when the entry is
    /// more severe than Information or after a run of unflushed lines.
    /// </summary>
    public class TextLogger : Logger
    {
        /// <summary>
        /// The counter must pass this value before a flush is forced, so up to 102 low-severity
        /// lines can be written per flush.
        /// </summary>
        private const int TraceMaxNonFlushedLines = 100;

        private readonly ITextAppender _textAppender;
        private readonly object _appendLock = new object();
        
        private int _linesSinceLastFlush;
        
        public TextLogger(ITextAppender textAppender)
        {
            _textAppender = textAppender;
        }
        
        public override void Log(string message, MessageType messageType)
        {
            try
            {
                ILogItem item = LogItem.Create(message, messageType);
                string logText = ToFileLine(item);
                // The counter and the appender are shared across threads, so the flush decision
                // and the write happen under one lock to keep them in step.
                lock (_appendLock)
                {
                    bool flush = false;
                    // Warnings and errors are flushed at once so they are on disk even if the
                    // process dies right after.
                    if (item.ItemType > MessageType.Information ||
                        _linesSinceLastFlush > TraceMaxNonFlushedLines)
                    {
                        flush = true;
                        // Resetting here means every flush, whatever caused it, starts a fresh
                        // count of unflushed lines.
                        _linesSinceLastFlush = 0;
                    }
                    else
                    {
                        _linesSinceLastFlush += 1;
                    }

                    _textAppender.AppendLine(logText, flush);
                }
            }
            catch (Exception)
            {
                // we don't want to raise exceptions from our logging calls, dependening on the way the logging is
                // called this could result in exceptions being thrown randomly during non-obvious points - which are
                // hard to debug
            }
        }

        /// <summary>
        /// The appender is disposed under the same lock as writes, so a write in progress finishes
        /// before the appender goes away.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                lock (_appendLock)
                {
                    _textAppender.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Shares TextLogger's flush rule, but the appender can be cleared on dispose, after which
    /// lines are dropped silently.
    /// </summary>
    public abstract class RotatingFileLoggerBase : FileLogger
    {
        private const int TraceMaxNonFlushedLines = 100;
        
        private ITextAppender _textAppender;
        private int _linesSinceLastFlush;

        private readonly object _appendLock = new object();

        protected RotatingFileLoggerBase(
            ITextAppender textAppender, int maxDisplayEvents)
             : base(maxDisplayEvents)
        {
            _textAppender = textAppender;
        }
        
        protected override void AppendLine(ILogItem item, string line)
        {
            // Read into a local once, so a concurrent dispose that nulls the field cannot cause a
            // null dereference partway through.
            ITextAppender appender = _textAppender;
            if (appender != null)
            {
                try
                {
                    lock (_appendLock)
                    {
                        bool flush = false;
                        if (item.ItemType > MessageType.Information ||
                            _linesSinceLastFlush > TraceMaxNonFlushedLines)
                        {
                            flush = true;
                            _linesSinceLastFlush = 0;
                        }
                        else
                        {
                            _linesSinceLastFlush += 1;
                        }

                        appender.AppendLine(line, flush);
                    }
                }
                catch
                {
                    //If the logging fails, we do not want the application to throw an exception. This is because
                    //the logging is used everywhere, and the places where this is called, we might have mandatory
                    //throws on specific exceptions that normal method call foo() will not do.
                }
            }
        }

        /// <summary>
        /// Reports false once the appender has been disposed and cleared.
        /// </summary>
        protected override bool Logging()
        {
            return _textAppender != null;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                UsefulExtensions.ThreadSafeDispose(ref _textAppender);
            }
        }
    }
}
