/*
 * Rewrites incoming row data so that server key values are replaced by the client keys registered
 * for them. RegisterKeys parses ClientKeysMap entries against the meta model and fills a
 * server-to-client dictionary, and UnregisterKeys removes entries from it. MapKeys looks up the
 * row's own primary key and each relation's key in that dictionary. All three methods share that
 * single dictionary.
 */
using System;
using System.Collections.Generic;
using WelriVio.Data.Sync;
using WelriVio.Database;
using WelriVio.Utility;

namespace WelriVio.Data.Transitions
{
    public class ClientKeysMapper : IClientKeysMapper
    {
        private readonly LockedDictionary<ObjPrimaryKey, ObjPrimaryKey> _serverToClientKeyMap;
        private readonly ILogger _logger;
        private readonly IMetaModel _metaModel;

        public ClientKeysMapper(IMetaModel metaModel, ILogger logger)
        {
            _metaModel = metaModel;
            _logger = logger;
            _serverToClientKeyMap = new LockedDictionary<ObjPrimaryKey, ObjPrimaryKey>();
        }

        /// <summary>
        /// Returns the same instance when nothing is registered, the table is unknown, or no key
        /// matched. Otherwise it builds a new MessageTableData over a copied dictionary, so the
        /// input row is left unchanged.
        /// </summary>
        public MessageTableData MapKeys(MessageTableData data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            // An empty map cannot change anything, so the meta model lookup is skipped.
            if (_serverToClientKeyMap.Count == 0)
                return data;

            var mappingtable = _metaModel.GetTableFromServerName(data.TableName);
            if (mappingtable != null)
            {
                IDictionary<IMetaDataMember, object> replaceData = null;

                // A failure while building or looking up keys is logged as critical and not
                // rethrown. Replacements collected before the failure are still applied below.
                try
                {
                    var key = ObjPrimaryKey.FromPrimaryKey(mappingtable, data.RowData.Data);
                    if (key != null && _serverToClientKeyMap.TryGetValue(key, out var clientKey))
                    {
                        clientKey.ExtractValues(ref replaceData);
                    }

                    var relations = _metaModel.GetRelations(mappingtable);
                    // Relations are checked even after the row's own key matched, so primary and
                    // referencing key columns can both be replaced in one pass.
                    foreach (var relation in relations)
                    {
                        var relationKey = ObjPrimaryKey.FromRelation(_metaModel, relation, data.RowData.Data);
                        if (relationKey != null && _serverToClientKeyMap.TryGetValue(relationKey, out var relationClientKey))
                        {
                            relationClientKey.ExtractValues(relation, ref replaceData);
                        }
                    }
                }
                catch (Exception err)
                {
                    _logger.HandleException(ExceptionType.Critical, err);
                }

                if (replaceData != null)
                {
                    var newMessageTableData = new MessageTableData();
                    newMessageTableData.TableName = data.TableName;
                    newMessageTableData.RowData = new MessageRowData();
                    var dic = new Dictionary<string, object>();
                    foreach (var pair in data.RowData.Data)
                    {
                        dic.Add(pair.Key, pair.Value);
                    }
                    // Replacements overwrite the copied values by column name. For example, a row
                    // {id: 900, name: x} whose id maps to 17 becomes {id: 17, name: x}.
                    foreach (var pair in replaceData)
                    {
                        dic[pair.Key.ColumnName] = pair.Value;
                    }
                    newMessageTableData.RowData.Data = dic;
                    return newMessageTableData;
                }
            }
            return data;
        }

        /// <summary>
        /// Entries whose table the meta model does not know, or whose keys do not parse, are
        /// skipped without error. A server key registered twice keeps the later client key.
        /// </summary>
        public void RegisterKeys(params ClientKeysMap[] keys)
        {
            if (keys == null)
                throw new ArgumentNullException(nameof(keys));

            foreach(var keyPair in keys)
            {
                var mappingtable = _metaModel.GetTableFromServerName(keyPair.TableName);
                if (mappingtable != null)
                {
                    var serverKey = ObjPrimaryKey.FromKeySeparatedValues(mappingtable, keyPair.ServerKeys);
                    var clientKey = ObjPrimaryKey.FromKeySeparatedValues(mappingtable, keyPair.ClientKeys);
                    if (serverKey != null && clientKey != null)
                    {
                        _serverToClientKeyMap[serverKey] = clientKey;
                    }
                }
            }
        }

        /// <summary>
        /// Matching uses the server key alone, so the entry's ClientKeys is never parsed here.
        /// </summary>
        public void UnregisterKeys(params ClientKeysMap[] keys)
        {
            if (keys == null)
                throw new ArgumentNullException(nameof(keys));

            foreach (var keyPair in keys)
            {
                var mappingtable = _metaModel.GetTableFromServerName(keyPair.TableName);
                if (mappingtable != null)
                {
                    var serverKey = ObjPrimaryKey.FromKeySeparatedValues(mappingtable, keyPair.ServerKeys);
                    if (serverKey != null)
                    {
                        _serverToClientKeyMap.Remove(serverKey);
                    }
                }
            }
        }
    }
}
