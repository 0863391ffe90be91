/*
 * Adds file output to a display logger: when the subclass's Logging() returns true, each item is
 * formatted by ToFileLine and passed to AppendLine. The item then goes on to the base logger
 * whether writing was skipped or failed.
 */
using System;
using System.Globalization;
using WelriVio.Localization;

namespace WelriVio.Utility
{
    public abstract class FileLogger : DisplayLogger
    {
        protected abstract void AppendLine(ILogItem item, string line);

        protected abstract bool Logging();

        protected override void Log(ILogItem item)
        {
            if (Logging())
            {
                var line = ToFileLine(item);
                try
                {
                    AppendLine(item, line);
                }
                catch (Exception ex)
                {
                    // A failed write is not rethrown; it is reported through AddItem as an error.
                    AddItem(String.Format(CultureInfo.CurrentCulture, Strings.LogFileError, ex.FormatXml(false, false)), MessageType.Error);
                }
            }
            base.Log(item);
        }

        protected FileLogger(int maxDisplayEvents)
            : base(maxDisplayEvents)
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
