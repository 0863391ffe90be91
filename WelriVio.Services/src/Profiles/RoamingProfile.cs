/*
 * Holds roaming settings in two layers. Rows whose Owner flag is true form the user layer and all
 * other rows form the base layer, and GetValue checks the user layer first. SetValue sends each
 * change to the server through the data handler's SaveClientProfileValue action and records it in
 * the user layer at once. Group paths are trimmed of '/', so the root group "/" becomes an empty
 * key, which SetValue rejects. ReloadProfile reruns the load and replaces both layers.
 */
using WelriVio.AppData;
using WelriVio.AppData.Model;
using WelriVio.Database;
using WelriVio.Utility;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelriVio.Services.Profiles
{
    /// <summary>
    /// Manages the roaming profile.
    /// </summary>
    public class RoamingProfile : Profile, IRoamingProfile
    {
        // Base values loaded from the server
        private readonly IDataHandler _dataHandler;
        private readonly IDataContextProvider _dataContextProvider;
        /// <summary>
        /// Holds rows whose Owner flag is false.
        /// </summary>
        private Dictionary<Tuple<string, string>, string> _baseValues = new Dictionary<Tuple<string, string>, string>();
        // Valued changed by the user - saved locally and sent back to the server
        private Dictionary<Tuple<string, string>, string> _userValues = new Dictionary<Tuple<string, string>, string>();

        /// <inheritdoc />
        public RoamingProfile(ILogger logger, IDataContextProvider dataContextProvider, IDataHandler dataHandler) :
            base(logger)
        {
            _dataContextProvider = dataContextProvider;
            _dataHandler = dataHandler;
        }

        /// <inheritdoc />
        protected override void OnStart()
        {
            base.OnStart();
            LoadSettings();
        }

        private void LoadSettings()
        {
            var context = _dataContextProvider.CreateDataContext();
            var settings = context.GetTable<RoamingProfileValue>();

            var baseValues = new Dictionary<Tuple<string, string>, string>();
            var userValues = new Dictionary<Tuple<string, string>, string>();
            foreach (var setting in settings)
            {
                // When the same section and entry exist in both layers, the Owner row wins in
                // GetValue because the user layer is checked first.
                if (setting.Owner)
                    userValues[Tuple.Create(setting.ProfileSection, setting.ProfileEntry)] = setting.ProfileValue;
                else
                    baseValues[Tuple.Create(setting.ProfileSection, setting.ProfileEntry)] = setting.ProfileValue;
            }
            // Both maps are replaced together, so on reload, values written through SetValue since
            // the last load give way to whatever the table now holds.
            _baseValues = baseValues;
            _userValues = userValues;
        }

        /// <inheritdoc />
        public void ReloadProfile()
        {
            LoadSettings();
        }

        /// <inheritdoc />
        protected override void SetValue(string path, string name, string value)
        {
            // For example, group path "/a/b/" becomes "a/b", while the root "/" becomes "" and is
            // rejected below.
            path = PathToFullPath(path);
            if (string.IsNullOrEmpty(path))
                throw new ArgumentException("Roaming profile values cannot be set in the root group", nameof(path));

            // Only the user's own row is matched. A base row with the same key does not match, so
            // the else branch is not taken and a new Owner row is built instead.
            var entry = _dataContextProvider.CreateDataContext().GetTable<RoamingProfileValue>()
                .FirstOrDefault(x => x.ProfileSection == path && x.ProfileEntry == name && x.Owner);
            var row = new Dictionary<string, object>();
            if (entry == null)
            {
                row.Add(nameof(RoamingProfileValue.ProfileSection), path );
                row.Add(nameof(RoamingProfileValue.ProfileEntry), name);
                row.Add(nameof(RoamingProfileValue.ProfileValue), value);
                // Since this is doing the default owner filter equal TRUE
                row.Add(nameof(RoamingProfileValue.Owner), true);
            }
            else
            {
                row.Add(nameof(RoamingProfileValue.ProfileSection), entry.ProfileSection);
                row.Add(nameof(RoamingProfileValue.ProfileEntry), entry.ProfileEntry);
                row.Add(nameof(RoamingProfileValue.ProfileValue), value);
                row.Add(nameof(RoamingProfileValue.Owner), entry.Owner);
            }
            // The returned task is not awaited, so the next line records the value in the user
            // layer without waiting for the server action to finish.
            _dataHandler.PerformActionAsync("MobileClientRuntime", "SaveClientProfileValue", row);
            _userValues[Tuple.Create(path, name)] = value;
        }

        /// <inheritdoc />
        protected override string GetValue(string path, string name)
        {
            // Uses the same trimming as SetValue, so a read through group "/a/b" finds the value
            // written under "a/b".
            path = PathToFullPath(path);
            if (_userValues.TryGetValue(Tuple.Create(path, name), out var val))
                return val;
            if (_baseValues.TryGetValue(Tuple.Create(path, name), out val))
                return val;
            // Null when neither layer holds the key.
            return null;
        }

        private string PathToFullPath(string path) =>
            path.Trim(GroupSeperator);

    }
}
