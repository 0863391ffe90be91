using WelriVio.Utility;
using System;

namespace WelriVio.Services.Profiles
{
    /// <summary>
    /// Represents all roaming user settings for a specified user and client.
    /// </summary>
    public abstract class Profile : Service
    {
        /// <summary>
        /// Group separator used for settings.
        /// </summary>
        protected const char GroupSeperator = '/';

        /// <summary>
        /// Sets a setting value.
        /// </summary>
        protected abstract void SetValue(string path, string name, string value);

        /// <summary>
        /// Gets a setting value.
        /// </summary>
        protected abstract string GetValue(string path, string name);

        /// <inheritdoc />
        public ISettings Settings { get; }

        /// <summary>
        /// Creates a new <see cref="Profile"/> instance.
        /// </summary>
        protected Profile(ILogger logger)
            : base(logger)
        {
            // The root group uses the path "/". All reads and writes go through SettingsGroup
            // paths.
            Settings = new SettingsGroup(this, String.Empty);
        }

        /// <summary>
        /// Profile settings for a specified path.
        /// </summary>
        private class SettingsGroup : ISettings, IParameters
        {
            private readonly Profile _profile;
            private readonly string _path;

            /// <summary>
            /// Creates a new <see cref="SettingsGroup"/> instance.
            /// </summary>
            public SettingsGroup(Profile profile, string path)
            {
                _profile = profile;
                _path = path;
                // A null or empty path becomes "/", the root.
                if (string.IsNullOrEmpty(_path))
                    _path = GroupSeperator.ToString();
            }

            /// <inheritdoc/>
            public ISettings GetSubGroup(string path)
            {
                if (path == null)
                    throw new ArgumentNullException(nameof(path));
                // Separators are trimmed on both sides before joining. Example: root plus "a/"
                // gives "a", and "a" plus "/b" gives "a/b". Only the root keeps "/".
                var full = _path.Trim(GroupSeperator);
                var subPart = path.Trim(GroupSeperator);
                var newPath = String.IsNullOrEmpty(full) ?
                    subPart : string.Join(GroupSeperator.ToString(), full, subPart);
                return new SettingsGroup(_profile, newPath);
            }

            public void Set(string name, string value)
            {
                // The group path is passed as is. Subclasses decide how to normalise it, and root
                // values use "/".
                _profile.SetValue(_path, name, value);
            }

            IParameters IParameters.GetSubGroup(string path)
            {
                return GetSubGroup(path);
            }

            public string Get(string name)
            {
                return _profile.GetValue(_path, name);
            }
        }
    }
}
