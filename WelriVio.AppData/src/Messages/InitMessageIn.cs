/*
 * Applies server initialization messages to the local database's single initialization status
 * record. OnExecute reads the stored status first, then, depending on the message type, resets the
 * app tables and reloads cached keys, moves the status forward, or maps a metadata refresh onto a
 * new status. Every status change goes through SetInitializationStatus, which writes the first
 * DatabaseInfos row and submits at once. The code treats InitializeStatus as ordered, so values
 * below Initialized count as not yet initialized. GetInitializationError lets callers pull the
 * error text out of a failed-init message.
 */
using System;
using System.Linq;
using WelriVio.AppData.KeyMapping;
using WelriVio.AppData.Model;
using WelriVio.Data;
using WelriVio.Data.Sync;
using WelriVio.Data.Transitions;
using WelriVio.Database;
using WelriVio.Utility;
using Newtonsoft.Json.Linq;
using MessageType = WelriVio.Data.Sync.MessageType;
using IClientKeysMapper = WelriVio.AppData.KeyMapping.IClientKeysMapper;

namespace WelriVio.AppData.Messages
{
    public sealed class InitMessageIn : MessageIn
    {
        public InitMessageIn(MessageType messageType)
            : base(messageType)
        {
        }

        protected override void OnExecute(FwDataContext ctx, DbCommand command, IClientKeysMapper clientKeysMapper, ILogger logger, DataChangeSet dataChangeSet, TransitionRow transitionRow, bool isInitializing)
        {
            // The status is captured before any change, so INITREQUIRED and METADATA_REFRESHED
            // decide on the value as it was when the message arrived; First expects the
            // DatabaseInfos table to hold at least one row.
            var initStatus = ctx.DatabaseInfos.Select(x => x.InitializeStatus).First();

            switch (MessageType)
            {
                // Server created new environment
                case MessageType.INITSTARTED:
                    // The tables are reset and the caches reloaded before InProgressSystem is
                    // written, so the status write is the last step of this case.
                    InitializeDatabase(ctx, command, clientKeysMapper);
                    SetInitializationStatus(ctx, InitializeStatus.InProgressSystem);
                    break;

                // Server initiated new environment, but before initial logical units are synchronized
                case MessageType.INITDATA:
                    SetInitializationStatus(ctx, InitializeStatus.InProgressData);
                    break;

                // Server created new environment fully initialized
                case MessageType.INITENDED:
                    SetInitializationStatus(ctx, InitializeStatus.Initialized);
                    break;

                // Metadata is refreshed in base tables
                case MessageType.METADATA_REFRESHED:
                    PrepareForMetadataRefresh(ctx, initStatus);
                    break;

                // Server API failed with unknown exception
                case MessageType.INITFAILED:

                    // Client have to clean up
                    InitializeDatabase(ctx, command, clientKeysMapper);

                    // The cleanup is the same reset that INITSTARTED does; only the recorded
                    // status differs.
                    SetInitializationStatus(ctx, InitializeStatus.Failed);
                    break;

                case MessageType.INITREQUIRED:
                    // Before initialization completes, pending client transitions are dropped and
                    // a full init is requested; once initialized, the local data is kept and the
                    // status only records that an init is wanted.
                    if (initStatus < InitializeStatus.Initialized)
                    {
                        ctx.ClearTransitions(command);
                        SetInitializationStatus(ctx, InitializeStatus.Required);
                    }
                    else
                    {
                        SetInitializationStatus(ctx, InitializeStatus.Initialized_WithInitRequired);
                    }
                    break;
            }
        }

        /// <summary>
        /// Loads the first DatabaseInfos row, attaches it so the context tracks the assignment, and
        /// submits immediately, so each call persists its status on its own.
        /// </summary>
        private void SetInitializationStatus(FwDataContext ctx, InitializeStatus status)
        {
            var info = ctx.DatabaseInfos.First();
            ctx.DatabaseInfos.Attach(info);
            info.InitializeStatus = status;
            ctx.SubmitChanges(false);
        }

