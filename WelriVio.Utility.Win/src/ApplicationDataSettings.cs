using System;
using Windows.Storage;

namespace WelriVio.Utility
{
    /// <summary>
    /// Implementation of both parameters and settings that can be used by the current application
    /// Uses the per-user local setting container Windows.Storage.ApplicationData.Current.LocalSettings
    /// and containers in that
    /// </summary>
    [System.CLSCompliant(false)]
    public class ApplicationDataSettings : ISettings, IParameters
    {
        private ApplicationDataContainer _container;

        /// <summary>
        /// Create a top level container. 
        /// </summary>
        /// <param name="containerName">Container name. If null then the top level container will be returned</param>
        public ApplicationDataSettings(string containerName)
        {
            // The named container is opened or created under the per-user local settings.
            GetContainer(Windows.Storage.ApplicationData.Current.LocalSettings, containerName);
        }

        /// <summary>
        /// Create a sub container. 
        /// </summary>
        /// <param name="parentContainer">Parent container</param>
        /// <param name="containerName">Container name. If null then the top level container will be returned</param>
        public ApplicationDataSettings(ApplicationDataContainer parentContainer, string containerName)
        {
            GetContainer(parentContainer, containerName);
        }

        /// <summary>
        /// Create a container based on an existing container. 
        /// </summary>
        /// <param name="container">Container</param>
        public ApplicationDataSettings(ApplicationDataContainer container)
        {
            // The container is used as given, with no lookup or creation.
            _container = container;
        }

        /// <summary>
        /// Get or create container
        /// </summary>
        /// <param name="parentContainer">Parent container</param>
        /// <param name="containerName">container name. ff null then the top level container will be returned</param>
        private void GetContainer(ApplicationDataContainer parentContainer, string containerName)
        {
            if (_container == null)
            {
                // Always disposition opens an existing container or creates it, so asking for a
                // group never fails for a missing name.
                _container = containerName == null
                    ? parentContainer
                    : parentContainer.CreateContainer(containerName, Windows.Storage.ApplicationDataCreateDisposition.Always);
            }
        }

        #region Implementation of IParameters
        /// <summary>
        /// Get a subgroup container
        /// </summary>
        /// <param name="path">Hierarchical path. '/' is the level seperator</param>
        /// <returns>Parameters object</returns>
        IParameters IParameters.GetSubGroup(string path)
        {
            // Both interfaces share one implementation, so either one returns the same group.
            return ((ISettings)this).GetSubGroup(path);
        }

        /// <summary>
        /// Get a subgroup container
        /// </summary>
        /// <param name="path">Hierarchical path. '/' is the level seperator</param>
        /// <returns>Setting object</returns>
        public ISettings GetSubGroup(string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                // An empty path means the current group.
                return this;
            }

            int dex = path.IndexOf('/');

            if (dex < 0)
            {
                // Each call builds a new wrapper; groups are never cached, but their stored values
                // persist.
                return new ApplicationDataSettings(_container, path);
            }

            // Splits at the first '/', so "a/b/c" opens "a" and then resolves "b/c" inside it.
            string containerName = path.Substring(0, dex);
            string subPath = path.Substring(dex + 1);

            // A trailing '/' leaves an empty remainder, which returns the last group opened.
            return new ApplicationDataSettings(_container, containerName).GetSubGroup(subPath);
        }

        /// <summary>
        /// Get a parameter
        /// </summary>
        /// <param name="name">Parameter name</param>
        /// <returns>Parameter value</returns>
        public string Get(string name)
        {
            object value;

            if (_container.Values.TryGetValue(name, out value))
            {
                // Values are expected to be strings; a stored value of another type makes this
                // cast throw.
                return (string)value;
            }

            // A missing name gives null, matching Set, which treats null as removal.
            return null;
        }

        /// <summary>
        /// Set a parameter
        /// </summary>
        /// <param name="name">Parameter name</param>
        /// <param name="value">Parameter value</param>
        public void Set(string name, string value)
        {
            // Storing null means deletion, so a null value never lands in the container.
            if (value == null)
            {
                _container.Values.Remove(name);
            }
            else
            {
                _container.Values[name] = value;
            }
        }
        #endregion
    }
}
