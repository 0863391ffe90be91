/*
 * Rewrites key values arriving from the server into their client counterparts, using server and
 * client key pairs registered per table. Load must run first: it stores the meta model, clears
 * both maps and registers any initial pairs, and every other public method throws
 * InvalidOperationException until it has run. Mapping reads a row's primary key and each
 * relation's foreign key through a member accessor, looks each one up in the server-to-client map,
 * and collects the client values to write back. Rows of the fnd$media_library table use a separate
 * map of raw ID strings, applied as a final step.
 */
using WelriVio.AppData.Messages;
using WelriVio.AppData.Model;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Utility;
using System;
using System.Collections.Generic;
using ClientKeysMap = WelriVio.Data.Transitions.ClientKeysMap;

namespace WelriVio.AppData.KeyMapping
{
    public sealed class ClientKeysMapper : IClientKeysMapper
    {
        private readonly ILogger _logger;

        /// <summary>
        /// Maps server primary keys to client primary keys for every table except the media
        /// library; it is replaced on each Load and edited by RegisterKeys and UnregisterKeys.
        /// </summary>
        private readonly LockedDictionary<ObjPrimaryKey, ObjPrimaryKey> _serverToClientKeyMap;
        /// <summary>
        /// Maps raw server ID strings to client ID strings for media library rows; only Load clears
        /// it, and UnregisterKeys never removes from it.
        /// </summary>
        private readonly LockedDictionary<string, string> _serverToClientMediaLibId;

        private IMetaModel _metaModel;
        /// <summary>
        /// The LibraryId member of the media library table, looked up on first use and cached until
        /// the next Load.
        /// </summary>
        private IMetaDataMember _mediaLibraryId;

        public ClientKeysMapper(ILogger logger)
        {
            _logger = logger;
            _serverToClientKeyMap = new LockedDictionary<ObjPrimaryKey, ObjPrimaryKey>();
            _serverToClientMediaLibId = new LockedDictionary<string, string>();
        }

        public void Load(IMetaModel metaModel, ClientKeysMap[] keys)
        {
            _metaModel = metaModel;

            // Clearing before registering means a second Load replaces the earlier mappings
            // instead of adding to them, and the cached member is dropped so it is looked up again
            // against the new model.
            _serverToClientKeyMap.Clear();
            _serverToClientMediaLibId.Clear();
            _mediaLibraryId = null;

            // The model is stored before RegisterKeys runs because RegisterKeys throws while it is
            // null; a null keys array just leaves both maps empty.
            if (keys != null)
            {
                RegisterKeys(keys);
            }
        }

        public MessageTableData MapServerToClientKeys(MessageTableData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            if (_metaModel == null)
            {
                throw new InvalidOperationException("ClientKeysMapper has not yet loaded");
            }

            // With no registered primary-key pairs the input is returned as is, which also skips
            // the media library step even when media library IDs were registered.
            if (_serverToClientKeyMap.Count == 0 || _metaModel == null)
            {
                return data;
            }

            // Message table names are server names and are converted before the model lookup; an
            // unknown table leaves the data unchanged.
            IMetaTable table = _metaModel.GetTable(MessageUtils.ServerTableNameToClientTableName(data.TableName));
            if (table != null)
            {
                DictionaryMemberAccessor memberAccessor = new DictionaryMemberAccessor(data.RowData.ColumnData);
                IDictionary<IMetaDataMember, object> alteredValues = ExtractClientKeys(table, memberAccessor);
                // When there are changes, a new message is built from a copy of every column, with
                // the changed columns overwritten by column name, so the caller's original data is
                // never modified.
                if (alteredValues != null)
                {
                    MessageTableData alteredData = new MessageTableData();
                    alteredData.TableName = data.TableName;
                    alteredData.RowData = new MessageRowData();

                    Dictionary<string, object> alteredColumns = new Dictionary<string, object>();

                    foreach (KeyValuePair<string, object> entry in data.RowData.ColumnData)
                    {
                        alteredColumns.Add(entry.Key, entry.Value);
                    }

                    foreach (KeyValuePair<IMetaDataMember, object> entry in alteredValues)
                    {
                        alteredColumns[entry.Key.ColumnName] = entry.Value;
                    }

                    alteredData.RowData.ColumnData = alteredColumns;

                    return alteredData;
                }
            }

            return data;
        }