        /// <summary>
        /// Resets the app tables through the given command. It then clears QueryCache so no query
        /// result from before the reset is reused, and finally refills the key mapper from the
        /// ClientKeysMap table. A null mapper skips the reload.
        /// </summary>
        private void InitializeDatabase(
            FwDataContext ctx, DbCommand command, IClientKeysMapper clientKeysMapper)
        {
            ctx.InitializeAppTables(command);

            // Need to reload base entities from scratch.
            QueryCache.Clear();

            // Reload ClientKeysMapping into memory
            if (clientKeysMapper != null)
            {
                clientKeysMapper.Load(ctx.Model, ctx.ClientKeysMap.ToArray());
            }
        }

        /// <summary>
        /// Because of Conditional("DEBUG"), calls to this method, including evaluation of their
        /// arguments, are dropped from builds without DEBUG.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void AssertNoChanges(FwDataContext ctx)
        {
            ctx.GetChangeSet();
        }

        /// <summary>
        /// For a "Projection" refresh, an initialized status becomes Initialized_WithInitRequired
        /// and UpdateMetadata_AfterMessagesSent becomes Required_AfterMessagesSent.
        /// Required_AfterMessagesSent stays as it is, and any other status becomes Required. Any
        /// other refresh type, including the empty string, takes the else branch.
        /// </summary>
        private void PrepareForMetadataRefresh(FwDataContext ctx, InitializeStatus status)
        {
            if (GetMetadataRefreshType() == "Projection")
            {
                if (status >= InitializeStatus.Initialized)
                {
                    SetInitializationStatus(ctx, InitializeStatus.Initialized_WithInitRequired);
                }
                else if (status == InitializeStatus.UpdateMetadata_AfterMessagesSent)
                {
                    SetInitializationStatus(ctx, InitializeStatus.Required_AfterMessagesSent);
                }
                else if (status != InitializeStatus.Required_AfterMessagesSent)
                {
                    SetInitializationStatus(ctx, InitializeStatus.Required);
                }
            }
            else
            {
                // When the Init_ended normal message is received from the server after metadata has been refreshed
                // Init_required must be sent regardless of the state of initialization in the client
                // Client will then clean the entire database and synchronize with the server again
                if (status >= InitializeStatus.Initialized)
                {
                    // Initialized_WithInitRequired is left alone because an init request already
                    // covers the refresh.
                    if (status != InitializeStatus.Initialized_WithInitRequired)
                    {
                        SetInitializationStatus(ctx, InitializeStatus.Initialized_WithMetaRefreshRequired);
                    }
                }
                else if ((status > InitializeStatus.Required) && (status <= InitializeStatus.Initialized))
                {
                    SetInitializationStatus(ctx, InitializeStatus.Required);
                }
            }
        }
        
        /// <summary>
        /// Reads the MetadataRefreshed property from the message data, but only for
        /// METADATA_REFRESHED messages; other types, and messages with no data, yield an empty
        /// string.
        /// </summary>
        private string GetMetadataRefreshType()
        {
            // Init_ended will not have any response data, hence cannot read the data json for Init_ended.
            if (MessageType == MessageType.METADATA_REFRESHED)
            {
                JObject initEndedJson = ReadDataAsJson();
                if (initEndedJson != null)
                {
                    return initEndedJson["MetadataRefreshed"].ToString();
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns null for every type other than INITFAILED. It first reads InitializationEnded
        /// from the JSON data. If reading the data throws, it falls back to the raw text, which
        /// must be wrapped exactly as keyStart…keyEnd; the key there is lowercase.
        /// </summary>
        public string GetInitializationError()
        {
            if (MessageType != MessageType.INITFAILED)
            {
                return null;
            }

            try
            {
                // response : data: "{"InitializationEnded":"E"}"
                JObject initEndedJson = ReadDataAsJson();
                if (initEndedJson != null)
                {
                    return initEndedJson["InitializationEnded"].ToString();
                }
            }
            catch
            {
                // The message data may be sent as plain text instead of JSON
                const string keyStart = "{\"initialization_ended\":\"";
                const string keyEnd = "\"}";

                string text = MessageData;
                // Replace removes every occurrence, not only the ends:
                // {"initialization_ended":"E"} becomes E.
                if ((text != null) && text.StartsWith(keyStart) && text.EndsWith(keyEnd))
                {
                    text = text.Replace(keyStart, string.Empty);
                    text = text.Replace(keyEnd, string.Empty);

                    return text;
                }
            }

            return null;
        }
    }
}
