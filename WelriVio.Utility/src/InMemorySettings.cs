#region Using directives

using System.Collections.Generic;

#endregion

namespace WelriVio.Utility
{

    /// <summary>
    /// An ISettings implementation whose values are stored in memory.
    /// </summary>
    public class InMemorySettings : ISettings, IParameters
    {
        /// <summary>
        /// Return a sub-settings hierarchy stored in memory.
        /// </summary>
        public ISettings GetSubGroup(string path)
        {
            ISettings result;
            // A missing subgroup is created and kept, so repeated calls with the same path share
            // one instance.
            if (!_subGroups.TryGetValue(path, out result))
            {
                result = new InMemorySettings();
                _subGroups[path] = result;
            }

            return result;
        }

        /// <summary>
        /// Set a value in memory.
        /// </summary>
        public void Set(string name, string value)
        {
            // Setting null deletes the name, so a later Get returns null, the same as a name never
            // set.
            if (value == null)
            {
                _values.Remove(name);
            }
            else
            {
                _values[name] = value;
            }
        }

        /// <summary>
        /// Get a value from memory.
        /// </summary>
        public string Get(string name)
        {
            string result;
            // Missing names give null instead of throwing.
            if (!_values.TryGetValue(name, out result))
            {
                result = null;
            }

            return result;
        }

        // IParameters
        IParameters IParameters.GetSubGroup(string path)
        {
            return GetSubGroup(path);
        }

        /// <summary>
        /// Plain dictionaries with no locking, and keys compare case-sensitively.
        /// </summary>
        private Dictionary<string, ISettings> _subGroups = new Dictionary<string, ISettings>();
        private Dictionary<string, string> _values = new Dictionary<string, string>();
    }
}
