using WelriVio.AppData.Messages;
using WelriVio.Data;
using WelriVio.Database;
using ClientKeysMap = WelriVio.Data.Transitions.ClientKeysMap;

namespace WelriVio.AppData.KeyMapping
{
    /// <summary>
    /// Replaces the server's keys of rows the device created itself with the client keys it holds
    /// for them.
    /// </summary>
    public interface IClientKeysMapper
    {
        void Load(IMetaModel metaModel, ClientKeysMap[] keys);

        MessageTableData MapServerToClientKeys(MessageTableData data);

        void MapServerToClientKeys(RemoteRow row);

        void RegisterKeys(params ClientKeysMap[] keys);

        void UnregisterKeys(params ClientKeysMap[] keys);
    }
}
