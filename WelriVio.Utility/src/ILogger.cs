using System;

namespace WelriVio.Utility
{
    /// <summary>
    /// The sink for log messages. It is disposable, so release it when it is removed from use.
    /// </summary>
    public interface ILogger : IDisposable
    {
        /// <summary>
        /// Writes a log message with associated level.
        /// </summary>
        /// <param name="message">The message that was to be logged.</param>
        /// <param name="messageType">The associated level for the log message.</param>
        void Log(string message, MessageType messageType);
    }
}
