using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using WelriVio.AppData.Model;
using WelriVio.AppData.Permissions;
using WelriVio.Database;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.Utility;

namespace WelriVio.Services.Permissions
{
    /// <summary>
    /// Handles what functionality is accessiable by the client.
    /// </summary>
    public sealed class AppPermissions : Service, IAppPermissions
    {
        private readonly IDataContextProvider _dataContextProvider;
        private readonly IMetadata _metadata;

        // Holds the permission for the commands. True: allowed, False: not allowed.
        private readonly ConcurrentDictionary<(string, CpiCommand), bool> _commandsCallsAllowed = new ConcurrentDictionary<(string, CpiCommand), bool>();

        // Holds the Actions/Functions. True: allowed, False: not allowed.
        private Dictionary<string, bool> _calls = new Dictionary<string, bool>();
        // Holds the Commands. True: allowed, False: not allowed.
        private Dictionary<string, bool> _commands = new Dictionary<string, bool>();
        // Holds the Navigation Entries. True: allowed, False: not allowed.
        private Dictionary<string, bool> _navEntries = new Dictionary<string, bool>();
        // Holds the entities that are read-granted scoped by projection.
        private Dictionary<string, bool> _entityRead = new Dictionary<string, bool>();
        // Holds the entities that are write-granted scoped by projection.
        private Dictionary<string, bool> _entityWrite = new Dictionary<string, bool>();
        // Holds the features that are enabled.
        private Dictionary<string, bool> _clientFeatures = new Dictionary<string, bool>();

        /// <summary>
        /// Permissions are read only when the service starts. Every query before that throws.
        /// </summary>
        public AppPermissions(IDataContextProvider dataContextProvider, ILogger logger, IMetadata metadata)
            : base(logger)
        {
            _dataContextProvider = dataContextProvider;
            _metadata = metadata;
        }

        protected override void OnStart()
        {
            base.OnStart();
            LoadPermissions();
        }
        /// <summary>
        /// Loads and parses all permissions from the database.
        /// </summary>
        private void LoadPermissions()
        {
            var context = _dataContextProvider.CreateDataContext();
            var securityEntries = context.GetTable<ClientSecurity>();

            var actions = new Dictionary<string, bool>();
            var commands = new Dictionary<string, bool>();
            var navigations = new Dictionary<string, bool>();
            var entityRead = new Dictionary<string, bool>();
            var entityWrite = new Dictionary<string, bool>();
            var clientFeatures = new Dictionary<string, bool>();

            // Rows with an unknown grant type are ignored. For a duplicate key, the last row read
            // wins.
            foreach (var securityEntry in securityEntries)
            {
                // The key is "Projection.ObjectName", for example "P.Save". The query methods
                // build the same form.
                string permissionName = securityEntry.Projection + "." + securityEntry.ObjectName;

                // Global function permissions
                if (securityEntry.GrantType == "ACTION")
                {
                    actions[permissionName] = securityEntry.Granted;
                }
                else if (securityEntry.GrantType == "NAVIGATOR")
                {
                    navigations[permissionName] = securityEntry.Granted;
                }
                else if (securityEntry.GrantType == "COMMAND")
                {
                    commands[permissionName] = securityEntry.Granted;
                }
                else if (securityEntry.GrantType == "ENTITY_READ")
                {
                    entityRead[permissionName] = securityEntry.Granted;
                }
                else if (securityEntry.GrantType == "ENTITY_WRITE")
                {
                    entityWrite[permissionName] = securityEntry.Granted;
                }
                else if (securityEntry.GrantType == "CLIENT_FEATURE")
                {
                    clientFeatures[permissionName] = securityEntry.Granted;
                }
            }
            // Replaced only after all rows are parsed, so a query never sees a half-loaded set.
            _calls = actions;
            _commands = commands;
            _navEntries = navigations;
            _entityRead = entityRead;
            _entityWrite = entityWrite;
            _clientFeatures = clientFeatures;
        }

