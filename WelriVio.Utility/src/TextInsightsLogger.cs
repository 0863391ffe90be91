/*
 * Implements the insights logger by writing each event as a JSON object followed by a comma to a
 * text appender. Every tracking call ends in TrackEvent. TrackEvent builds an Event from a name,
 * the local time with offset and optional properties, serializes it, and appends it under a lock.
 * Identify, exceptions, dependencies and timings become events with fixed names and property
 * dictionaries. TrackTime(name) returns a disposable that logs the elapsed time when it is
 * disposed, and disposing the logger disposes the appender.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Xml;
using WelriVio.Localization;

namespace WelriVio.Utility
{
    public class TextInsightsLogger : IInsightsLogger
    {
        private readonly ITextAppender _textAppender;
        /// <summary>
        /// Created once and reused for every event. UseSimpleDictionaryFormat writes Properties as
        /// a plain JSON object keyed by name, not as a list of Key/Value pairs.
        /// </summary>
        private readonly DataContractJsonSerializer _serializer;
        private readonly object _appendLock = new object();

        public TextInsightsLogger(ITextAppender textAppender)
        {
            _textAppender = textAppender;
            _serializer = new DataContractJsonSerializer(typeof(Event), new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true });
        }

        public void TrackEvent(string name, string type, IDictionary<string, object> properties = null)
        {
            try
            {
                // Name becomes "type: name" when a type is given, e.g. "AppFeature: Settings".
                // LoggedAt is an XML date-time string that includes the offset.
                var message = new Event
                {
                    Name = type != null ? $"{type}: {name}" : name,
                    LoggedAt = XmlConvert.ToString(DateTimeOffset.Now),
                    Properties = properties
                };
                using (var ms = new MemoryStream())
                {
                    // The serializer and appender are shared by all callers, so both serializing
                    // and appending happen under the lock, which keeps records from different
                    // threads whole.
                    lock (_appendLock)
                    {
                        _serializer.WriteObject(ms, message);

                        //Convert the stream into a string;
                        ms.Position = 0;
                        // Each record ends with a comma, so the output is a comma-separated series
                        // of JSON objects, not one complete JSON document.
                        var serializedMessage = new StreamReader(ms).ReadToEnd() + ",";
                        _textAppender.AppendLine(serializedMessage, false);
                    }
                }
            }
            catch (Exception)
            {
                // Swallow any logging errors
            }
        }

        public void Identify(string id, IDictionary<string, object> properties = null)
        {
            // Copies the caller's dictionary, so adding "Id" leaves it unchanged; an "Id" key
            // already present is overwritten.
            var param = properties != null
                ? new Dictionary<string, object>(properties)
                : new Dictionary<string, object>();
            param["Id"] = id;
            TrackEvent("Identify", null, param);
        }

        public void TrackException(ExceptionType type, Exception ex)
        {
            var exceptionString = ex.FormatXml(false, true);
            TrackEvent("Exception", null, new Dictionary<string, object>{
                { "Exception", exceptionString },
                { "Kind", type.ToString() },
            });
        }

        public void TrackDependency(string name, string data, string target, string type, DateTime startTime, TimeSpan duration, bool success)
        {
            // StartTime uses DateTime.ToString and so follows the current culture. Duration uses
            // TimeSpan's constant form, such as "00:00:01.5000000".
            TrackEvent("Dependency", null, new Dictionary<string, object>{
                { "Data", data },
                { "Target", target },
                { "Type", type },
                { "StartTime", startTime.ToString() },
                { "Duration", duration.ToString() },
                { "Success", success },
            });
        }

        public void TrackTime(string name, DateTimeOffset start, TimeSpan duration, IDictionary<string, object> properties = null)
        {
            // Start and Duration use XML forms; e.g. a 1.5-second duration is written as "PT1.5S".
            TrackEvent(name, null, new Dictionary<string, object>
            {
                { "Start", XmlConvert.ToString(start) },
                { "Duration", XmlConvert.ToString(duration) },
            });
        }

        /// <summary>
        /// Wrap the timed work in a using block; the interval runs from this call to Dispose.
        /// </summary>
        public IDisposable TrackTime(string name)
        {
            return new TrackedTime(this, name);
        }

        [DataContract]
        private class Event
        {
            [DataMember]
            internal string Name { get; set; }

            [DataMember]
            internal string LoggedAt { get; set; }

            /// <summary>
            /// Left out of the JSON when null because EmitDefaultValue is false, while Name and
            /// LoggedAt are always written.
            /// </summary>
            [DataMember(EmitDefaultValue = false)]
            internal IDictionary<string, object> Properties { get; set; }
        }

        private class TrackedTime : IDisposable
        {
            private readonly IInsightsLogger _logger;
            private readonly Stopwatch _sw;
            private readonly DateTimeOffset _start;
            private readonly string _name;

            public TrackedTime(IInsightsLogger logger, string name)
            {
                _logger = logger;
                _name = name;
                // The wall-clock start is kept for the report, while the Stopwatch measures the
                // duration, so a clock change during the interval does not alter it.
                _start = DateTimeOffset.Now;
                _sw = Stopwatch.StartNew();
            }

            public void Dispose()
            {
                // The Stopwatch keeps running, so the duration covers everything up to this call.
                var duration = _sw.Elapsed;
                _logger.TrackTime(_name, _start, duration, null);
            }
        }

        /// <summary>
        /// The appender passed to the constructor is disposed along with this logger, so callers
        /// must not keep using it afterwards.
        /// </summary>
        public void Dispose()
        {
            _textAppender.Dispose();
        }
    }
}
