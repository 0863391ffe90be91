/*
 * Extends the base context with typed accessors for the framework tables and the hooks that fill
 * the sync queue. Public entry points delegate to protected virtual methods so a derived context
 * can extend them. InsertTransitions receives the tracked rows of a submit and writes one
 * Transition. It then writes a TransitionRow with its TransitionRowField values for each row and
 * queued call, parent first so its generated id can be stored in the children.
 */
namespace WelriVio.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using WelriVio.Data.Sync;
    using WelriVio.Data.Transitions;
    using WelriVio.Database;
    using WelriVio.Utility;

    /// <summary>
    /// The context with the framework's own tables: database info, the server's custom metadata and
    /// the sync bookkeeping. SubmitChanges(true) records every change of a remote row, and every
    /// queued server call, as transition rows that the sync sends to the server in order.
    /// </summary>
    public class DataContext : DataContextBase
    {
        public DataContext(DbInternal db)
            : base(db)
        {
        }

        #region Tables

        public Table<DatabaseInfo> DatabaseInfos
        {
            get { return GetTable<DatabaseInfo>(); }
        }

        public Table<CustomField> CustomFields
        {
            get { return GetTable<CustomField>(); }
        }

        public Table<CustomEnumeration> CustomEnumerations
        {
            get { return GetTable<CustomEnumeration>(); }
        }

        public Table<CustomRelation> CustomRelations
        {
            get { return GetTable<CustomRelation>(); }
        }

        public Table<OpenIdData> OpenIdData
        {
            get { return GetTable<OpenIdData>(); }
        }

        public Table<TfaRegistryData> TfaRegistriesData
        {
            get { return GetTable<TfaRegistryData>(); }
        }

        /// <summary>
        /// Transitions, TransitionRows and TransitionChanges form the outgoing queue that
        /// InsertTransitions fills and ClearTransitions empties.
        /// </summary>
        public Table<Transition> Transitions
        {
            get { return GetTable<Transition>(); }
        }

        public Table<TransitionRow> TransitionRows
        {
            get { return GetTable<TransitionRow>(); }
        }

        public Table<TransitionRowField> TransitionChanges
        {
            get { return GetTable<TransitionRowField>(); }
        }

        public Table<ClientKeysMap> ClientKeysMap
        {
            get { return GetTable<ClientKeysMap>(); }
        }

        public Table<MessageInReceipt> MessageInReceipts
        {
            get { return GetTable<MessageInReceipt>(); }
        }

        #endregion

        /// <summary>
        /// Queues a server call with no projection.
        /// </summary>
        public void PerformOnSubmit(string method, IReadOnlyDictionary<string, object> args)
        {
            PerformOnSubmit(null, method, args);
        }

        /// <summary>
        /// Starts an initialization from the server: the application tables are rebuilt empty.
        /// </summary>
        public void InitializeAppTables(DbCommand command)
        {
            // Goes through the virtual hook, so a derived context can add its own steps to
            // initialization.
            OnInitializeStarted(command);
        }

        /// <summary>
        /// Drops every change not yet sent to the server.
        /// </summary>
        public void ClearTransitions(DbCommand command)
        {
            // Children are deleted first: fields, then rows, then transitions, the reverse of the
            // order InsertTransitions writes them.
            ClearTable<TransitionRowField>(command);
            ClearTable<TransitionRow>(command);
            ClearTable<Transition>(command);
        }

        /// <summary>
        /// Stores server-to-client key pairs and hands them to the mapper.
        /// </summary>
        public void RegisterClientKeys(DbCommand command, IClientKeysMapper keyMapper, params ClientKeysMap[] keys)
        {
            OnRegisterClientKeys(command, keyMapper, keys);
        }

        protected virtual void OnInitializeStarted(DbCommand command)
        {
            // By default, initialization recreates the application tables through the command
            // passed in.
            RecreateAppsTables(command);
        }

        protected virtual void OnRegisterClientKeys(DbCommand command, IClientKeysMapper keyMapper, ClientKeysMap[] keys)
        {
            // A null array throws before anything is stored.
            if (keys == null)
            {
                throw new ArgumentNullException("keys");
            }

            // The pairs are stored before the mapper learns them; with no mapper they are only
            // stored.
            CreateDbRowHandler<ClientKeysMap>(command).UpsertAll(keys, true);
            if (keyMapper != null)
            {
                keyMapper.RegisterKeys(keys);
            }
        }

        /// <summary>
        /// One transition for the submit; one transition row per changed app or remote row, in tracking
        /// order, then one per queued call. Each row's fields are the column values the server needs:
        /// every set value of an insert, the key and the changed values of an update, the key of a
        /// delete; columns that never sync are left out, those that always sync are always in.
        /// </summary>
        internal override void InsertTransitions(DbCommand command, DateTime transitionStart, IEnumerable<TrackedRow> transitionData)
        {
            var transition = new Transition { Timestamp = transitionStart };
            // Inserted first because its TransitionId is read for every row below.
            CreateDbRowHandler<Transition>(command).InsertRow(transition);

            // One handler per table is reused for all rows of this transition.
            var rowHandler = CreateDbRowHandler<TransitionRow>(command);
            var fieldHandler = CreateDbRowHandler<TransitionRowField>(command);
            foreach (var tracked in transitionData)
            {
                // Tracked rows must derive from RowBase or this cast throws InvalidCastException;
                // only RemoteRow rows carry entity set, array source and session.
                var row = (RowBase)tracked.Current;
                var remoteRow = row as RemoteRow;
                // Remote rows identify themselves through GetRowIdentifier; other rows use their
                // primary key as a key ref, which is null when FromPrimaryKey gives none.
                var transitionRow = new TransitionRow
                {
                    TransitionId = transition.TransitionId,
                    ModifiedRowId = row.RowId,
                    SyncState = SyncState.Unsent,
                    ProjectionName = tracked.ProjectionName,
                    TableName = tracked.Table.TableName,
                    EntitySetName = remoteRow?.EntitySetName,
                    ArraySource = remoteRow?.ArraySourceName,
                    TransactionGroup = tracked.Table.GetTransactionGroup(row),
                    Operation = tracked.Action.ToOperationType(),
                    PrimaryKeyString = remoteRow != null ? remoteRow.GetRowIdentifier(Model) : ObjPrimaryKey.FromPrimaryKey(Model, row)?.ToKeyRef(),
                    SessionId = remoteRow?.SessionId,
                };
                // Each field is the column name, the current value and the type name with
                // nullability removed; for example, an int? column gives Int32.
                var fields = TransitionMembers(tracked)
                    .Select(x => Tuple.Create(x.ColumnName, x.GetValue(row), TypeHelper.GetNonNullableType(x.ColumnType).Name));
                InsertTransitionRow(rowHandler, fieldHandler, transitionRow, fields);
            }

            // Queued calls follow all row changes of the submit and get no modified row id.
            foreach (var performance in Performances)
            {
                var transitionRow = new TransitionRow
                {
                    TransitionId = transition.TransitionId,
                    SyncState = SyncState.Unsent,
                    ProjectionName = performance.ProjectionName,
                    TableName = performance.Method,
                    EntitySetName = performance.EntitySetName,
                    ArraySource = performance.ArraySourceName,
                    TransactionGroup = performance.TransactionGroup,
                    Operation = OperationType.Perform,
                    PrimaryKeyString = performance.PrimaryKeyString,
                    SessionId = performance.SessionId,
                };
                // Null arguments give a Perform row with no fields.
                var fields = (performance.Arguments ?? new Dictionary<string, object>())
                    .Select(x => Tuple.Create(x.Key, x.Value, ArgumentType(performance, x.Key, x.Value)));
                InsertTransitionRow(rowHandler, fieldHandler, transitionRow, fields);
            }
        }

        /// <summary>
        /// Picks the columns written for a tracked row; auto-increment and never-synced members are
        /// always dropped.
        /// </summary>
        private static IEnumerable<IMetaDataMember> TransitionMembers(TrackedRow tracked)
        {
            var table = tracked.Table;
            var members = table.DataMembers.Where(x => !x.AutoIncrement && x.Sync != SyncRule.Never);
            switch (tracked.Action)
            {
                case SubmitAction.Insert:
                    // Insert: only members with a value, so a null member is left out even when
                    // its rule is Always.
                    return members.Where(x => x.GetValue(tracked.Current) != null).ToArray();
                case SubmitAction.Update:
                    // Update example: key Id, modified Name and a Status member synced Always give
                    // the fields Id, Name and Status. A null ModifiedMembers leaves just the key
                    // and the Always members.
                    var changed = new HashSet<IMetaDataMember>(table.Key(KeyChoice.Database));
                    changed.UnionWith((tracked.ModifiedMembers ?? Enumerable.Empty<ModifiedMemberInfo>()).Select(x => x.Member));
                    return members.Where(x => x.Sync == SyncRule.Always || changed.Contains(x)).ToArray();
                default:
                    // Any other action, such as a delete, sends the database key and the Always
                    // members.
                    var key = new HashSet<IMetaDataMember>(table.Key(KeyChoice.Database));
                    return members.Where(x => x.Sync == SyncRule.Always || key.Contains(x)).ToArray();
            }
        }

        /// <summary>
        /// The declared parameter type wins; otherwise the runtime type name is used, so 5L gives
        /// Int64. A null value with no declared type gets a null type.
        /// </summary>
        private static string ArgumentType(Performance performance, string name, object value)
        {
            object dataType = null;
            if (performance.ParamDataTypes != null && performance.ParamDataTypes.TryGetValue(name, out dataType) && dataType != null)
            {
                return ObjectConverter.ToString(dataType);
            }
            return value == null ? null : value.GetType().Name;
        }

        private static void InsertTransitionRow(IDbRowHandler<TransitionRow> rowHandler, IDbRowHandler<TransitionRowField> fieldHandler,
            TransitionRow transitionRow, IEnumerable<Tuple<string, object, string>> fields)
        {
            // The row is inserted before its fields because each field stores its RowId.
            rowHandler.InsertRow(transitionRow);
            foreach (var field in fields)
            {
                // Values are stored as bytes from BinarySerializerHelper, with the type name
                // beside them.
                fieldHandler.InsertRow(new TransitionRowField
                {
                    TransitionRowId = transitionRow.RowId,
                    FieldName = field.Item1,
                    NewValue = BinarySerializerHelper.ObjectToByteArray(field.Item2),
                    DataType = field.Item3,
                });
            }
        }
    }
}
