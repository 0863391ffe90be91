using System;
using System.Collections.Generic;

namespace WelriVio.Utility
{
    /// <summary>
    /// IInsightsLogger is the base interface for performance and other telemetry insights logger.
    /// </summary>
    public interface IInsightsLogger : IDisposable
    {
        /// <summary>
        /// Associate an identifier
        /// </summary>
        /// <param name="id">The unique ID for the user</param>
        /// <param name="properties">An optional set of custom properties to associate with the identifier.</param>
        void Identify(string id, IDictionary<string, object> properties = null);

        /// <summary>
        /// Track an exception
        /// </summary>
        /// <param name="type">Whether the exception was processed and recoverable</param>
        /// <param name="ex">The exception</param>
        void TrackException(ExceptionType type, Exception ex);

        /// <summary>
        /// Track an event
        /// </summary>
        /// <param name="name">The event name</param>
        /// <param name="type">The type of event, for example "page"</param>
        /// <param name="properties">Additional properties</param>
        void TrackEvent(string name, string type = null, IDictionary<string, object> properties = null);

        /// <summary>
        /// Track remote dependency call
        /// </summary>
        /// <param name="name">The name</param>
        /// <param name="data">The data</param>
        /// <param name="target">The target</param>
        /// <param name="type">The type</param>
        /// <param name="startTime">The start time</param>
        /// <param name="duration">The duration</param>
        /// <param name="success">Whether the call was successful</param>
        void TrackDependency(string name, string data, string target, string type, DateTime startTime, TimeSpan duration, bool success);

        /// <summary>
        /// Track a component performance measurement
        /// </summary>
        /// <param name="name">The component name</param>
        /// <param name="start">The start of the operation after identification or construction of the component</param>
        /// <param name="duration">The duration from the start to completion of the operation</param>
        void TrackTime(string name, DateTimeOffset start, TimeSpan duration, IDictionary<string, object> properties = null);

        /// <summary>
        /// Track the time for an operation that needs to complete before the performance is measured.
        /// </summary>
        /// <param name="name">The measurement name</param>
        /// <returns>The <see cref="IDisposable"/> which should be disposed when the operation is complete.</returns>
        IDisposable TrackTime(string name);
    }
}
