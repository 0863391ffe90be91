using WelriVio.AppData.KeyMapping;
using WelriVio.AppData.Model;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Metadata;
using WelriVio.Utility;
using System.Collections.Generic;
using Transitions = WelriVio.Data.Transitions;
using MessageType = WelriVio.Data.Sync.MessageType;
using ClientKeysMap = WelriVio.Data.Transitions.ClientKeysMap;

namespace WelriVio.AppData.Messages
{
    /// <summary>
    /// Class for message PRIMARY_KEY_UPDATE
    /// This is only sent by the server as a response to an IDENTITY or SEQUENCE insert message
    /// sent from the client in case the generated Primary key was changed on the server side
    /// due to a conflict during insert to tables replicated to other databases
    /// </summary>
    internal sealed class PrimaryKeyUpdateMessageIn : MessageIn
    {
        #region Decl Section
        /// <summary>
        /// Col names for ClientKeysMap
        /// </summary>
        private const string ClientKeysMap_TableName = "table_name";
        /// <summary>
        /// The three column names are compared against names produced by RemoteNaming.ToColumnName,
        /// so they must match its output, not the raw JSON property names.
        /// </summary>
        private const string ClientKeysMap_ClientKeys = "client_keys";
        private const string ClientKeysMap_ServerKeys = "server_keys";
        #endregion

        #region Constructors

        /// <summary>
        /// Sets the message type.
        /// </summary>
        public PrimaryKeyUpdateMessageIn() : base(MessageType.PRIMARY_KEY_UPDATE)
        {
        }
        #endregion

        /// <summary>
        /// Executes any operation resulting in the processing of one server message of this instance's type.
        /// </summary>
        /// <param Name="ctx">FW Data Context</param>
        /// <param Name="command">Database Command</param>
        /// <param Name="clientKeysMapper">Client Key mapper</param>
        /// <param Name="logger">Logger</param>
        /// <param Name="dataChangeSet">DataChangeSet to use</param>
        /// <param Name="transitionRow">Transition row which caused the operation execution</param>
        /// <param Name="isInitializing">If we are initializing this client</param>
        protected override void OnExecute(FwDataContext ctx, DbCommand command,
                                          IClientKeysMapper clientKeysMapper, ILogger logger,
                                          DataChangeSet dataChangeSet, Transitions.TransitionRow transitionRow,
                                          bool isInitializing)
        {
            // A null payload makes the message a no-op; nothing is stored and no keys are
            // registered.
            var data = ReadDataAsJson();
            if (data != null)
            {
                var colData = new Dictionary<string, object>();
                foreach (var column in data)
                {
                    // Every value is stored as its JSON text, so the string casts below cannot
                    // fail on type; a missing column instead throws KeyNotFoundException.
                    colData[RemoteNaming.ToColumnName(column.Key)] = column.Value.ToString();
                }

                // Map server keys to client keys
                var row = new ClientKeysMap { TableName = (string)colData[ClientKeysMap_TableName], ClientKeys = (string)colData[ClientKeysMap_ClientKeys], ServerKeys = (string)colData[ClientKeysMap_ServerKeys] };
                // Upsert rather than insert, so a repeated update for the same keys overwrites the
                // stored mapping instead of adding a duplicate.
                ctx.CreateDbRowHandler<ClientKeysMap>(command).UpsertRow(row);

                // The mapper is optional; without it the mapping only reaches the database and
                // in-memory lookups pick it up later.
                clientKeysMapper?.RegisterKeys(new[] { row });
            }
        }
    }
}