        /// <inheritdoc />
        public bool IsNavigatorEntryGranted(string projectionName, string navigatorEntryName)
        {
            CheckRunning();
            // True by default - allow if no meta-security
            string permissionName = projectionName + "." + navigatorEntryName;
            // A missing entry allows. Only an explicit false denies.
            return !_navEntries.TryGetValue(permissionName, out var result) || result;
        }

        /// <inheritdoc />
        public bool IsActionAllowed(string projectionName, string actionName)
        {
            CheckRunning();
            string permissionName = projectionName + "." + actionName;
            // Actions and functions share one dictionary, so an action and a function with the
            // same name share one grant.
            return !_calls.TryGetValue(permissionName, out var result) || result;
        }

        /// <inheritdoc />
        public bool IsFunctionAllowed(string projectionName, string functionName)
        {
            CheckRunning();
            string permissionName = projectionName + "." + functionName;
            return !_calls.TryGetValue(permissionName, out var result) || result;
        }

        /// <inheritdoc />
        public bool IsCommandGranted(string projectionName, CpiCommand command)
        {
            CheckRunning();
            // True by default - allow if no meta-security
            bool isAllowed = true;

            // Meta security calls dont have scope sensitivity, make sure names are handled on a per module basis
            string[] commandNameArray = command.Name?.Split('_');
            if (commandNameArray != null && commandNameArray.Length > 0)
            {
                // Only the part after the last underscore is checked. Example: "Mod_Save" checks
                // "P.Save". A name without an underscore is used whole, and a null name skips this
                // check.
                var unscopedName = commandNameArray[commandNameArray.Length - 1];
                string permissionName = projectionName + "." + unscopedName;
                isAllowed = !_commands.TryGetValue(permissionName, out var result) || result;
            }

            // The cache is keyed by projection and command, so each projection keeps its own result.
            return isAllowed && _commandsCallsAllowed.GetOrAdd((projectionName, command), key => GetIsCommandCallsAllowed(key.Item1, key.Item2));
        }

        /// <inheritdoc />
        public bool IsClientFeatureGranted(string featureName)
        {
            // Unlike the other checks, a feature with no entry is not granted.
            CheckRunning();
            if (_clientFeatures.TryGetValue(featureName, out var result))
            {
                return result;
            }
            return false;
        }

        /// <summary>
        /// Every function and action that the metadata finds in the command must pass. A name with
        /// no entry counts as allowed.
        /// </summary>
        private bool GetIsCommandCallsAllowed(string projectionName, CpiCommand command)
        {
            // If any single function is not allowed, the command is not allowed.
            foreach (var functionName in FunctionFinder.FindInCommand(_metadata, projectionName, command))
            {
                if (!IsFunctionAllowed(projectionName, functionName))
                {
                    return false;
                }
            }

            // If any single action is not allowed, the command is not allowed.
            foreach (var actionName in ActionFinder.FindInCommand(_metadata, projectionName, command))
            {
                if (!IsActionAllowed(projectionName, actionName))
                {
                    return false;
                }
            }

            return true;
        }

        /// <inheritdoc />
        public bool IsEntityReadGranted(string projectionName, IEnumerable<string> entities)
        {
            CheckRunning();
            // Any explicit denial fails the whole set. An empty set returns true.
            foreach (var entity in entities)
            {
                var fullyQualifiedEntityName = projectionName + "." + entity;
                if (_entityRead.TryGetValue(fullyQualifiedEntityName, out var result) && !result)
                {
                    return false;
                }
            }
            return true;
        }

        /// <inheritdoc />
        public bool IsEntityWriteGranted(string projectionName, IEnumerable<string> entities)
        {
            CheckRunning();
            foreach (var entity in entities)
            {
                var fullyQualifiedEntityName = projectionName + "." + entity;
                if (_entityWrite.TryGetValue(fullyQualifiedEntityName, out var result) && !result)
                {
                    return false;
                }
            }
            return true;
        }

        private void CheckRunning()
        {
            // Every query calls this, so nothing answers before LoadPermissions has run at start.
            if (!IsRunning)
                throw new InvalidOperationException("AppPermissions service is not ready");
        }
    }
}
