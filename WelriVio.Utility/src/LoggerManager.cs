#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

namespace WelriVio.Utility
{
    /// <summary>
    /// A static class managing generic loggers that should be used throughout an application
    /// </summary>
    /// <remarks>
    /// Note: Logger instance, are presumed to be singletons, have the same logging requirememts for the entire application lifetime.
    ///       Dynamic adding and removal of loggers is supported in aid of unit-tests, not intended for normal application
    /// </remarks>
    public sealed class LoggerManager : ILoggerManager2
    {
        /// <summary>
        /// The single shared instance; the private constructor means no other instance can exist.
        /// </summary>
        public static ILoggerManager2 Instance { get; } = new LoggerManager();

        /// <summary>
        /// One mebibyte, 1024 * 1024 = 1,048,576 bytes.
        /// </summary>
        public const int DefaultMaxLogSize = 1024 * 1024;
        public const int DefaultMaxLogFiles = 5;
        public const bool SecondaryLoggingEnabled = false;

        private readonly LoggerImpl _loggerImpl;
        private readonly PerfLoggerImpl _perfLoggerImpl;
        private readonly InsightsLoggerImpl _insightsLoggerImpl;

        public MessageType LoggingLevel { get; set; }
        public bool IncludeDebugMessages { get; set; }

        public ILogger Logger => _loggerImpl;
        public IPerfLogger PerfLogger => _perfLoggerImpl;
        public IInsightsLogger Insights => _insightsLoggerImpl;

        // constructor private to force singleton usage through the provided instance field only
        private LoggerManager()
        {
            _loggerImpl = new LoggerImpl(this);
            _perfLoggerImpl = new PerfLoggerImpl();
            _insightsLoggerImpl = new InsightsLoggerImpl();
        }

        public void AddLogger(ILogger logger)
        {
            if (logger is null)
                throw new ArgumentNullException(nameof(logger));

            // Registering the aggregate with itself would make every Log call recurse into itself
            // forever.
            if (ReferenceEquals(logger, _loggerImpl))
                throw new ArgumentException(nameof(logger));

            _loggerImpl.AddLogger(logger);
        }

        public void RemoveLogger(ILogger logger)
        {
            if (logger is null)
                throw new ArgumentNullException(nameof(logger));

            if (ReferenceEquals(logger, _loggerImpl))
                throw new ArgumentException(nameof(logger));

            _loggerImpl.RemoveLogger(logger);
        }

        public void AddLogger(IPerfLogger logger)
        {
            if (logger is null)
                throw new ArgumentNullException(nameof(logger));

            if (ReferenceEquals(logger, _perfLoggerImpl))
                throw new ArgumentException(nameof(logger));

            _perfLoggerImpl.AddLogger(logger);
        }

        public void RemoveLogger(IPerfLogger logger)
        {
            if (logger is null)
                throw new ArgumentNullException(nameof(logger));

            if (ReferenceEquals(logger, _perfLoggerImpl))
                throw new ArgumentException(nameof(logger));

            _perfLoggerImpl.RemoveLogger(logger);
        }

        public void AddLogger(IInsightsLogger logger)
        {
            if (logger is null)
                throw new ArgumentNullException(nameof(logger));

            if (ReferenceEquals(logger, _insightsLoggerImpl))
                throw new ArgumentException(nameof(logger));

            _insightsLoggerImpl.AddLogger(logger);
        }

        public void RemoveLogger(IInsightsLogger logger)
        {
            if (logger is null)
                throw new ArgumentNullException(nameof(logger));

            if (ReferenceEquals(logger, _insightsLoggerImpl))
                throw new ArgumentException(nameof(logger));

            _insightsLoggerImpl.RemoveLogger(logger);
        }

        /// <summary>
        /// The perf aggregate is not disposed here, so registered perf loggers stay alive after
        /// this call.
        /// </summary>
        public void Dispose()
        {
            _loggerImpl.Dispose();
            _insightsLoggerImpl.Dispose();
        }

        // this is an internal class, just a partial implementation of the ILogger that redirects all calls to the set
        // of ILoggers registered, it must be thread safe
        private class LoggerImpl : LoggerBaseImpl<ILogger>, ILogger
        {
            private readonly LoggerManager _loggerManager;
            public LoggerImpl([NotNull] LoggerManager loggerManager)
            {
                _loggerManager = loggerManager;
            }

