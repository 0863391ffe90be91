using System;

namespace WelriVio.Utility
{
    public interface ILoggerManager : IDisposable
    {
        /// <summary>
        /// The minimum level which should be included in the logging.  Anything lower than this will be ignored.
        /// </summary>
        MessageType LoggingLevel { get; set; }

        /// <summary>
        /// Debug messages can be switched on separately from LoggingLevel.
        /// </summary>
        bool IncludeDebugMessages { get; set; }

        /// <summary>
        /// Each of these three properties fans a call out to every logger added through the
        /// matching AddLogger overload.
        /// </summary>
        ILogger Logger { get; }
        IPerfLogger PerfLogger { get; }
        IInsightsLogger Insights { get; }

        /// <summary>
        /// Each overload has a matching RemoveLogger overload, so pair every add with a remove to
        /// stop a logger being kept alive.
        /// </summary>
        void AddLogger(ILogger logger);
        void AddLogger(IPerfLogger logger);
        void AddLogger(IInsightsLogger logger);
        void RemoveLogger(ILogger logger);
        void RemoveLogger(IPerfLogger logger);
        void RemoveLogger(IInsightsLogger logger);

    }
}
