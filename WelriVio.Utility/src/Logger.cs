/*
 * Provides the base for loggers: subclasses supply Log(message, type), while the base holds the
 * nested LogItem record and the dispose pattern. It also exposes the current logger held by
 * LoggerManager, and formats an item as one text line.
 */
using System;
using System.Globalization;
using WelriVio.Localization;

namespace WelriVio.Utility
{
    public abstract class Logger : ILogger
    {
        protected class LogItem : ILogItem
        {
            public static ILogItem Create(String message, MessageType messageType)
            {
                // A null or empty message yields null instead of an item, and ToFileLine turns a
                // null item into an empty string.
                return string.IsNullOrEmpty(message) ? null : new LogItem(message, messageType);
            }

            public MessageType ItemType { get; private set; }
            public DateTime ItemReported { get; private set; }
            public string ItemMessage { get; private set; }

            protected LogItem(String message, MessageType messageType)
            {
                ItemType = messageType;
                // The local time is stamped when the item is created, not when it is written out.
                ItemReported = DateTime.Now;
                ItemMessage = message;
            }
        }

        public static ILogger Current => LoggerManager.Instance.Logger;

        public abstract void Log(String message, MessageType messageType);

        public void Dispose()
        {
            Dispose(true);
            // Once Dispose(true) has run, this stops the finalizer from calling Dispose(false)
            // again.
            GC.SuppressFinalize(this);
        }

        protected Logger() { }

        ~Logger()
        {
            Dispose(false);
        }

        protected static string ToFileLine(ILogItem item)
        {
            // Literal "\t" sequences in the format text become real tab characters. The arguments
            // are passed in order: the type's file label, the report time and the message.
            return item == null ? string.Empty : string.Format(
                CultureInfo.CurrentCulture,
                Strings.LogFileFormat.Replace("\\t", "\t"), item.ItemType.ToFileString(), item.ItemReported, item.ItemMessage);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
