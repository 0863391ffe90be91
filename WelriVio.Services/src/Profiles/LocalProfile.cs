/*
 * Keeps client-side settings keyed by path and name. OnStart loads every stored LocalProfileValue
 * row into an in-memory dictionary, GetValue answers only from that dictionary, and SetValue
 * writes the row to the database first and then updates the dictionary. Until OnStart has run, the
 * dictionary is empty and every read returns null.
 */
using WelriVio.AppData.Model;
using WelriVio.Database;
using WelriVio.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelriVio.Services.Profiles
{
    /// <summary>
    /// Manages the client side settings.
    /// </summary>
    public class LocalProfile : Profile, ILocalProfile
    {
        // All user settings
        private readonly IDataContextProvider _dataContextProvider;
        /// <summary>
        /// Keyed by (path, name). LoadSettings builds a new dictionary and swaps it in only after
        /// it is fully filled.
        /// </summary>
        private Dictionary<Tuple<string, string>, string> _values = new Dictionary<Tuple<string, string>, string>();

        /// <inheritdoc />
        public LocalProfile(ILogger logger, IDataContextProvider dataContextProvider) :
            base(logger)
        {
            _dataContextProvider = dataContextProvider;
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
            var settings = context.GetTable<LocalProfileValue>();

            var values = new Dictionary<Tuple<string, string>, string>();
            foreach (var setting in settings)
            {
                // If several rows share the same Path and Name, each later row overwrites the
                // earlier one, so the last row read wins.
                values[Tuple.Create(setting.Path, setting.Name)] = setting.Value;
            }
            _values = values;
        }

        /// <inheritdoc />
        protected override void SetValue(string path, string name, string value)
        {
            var context = _dataContextProvider.CreateDataContext();
            var table = context.GetTable<LocalProfileValue>();
            // The path arrives from SettingsGroup untrimmed, so the root group is looked up under
            // "/" rather than an empty string.
            var setting = table.FirstOrDefault(x => x.Path == path && x.Name == name);
            if (setting == null)
            {
                setting = new LocalProfileValue();
                setting.Path = path;
                setting.Name = name;
                setting.Value = value;
                table.InsertOnSubmit(setting);
            }
            else
            {
                table.Attach(setting);
                setting.Value = value;
            }
            context.SubmitChanges(false);
            // The cache is updated only after SubmitChanges returns, so if the submit throws, the
            // in-memory value stays as it was.
            _values[Tuple.Create(path, name)] = value;
        }

        /// <inheritdoc />
        protected override string GetValue(string path, string name)
        {
            if (_values.TryGetValue(Tuple.Create(path, name), out var val))
                return val;
            // Null means the value was never set, so callers cannot tell an unset entry from one
            // stored as null.
            return null;
        }
    }
}
