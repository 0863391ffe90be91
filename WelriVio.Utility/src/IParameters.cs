using System.Xml.Serialization;

namespace WelriVio.Utility
{
    /// <summary>
    /// Provides basic access to the settings stored in a file.  This file is always read-only.
    /// </summary>
    public interface IParameters
    {

        /// <summary>
        /// Get a group of settings
        /// </summary>
        /// <param name="path">The group name whose settings to retrieve</param>
        /// <returns>Group whose settings were organised under the given group name</returns>
        IParameters GetSubGroup(string path);

        /// <summary>
        /// Get the string value from this group corresponding to the key
        /// </summary>
        /// <param name="name">The setting's key</param>
        /// <returns>The setting's value</returns>
        string Get(string name);
    }
}
