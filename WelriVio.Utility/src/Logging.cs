/*
 * Adds logging calls named by severity on ILogger, and maps MessageType to the localized label
 * used in log files. HandleException sends a non-null exception to the current insights logger
 * and, when a logger is given, to the log. A recoverable exception is logged as a warning, any
 * other as an error. The Trace, Error, Warning, Debug and Information helpers all go through
 * LogInner.
 */
using System;
using System.Linq;
using WelriVio.Localization;
using System.Globalization;

namespace WelriVio.Utility
{
    public static class LoggerExtensions
    {
        public static void HandleException(this ILogger logger, ExceptionType kind, Exception ex)
        {
            if (ex != null)
            {
                // The exception reaches insights even when logger is null; only the log call is
                // skipped.
                Insights.Current.TrackException(kind, ex);
                logger?.Log(ex.FormatXml(includeStackTrace: true), kind == ExceptionType.Recoverable ? MessageType.Warning : MessageType.Error);
            }
        }

        /// <summary>
        /// Works like the overload above, but the caller chooses whether the logged text includes
        /// the stack trace.
        /// </summary>
        public static void HandleException(this ILogger logger, ExceptionType kind, Exception ex, bool includeStackTrace)
        {
            if (ex != null)
            {
                Insights.Current.TrackException(kind, ex);
                logger?.Log(ex.FormatXml(includeStackTrace: includeStackTrace), kind == ExceptionType.Recoverable ? MessageType.Warning : MessageType.Error);
            }
        }

        public static void Trace(this ILogger logger, string format, params String[] args)
        {
            logger.LogInner(format, args, MessageType.Trace);
        }

        private static void LogInner(this ILogger logger, string format, string[] args, MessageType kind)
        {
            if (logger != null && !string.IsNullOrEmpty(format))
            {
                // Nothing is logged for a null logger or an empty format. Without args the text is
                // logged as is, so braces in a plain message cause no FormatException; e.g.
                // Error("Set {x}") logs verbatim, while Error("Code {0}", "42") logs "Code 42".
                logger.Log(args == null || !args.Any() ? format : string.Format(CultureInfo.CurrentCulture, format, args), kind);
            }
        }

        public static void Error(this ILogger logger, string message, params String[] args)
        {
            logger.LogInner(message, args, MessageType.Error);
        }

        public static void Warning(this ILogger logger, string message, params String[] args)
        {
            logger.LogInner(message, args, MessageType.Warning);
        }

        public static void Debug(this ILogger logger, string message, params String[] args)
        {
            logger.LogInner(message, args, MessageType.Debug);
        }

        public static void Information(this ILogger logger, string message, params String[] args)
        {
            logger.LogInner(message, args, MessageType.Information);
        }
    }

    public static class MessageTypeExtensions
    {
        public static string ToFileString(this MessageType messageType)
        {
            // Any value other than the four listed, Information included, maps to the information
            // label.
            switch (messageType)
            {
                case MessageType.Error:
                    return Strings.ErrorString;
                case MessageType.Warning:
                    return Strings.WarningString;
                case MessageType.Trace:
                    return Strings.TraceString;
                case MessageType.Debug:
                    return Strings.DebugString;
                default:
                    return Strings.InformationString;
            }
        }
    }
}
