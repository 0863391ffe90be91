using WelriVio.Data.Sync;

namespace WelriVio.Data.Transitions
{
    /// <summary>
    /// Detects client keys replacments before a row data to send to server.
    /// </summary>
    /// <remarks>Is used in DOR process.</remarks>
    public interface IClientKeysMapper
    {
        /// <summary>
        /// If the new data includes a key that is previously registered, replaces server keys by client keys.
        /// </summary>
        /// <param name="data"></param>
        /// <returns>Same as data if there are no changes.</returns>
        MessageTableData MapKeys(MessageTableData data);

        /// <summary>
        /// Registers ClientKeysMaps to replace later.
        /// </summary>
        /// <param name="keys"></param>
        void RegisterKeys(params ClientKeysMap[] keys);
        /// <summary>
        /// Unregisters ClientKeysMaps.
        /// </summary>
        /// <param name="keys"></param>
        void UnregisterKeys(params ClientKeysMap[] keys);
    }
}
