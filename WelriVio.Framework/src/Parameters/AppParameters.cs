/*
 * Reads app settings from the system data context, once in the constructor and again on each
 * ReloadParameters call. Every AppParameter row goes into a name-to-value map, and the first row
 * of whichever mapped table holds UserInfo rows is kept. Get answers from the map and returns null
 * for unknown names. The typed properties read the user-info row first. Only the sync interval
 * falls back to the map; every property ends at a fixed default.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Utility;

namespace WelriVio.Framework.Parameters
{
    public class AppParameters : IAppParameters, IParameters
    {
        private const string SyncDefaultIntervalParamName = "DEFAULT_SYNC_INTERVAL";
        private readonly IDataContextProvider _dataContextProvider;
        private UserInfo _userInfoRow;

        /// <summary>
        /// Returns this same object, so Parameters.Get in the extension methods reads this map.
        /// </summary>
        public IParameters Parameters
        {
            get { return this; }
        }

        private Dictionary<string, string> _values = new Dictionary<string, string>();

        public AppParameters(IDataContextProvider dataContextProvider)
        {
            _dataContextProvider = dataContextProvider;
            LoadParameters();
        }

        private void LoadParameters()
        {
            var sysDataContext = _dataContextProvider.CreateDataContext();
            var appParameters = sysDataContext.GetTable<AppParameter>();
            var parameters = new Dictionary<string, string>();
            // When two rows share a parameter name, the later row overwrites the earlier one.
            foreach (var param in appParameters)
                parameters[param.Parameter] = param.Value;

            // The map is filled completely before it replaces the old one, so Get sees either the
            // old or the new map, never a half-filled one.
            _values = parameters;

            // The app's model maps its own subclass of UserInfo.
            var userInfoTable = sysDataContext.Model.GetTables().FirstOrDefault(x => typeof(UserInfo).IsAssignableFrom(x.RowType));
            // The first table whose row type is UserInfo or a subclass of it is used. If there is
            // no such table, or it has no rows, the field is null and the properties use their
            // defaults.
            _userInfoRow = userInfoTable != null ? sysDataContext.GetTable(userInfoTable).Cast<UserInfo>().FirstOrDefault() : null;
        }

        public void ReloadParameters()
        {
            LoadParameters();
        }

        public IParameters GetSubGroup(string path)
        {
            throw new NotSupportedException();
        }

        public string Get(string name)
        {
            string value;
            return _values.TryGetValue(name, out value)
                ? value
                : null;
        }

        /// <summary>
        /// For example, DefaultSyncInt "300" gives 5 minutes. If it is null or unparsable, a
        /// DEFAULT_SYNC_INTERVAL of "600" gives 10 minutes. Failing both, the result is 10 minutes.
        /// A value of "0" or a negative number parses and is returned as is.
        /// </summary>
        public TimeSpan SyncInterval
        {
            get
            {
                TimeSpan? interval;

                interval = null;
                if (_userInfoRow != null)
                {
                    interval = ParseTimeSpanParam(_userInfoRow.DefaultSyncInt);
                }
                if (interval.HasValue)
                {
                    return interval.Value;
                }

                interval = ParseTimeSpanParam(Parameters.Get(SyncDefaultIntervalParamName));
                if (interval.HasValue)
                {
                    return interval.Value;
                }

                return TimeSpan.FromMinutes(10);
            }
        }

        public MessageType ClientLoggingLevel
        {
            get
            {
                if (_userInfoRow != null)
                {
                    MessageType clientLoggerLevel;
                    // The name match ignores case, and Enum.TryParse also accepts numeric text.
                    // With no user-info row or unparsable text, the level is Error.
                    if (Enum.TryParse(_userInfoRow.ClientLogLevel, ignoreCase: true, result: out clientLoggerLevel))
                    {
                        return clientLoggerLevel;
                    }
                }
                return MessageType.Error;
            }
        }

        public bool IsBugReporterAllowed
        {
            // All three flags are false when there is no user-info row.
            get { return ParseBoolParam(_userInfoRow?.BugReporter); }
        }

        public bool IsBugReporterAllowedToSendData
        {
            get { return ParseBoolParam(_userInfoRow?.BugReporterSendData); }
        }

        public bool IsDatabaseViewerAllowed
        {
            get { return ParseBoolParam(_userInfoRow?.EnableDbViewer); }
        }

        /// <summary>
        /// The value counts whole seconds: "90" gives 1.5 minutes. Null or non-integer text such as
        /// "1.5" gives null.
        /// </summary>
        private TimeSpan? ParseTimeSpanParam(string param)
        {
            int syncIntervalSeconds;
            if (int.TryParse(param, out syncIntervalSeconds))
            {
                return TimeSpan.FromSeconds(syncIntervalSeconds);
            }
            return null;
        }

        /// <summary>
        /// Only Y or TRUE, in any letter case, count as true. Values such as "yes", "1" or null
        /// give false.
        /// </summary>
        private bool ParseBoolParam(string param)
        {
            string upperValue = param?.ToUpperInvariant();
            return upperValue == "Y" || upperValue == "TRUE";
        }
    }
}
