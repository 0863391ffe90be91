using System.Xml.Serialization;

namespace WelriVio.Utility
{
    /// <summary>
    /// The writable form of IParameters.
    /// </summary>
    public interface ISettings : IParameters
    {
        /// <summary>
        /// Get a group of settings
        /// </summary>
        /// <param name="path">The group name whose settings to retrieve</param>
        /// <returns>Group whose settings were organised under the given group name</returns>
        new ISettings GetSubGroup(string path);

        /// <summary>
        /// Set this group name of settings with value
        /// </summary>
        /// <param name="name">The setting's key</param>
        /// <param name="value">The setting's value</param>
        void Set(string name, string value);
    }
}