            public void Log(string message, MessageType messageType)
            {
                // the debug message check also needs to check the LogLevel otherwise we'll needlessly do some string work
                if (messageType == MessageType.Debug)
                {
                    if (_loggerManager.IncludeDebugMessages)
                        LogImpl(message, messageType);
                }
                else if (messageType >= _loggerManager.LoggingLevel)
                {
                    LogImpl(message, messageType);
                }
            }

            private void LogImpl(string message, MessageType messageType)
            {
                // Iterates a snapshot array, so loggers added or removed during the loop do not
                // affect this call and no lock is needed.
                foreach (ILogger logger in Loggers)
                {
                    logger.Log(message, messageType);
                }
            }
            public void Dispose()
            {
                foreach (ILogger logger in Loggers)
                {
                    logger.Dispose();
                }
            }
        }

        // this is an internal class, just a partial implementation of the ILogger that redirects all calls to the set
        // of ILoggers registered, it must be thread safe
        private class PerfLoggerImpl : LoggerBaseImpl<IPerfLogger>, IPerfLogger
        {
            public void Log(string group, string name, int milliseconds)
            {
                foreach (IPerfLogger logger in Loggers)
                {
                    logger.Log(group, name, milliseconds);
                }
            }
        }

        // this is an internal class, just a partial implementation of the ILogger that redirects all calls to the set
        // of ILoggers registered, it must be thread safe
        private class InsightsLoggerImpl : LoggerBaseImpl<IInsightsLogger>, IInsightsLogger
        {
            public void Identify(string id, IDictionary<string, object>? properties = null)
            {
                foreach (IInsightsLogger logger in Loggers)
                {
                    logger.Identify(id, properties);
                }
            }

            public void TrackException(ExceptionType type, Exception ex)
            {
                foreach (IInsightsLogger logger in Loggers)
                {
                    logger.TrackException(type, ex);
                }
            }

            public void TrackEvent(string name, string type, IDictionary<string, object>? properties = null)
            {
                foreach (IInsightsLogger logger in Loggers)
                {
                    logger.TrackEvent(name, type, properties);
                }
            }

            public void TrackDependency(string name, string data, string target, string type, DateTime startTime, TimeSpan duration, bool success)
            {
                foreach (IInsightsLogger logger in Loggers)
                {
                    logger.TrackDependency(name, data, target, type, startTime, duration, success);
                }
            }

            public void TrackTime(string name, DateTimeOffset start, TimeSpan duration, IDictionary<string, object>? properties = null)
            {
                foreach (IInsightsLogger logger in Loggers)
                {
                    logger.TrackTime(name, start, duration, properties);
                }
            }

            /// <summary>
            /// Returns one handle that ends every child timer when disposed; with no loggers
            /// registered it disposes nothing.
            /// </summary>
            public IDisposable TrackTime(string name)
            {
                var d = new MultiDiposeable();
                foreach (IInsightsLogger logger in Loggers)
                {
                    d.Children.Add(logger.TrackTime(name));
                }
                return d;
            }

            public void Dispose()
            {
                foreach (IInsightsLogger logger in Loggers)
                {
                    logger.Dispose();
                }
            }

            private class MultiDiposeable : IDisposable
            {
                public List<IDisposable> Children { get; } = new List<IDisposable>();
                public void Dispose()
                {
                    foreach (IDisposable child in Children)
                    {
                        child.Dispose();
                    }
                }
            }
        }

        // this is an internal class, just an implementation of a generic logger/adder that must be thread safe
        private abstract class LoggerBaseImpl<T> where T : class
        {
            private readonly object _collectionLock = new object();
            private readonly HashSet<T> _loggers = new HashSet<T>();
            private T[] _loggersArray = new T[0]; // readonly copy of the loggers

            protected IEnumerable<T> Loggers => _loggersArray;

            public void AddLogger(T logger)
            {
                lock (_collectionLock)
                {
                    // Because a HashSet is used, adding the same logger twice keeps a single
                    // entry, and removing an unknown one does nothing.
                    _loggers.Add(logger);
                    _loggersArray = _loggers.ToArray();
                }
            }

            public void RemoveLogger(T logger)
            {
                lock (_collectionLock)
                {
                    _loggers.Remove(logger);
                    _loggersArray = _loggers.ToArray();
                }
            }
        }
    }
}