        public void MapServerToClientKeys(RemoteRow row)
        {
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            if (_metaModel == null)
            {
                throw new InvalidOperationException("ClientKeysMapper has not yet loaded");
            }

            if (_serverToClientKeyMap.Count == 0 || _metaModel == null)
            {
                return;
            }

            // Unlike the message overload, this one uses the row's table name without conversion
            // and writes the changes straight into the row.
            IMetaTable table = _metaModel.GetTable(row.TableName);

            if (table != null)
            {
                RowMemberAccessor memberAccessor = new RowMemberAccessor(table, row);

                IDictionary<IMetaDataMember, object> alteredValues = ExtractClientKeys(table, memberAccessor);

                if (alteredValues != null)
                {
                    foreach (KeyValuePair<IMetaDataMember, object> entry in alteredValues)
                    {
                        entry.Key.SetValue(row, entry.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when no key matched; otherwise it returns the client values per member. It
        /// checks the primary key first, then the foreign key of each relation on the table, then
        /// the media library ID. An exception from any step is logged and stops the remaining
        /// steps, and whatever was gathered so far is still returned.
        /// </summary>
        private IDictionary<IMetaDataMember, object> ExtractClientKeys(IMetaTable table, IMemberAccessor memberAccessor)
        {
            IDictionary<IMetaDataMember, object> values = null;

            try
            {
                ObjPrimaryKey tableKey = ObjPrimaryKey.FromPrimaryKey(table, memberAccessor);
                ObjPrimaryKey alteredKey;
                if (tableKey != null && _serverToClientKeyMap.TryGetValue(tableKey, out alteredKey))
                {
                    alteredKey.ExtractValues(ref values);
                }

                IEnumerable<IMetaRelation> relations = _metaModel.GetRelations(table);
                foreach (IMetaRelation relation in relations)
                {
                    ObjPrimaryKey foreignKey = ObjPrimaryKey.FromRelation(_metaModel, relation, memberAccessor);
                    if (foreignKey != null && _serverToClientKeyMap.TryGetValue(foreignKey, out alteredKey))
                    {
                        alteredKey.ExtractValues(relation, ref values);
                    }
                }

                if (table.TableName == "fnd$media_library")
                {
                    MediaLibraryHack_FixKey(table, memberAccessor, ref values);
                }
            }
            catch (Exception ex)
            {
                _logger.HandleException(ExceptionType.CAUGHT, ex);
            }

            return values;
        }

        /// <summary>
        /// Each pair is resolved against its client table. Pairs for unknown tables are skipped,
        /// pairs whose keys cannot be parsed are dropped, and a repeated server key overwrites the
        /// earlier client key.
        /// </summary>
        public void RegisterKeys(params ClientKeysMap[] keys)
        {
            if (keys == null)
            {
                throw new ArgumentNullException("keys");
            }

            if (_metaModel == null)
            {
                throw new InvalidOperationException("ClientKeysMapper has not yet loaded");
            }


            foreach (ClientKeysMap map in keys)
            {
                string tableName = MessageUtils.ServerTableNameToClientTableName(map.TableName);
                IMetaTable table = _metaModel.GetTable(tableName);
                if (table == null)
                {
                    continue;
                }

                // HACK: MEDIA_LIBRARY primary key ID value semantics changed between 9.0 SP1 and 10
                if (table.TableName == "fnd$media_library")
                {
                    // Media library pairs skip key parsing and are stored as raw strings in the
                    // separate map.
                    MediaLibraryHack_RegisterLibraryId(map.ServerKeys, map.ClientKeys);
                    continue;
                }

                ObjPrimaryKey serverKey = ObjPrimaryKey.FromKeySeparatedValues(table, map.ServerKeys);
                ObjPrimaryKey clientKey = ObjPrimaryKey.FromKeySeparatedValues(table, map.ClientKeys);
                if (serverKey != null && clientKey != null)
                {
                    _serverToClientKeyMap[serverKey] = clientKey;
                }
            }
        }

        public void UnregisterKeys(params ClientKeysMap[] keys)
        {
            if (keys == null)
            {
                throw new ArgumentNullException("keys");
            }

            if (_metaModel == null)
            {
                throw new InvalidOperationException("ClientKeysMapper has not yet loaded");
            }

            foreach (ClientKeysMap map in keys)
            {
                string tableName = MessageUtils.ServerTableNameToClientTableName(map.TableName);
                IMetaTable table = _metaModel.GetTable(tableName);
                if (table == null)
                {
                    continue;
                }

                // Only the server key is parsed here; media library pairs never match because they
                // were never stored in this map.
                ObjPrimaryKey serverKey = ObjPrimaryKey.FromKeySeparatedValues(table, map.ServerKeys);
                if (serverKey != null)
                {
                    _serverToClientKeyMap.Remove(serverKey);
                }
            }
        }


        /// <summary>
        /// Adds the client LibraryId when the row's LibraryId, converted to a string, matches a
        /// registered raw server ID, and creates the dictionary if no earlier step did. Errors are
        /// logged and not rethrown.
        /// </summary>
        private void MediaLibraryHack_FixKey(IMetaTable table, IMemberAccessor memberAccessor, ref IDictionary<IMetaDataMember, object> alteredValues)
        {
            try
            {
                if (_serverToClientMediaLibId.Count == 0)
                {
                    return;
                }

                if (_mediaLibraryId == null)
                {
                    // The member is taken from the first table passed in and reused on later calls
                    // until Load resets it.
                    _mediaLibraryId = table.FindMemberByPropertyName("LibraryId");
                }

                object value;
                if (memberAccessor.TryGetValue(_mediaLibraryId, out value) && value != null)
                {
                    string serverKey = (string)_mediaLibraryId.ConvertValue(value);
                    string clientKey;
                    if (_serverToClientMediaLibId.TryGetValue(serverKey, out clientKey))
                    {
                        if (alteredValues == null)
                        {
                            alteredValues = new Dictionary<IMetaDataMember, object>();
                        }
                        alteredValues[_mediaLibraryId] = clientKey;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.HandleException(ExceptionType.CAUGHT, ex);

                // IGNORE: This is an extremly niche use-case and
                //  not worth throwing UI exceptions over
            }
        }

        /// <summary>
        /// A later registration of the same server ID replaces the earlier client ID.
        /// </summary>
        private void MediaLibraryHack_RegisterLibraryId(string serverKey, string clientKey)
        {
            try
            {
                _serverToClientMediaLibId[serverKey] = clientKey;
            }
            catch (Exception ex)
            {
                _logger.HandleException(ExceptionType.CAUGHT, ex);

                // IGNORE: This is an extremly niche use-case and
                //  not worth throwing UI exceptions over
            }
        }
    }
}
