using System;

namespace WelriVio.Utility
{
    /// <summary>
    /// The app's own log: writes to rotating files ("Log.log{n}.txt") in a folder, keeps the last
    /// entries for display, and stands for the app's logger manager too (the manager members are
    /// LoggerManager.Instance's, to which this logger is added on Create).
    /// </summary>
    public sealed class RotatingFileLogger : RotatingFileLoggerBase, ILoggerManager
    {
        public const string DefaultFileName = "Log.log";
        public const int DefaultMaxDisplayItems = 200;

        private RotatingFileLogger(ITextAppender textAppender, int maxDisplayItems) : base(textAppender, maxDisplayItems)
        {
        }

        public static RotatingFileLogger Create(string folder, string fileName = DefaultFileName, long maxFileSize = LoggerManager.DefaultMaxLogSize,
            int maxFiles = LoggerManager.DefaultMaxLogFiles, int maxDisplayItems = DefaultMaxDisplayItems)
        {
            var logger = new RotatingFileLogger(new RotatingFileAppender(folder, fileName, maxFileSize, maxFiles), maxDisplayItems);
            LoggerManager.Instance.AddLogger(logger);
            return logger;
        }

        public void Log(string message) => Log(message, MessageType.Information);

        /// <summary>
        /// Writes a message only when the manager's level lets it through, by the rule of the
        /// manager's own logger (Debug only with IncludeDebugMessages).
        /// </summary>
        public override void Log(string message, MessageType messageType)
        {
            var manager = LoggerManager.Instance;
            if (messageType == MessageType.Debug ? manager.IncludeDebugMessages : messageType >= manager.LoggingLevel)
                base.Log(message, messageType);
        }

        /// <summary>
        /// Writes an unhandled exception (flushed at once, as every error line is).
        /// </summary>
        public void HandleUnhandledException(UnhandledExceptionEventArgs args)
        {
            if (args?.ExceptionObject is Exception ex)
                this.HandleException(ExceptionType.Unhandled, ex);
            else
                Log("Unhandled exception: " + args?.ExceptionObject, MessageType.Error);
        }

        MessageType ILoggerManager.LoggingLevel
        {
            get => LoggerManager.Instance.LoggingLevel;
            set => LoggerManager.Instance.LoggingLevel = value;
        }

        bool ILoggerManager.IncludeDebugMessages
        {
            get => LoggerManager.Instance.IncludeDebugMessages;
            set => LoggerManager.Instance.IncludeDebugMessages = value;
        }

        ILogger ILoggerManager.Logger => LoggerManager.Instance.Logger;
        IPerfLogger ILoggerManager.PerfLogger => LoggerManager.Instance.PerfLogger;
        IInsightsLogger ILoggerManager.Insights => LoggerManager.Instance.Insights;
        void ILoggerManager.AddLogger(ILogger logger) => LoggerManager.Instance.AddLogger(logger);
        void ILoggerManager.AddLogger(IPerfLogger logger) => LoggerManager.Instance.AddLogger(logger);
        void ILoggerManager.AddLogger(IInsightsLogger logger) => LoggerManager.Instance.AddLogger(logger);
        void ILoggerManager.RemoveLogger(ILogger logger) => LoggerManager.Instance.RemoveLogger(logger);
        void ILoggerManager.RemoveLogger(IPerfLogger logger) => LoggerManager.Instance.RemoveLogger(logger);
        void ILoggerManager.RemoveLogger(IInsightsLogger logger) => LoggerManager.Instance.RemoveLogger(logger);
    }
}
