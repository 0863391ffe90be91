/*
 * Holds one loaded row of a projection with its reference rows and tracks edits to it. Every load
 * path (fetch, prepare, or a locally built row) ends in SetRow, which resets the edit tracking.
 * Assign writes attributes and records each one's value before its first edit. SaveRecordAsync
 * inserts, or updates with those attribute names, and RevertChanges restores them. Expression code
 * reads values through TryGetValue, where dotted names look into the references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WelriVio.AppData;
using WelriVio.AppData.Execution;
using WelriVio.AppData.Expressions;
using WelriVio.AppData.Formatters;
using WelriVio.Data;
using WelriVio.Metadata;
using WelriVio.UI.Observables;
using WelriVio.Utility;

namespace WelriVio.Framework.Data
{
    /// <summary>
    /// One record of a page: the row and its references as loaded through the data handler, the
    /// attributes edited since, and the insert, update or delete that stores it.
    /// </summary>
    public class RecordData : ObservableBase, IExpressionValueProvider, IStringExpressionValueProvider
    {
        private readonly ILogger _logger;
        private readonly IDataHandler _data;
        /// <summary>
        /// Attribute name to the value it had before its first edit since the last SetRow; its keys
        /// are the changed attributes sent with an update.
        /// </summary>
        private readonly Dictionary<string, object> _originalValues = new Dictionary<string, object>();
        private RemoteRow _row;
        /// <summary>
        /// Reference rows keyed by the part of a dotted name before the dot.
        /// </summary>
        private IReadOnlyDictionary<string, RemoteRow> _references;
        /// <summary>
        /// True for a prepared record not yet inserted; decides insert versus update on save.
        /// </summary>
        private bool _isNew;
        private bool _hasChanges;

        public event EventHandler DataChanged;

        public IMetadata Metadata { get; }
        public IDataHandler DataHandler => _data;
        public TaskTracker BackgroundTasks { get; } = new TaskTracker();
        public string ProjectionName { get; private set; }
        public string EntityName { get; private set; }

        public bool HasChanges
        {
            get => _hasChanges;
            private set => SetProperty(ref _hasChanges, value);
        }

        public RecordData(ILogger logger, IMetadata metadata, IDataHandler data)
        {
            _logger = logger;
            Metadata = metadata;
            _data = data;
        }

        public RecordData CreateNew() => new RecordData(_logger, Metadata, _data);

        public RemoteRow GetRemoteRow() => _row;

        public bool IsNew() => _isNew;

        /// <summary>
        /// False for a null record, a blank one, or a new unsaved one.
        /// </summary>
        public static bool HasLoadedExistingRecord(RecordData record) => record?._row != null && !record._isNew;

        public ObjPrimaryKey ToPrimaryKey()
        {
            return _row == null || Metadata?.MetaModel == null ? null : ObjPrimaryKey.FromPrimaryKey(Metadata.MetaModel, _row);
        }

        public object this[string name]
        {
            // A missing attribute and a null value both read as null.
            get => TryGetRecordValue(name, out var value) ? value : null;
            set => Assign(name, value);
        }

        public void LoadRecord(string projectionName, EntityRecord record)
        {
            ProjectionName = projectionName;
            SetRow(record?.Row, record?.References, false);
        }

        public async Task<ExecuteResult> LoadRecordAsync(EntityQuery query, bool canCreate, bool checkForSingleRecord)
        {
            try
            {
                var fetch = query.Clone();
                // Fetching two when a single record is required lets a second match be seen; two
                // matches then count as no record.
                fetch.Take = checkForSingleRecord ? 2 : 1;
                var result = await _data.GetRecordsAsync(fetch, CancellationToken.None);
                // Offline returns before anything is loaded, so the previous row stays.
                if (result.DataSourceOffline)
                {
                    return ExecuteResult.Offline;
                }

                var record = checkForSingleRecord && result.Records.Count > 1 ? null : result.Records.FirstOrDefault();
                // Example: checkForSingleRecord with two matches and canCreate gives a newly
                // prepared record; without canCreate the record is cleared to blank.
                if (record == null && canCreate)
                {
                    var source = query.DataSource;
                    return await LoadNewRecordAsync(source.ProjectionName, source.EntityName, source.EntitySetName);
                }

                LoadRecord(query.DataSource.ProjectionName, record);
                // Set after LoadRecord so the query's entity name replaces the one SetRow derived
                // from the table name, also when no record was found.
                EntityName = query.DataSource.EntityName;
                return ExecuteResult.Ok;
            }
            catch (Exception ex)
            {
                // A fetch or prepare that throws becomes a failed result instead of an exception.
                return new ExecuteResult(ex);
            }
        }

        public async Task<ExecuteResult> LoadNewRecordAsync(string projectionName, string entityName, string entitySetName)
        {
            var result = await _data.EntityPrepareAsync(projectionName, entityName, CancellationToken.None, entitySetName ?? string.Empty);
            // A failed prepare is returned as is and the current record is kept.
            if (result.Failed)
            {
                return result;
            }

            // When prepare gives no row, one is built from the metadata.
            var row = result.Value as RemoteRow ?? CreateRow(entityName);
            if (!string.IsNullOrEmpty(entitySetName))
            {
                row.EntitySetName = entitySetName;
            }

            ProjectionName = projectionName;
            // As a new record it counts as changed at once, so HasChanges is true before any edit.
            SetRow(row, null, true);
            EntityName = entityName;
            return ExecuteResult.Ok;
        }

        /// <summary>
        /// An empty record of the entity or structure that is not stored anywhere (a dialog's values).
        /// </summary>
        public void LoadEmptyRecord(string projectionName, string recordTypeName)
        {
            ProjectionName = projectionName;
            // Not marked new, so HasChanges starts false.
            SetRow(CreateRow(recordTypeName), null, false);
            EntityName = recordTypeName;
        }

        public Task<ExecuteResult> LoadBlankRecordAsync()
        {
            // With no row every read fails, Assign does nothing and SaveRecordAsync returns None.
            SetRow(null, null, false);
            return Task.FromResult(ExecuteResult.Ok);
        }

        public async Task<ExecuteResult> SaveRecordAsync()
        {
            if (_row == null)
            {
                return ExecuteResult.None;
            }

            // An update gets the names of the attributes edited since the load, taken from the
            // original-value keys.
            var result = _isNew
                ? await _data.EntityInsertAsync(ProjectionName, _row, CancellationToken.None)
                : await _data.EntityUpdateAsync(ProjectionName, _row, _originalValues.Keys.ToArray(), CancellationToken.None);
            if (!result.Failed)
            {
                // The handler's returned row replaces the local one when there is one; references
                // are kept, tracking is reset and the record is no longer new, so the next save is
                // an update.
                SetRow(result.Value as RemoteRow ?? _row, _references, false);
            }

            return result;
        }

        public async Task<ExecuteResult> DeleteRecordAsync()
        {
            // A record never stored is only cleared locally; nothing is sent to the handler.
            if (_row == null || _isNew)
            {
                SetRow(null, null, false);
                return ExecuteResult.Ok;
            }

            var result = await _data.EntityDeleteAsync(ProjectionName, _row, CancellationToken.None);
            // On failure the row stays loaded with its edits.
            if (!result.Failed)
            {
                SetRow(null, null, false);
            }

            return result;
        }

        /// <summary>
        /// Puts back the values the edited attributes had when the record was loaded.
        /// </summary>
        public void RevertChanges()
        {
            if (_row != null)
            {
                // Each edited attribute gets its first recorded value back. Example: loaded as 5,
                // set to 7 and then 9, it reverts to 5.
                foreach (var original in _originalValues)
                {
                    ((RowBase)_row)[original.Key] = original.Value;
                }
            }

            _originalValues.Clear();
            HasChanges = false;
            DataChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool TryGetRecordValue(string name, out object value)
        {
            value = null;
            if (_row == null || string.IsNullOrEmpty(name))
            {
                return false;
            }

            // Only the first dot splits: "Customer.Name" reads attribute Name of reference
            // Customer, and "A.B.C" reads attribute "B.C" of reference A.
            var dot = name.IndexOf('.');
            if (dot < 0)
            {
                value = ((RowBase)_row)[name];
                return true;
            }

            RemoteRow refRow = null;
            if (_references == null || !_references.TryGetValue(name.Substring(0, dot), out refRow))
            {
                return false;
            }

            // A reference that is present but null gives true with a null value; an unknown
            // reference gives false.
            value = refRow == null ? null : ((RowBase)refRow)[name.Substring(dot + 1)];
            return true;
        }

        /// <summary>
        /// "${Attribute}" gives the attribute's value, a text with ${...} parts gives the text with
        /// them filled in, and anything else is the value itself.
        /// </summary>
        public object ReadParamValue(string value)
        {
            if (value == null)
            {
                return null;
            }

            // A single placeholder filling the whole text returns the value itself, not its text:
            // for "${Qty}" (6 characters) the substring from 2 of length 3 is "Qty". Searching
            // from index 2 sends texts with a second placeholder to interpolation.
            if (value.StartsWith("${") && value.EndsWith("}") && value.IndexOf("${", 2) < 0)
            {
                // A failed lookup leaves the result null.
                TryGetValue(value.Substring(2, value.Length - 3), out var result);
                return result;
            }

            if (value.Contains("${"))
            {
                return InterpolateString(value);
            }

            return value;
        }

        public string InterpolateString(string value)
        {
            // Uses the resolver's expression runner when a resolver is set up and has one, else a
            // new runner.
            var runner = Resolver.Handler != null && Resolver.TryResolve<IExpressionRunner>(out var r) ? r : new ExpressionRunner(_logger);
            return runner.InterpolateString(value, this);
        }

        public bool TryGetValue(string propertyName, out object value)
        {
            // The prefix is matched without regard to case: "Record.Qty" reads Qty.
            if (propertyName != null && propertyName.StartsWith("record.", StringComparison.OrdinalIgnoreCase))
            {
                propertyName = propertyName.Substring("record.".Length);
            }

            return TryGetRecordValue(propertyName, out value);
        }

        public bool TryGetFormattedValue(string propertyName, out string value)
        {
            value = null;
            if (!TryGetValue(propertyName, out var raw))
            {
                return false;
            }

            value = AttributeFormatter.FormatValue(raw);
            return true;
        }

        public bool TryCallMethod(string methodName, object[] args, out object result)
        {
            // No methods are offered to expressions.
            result = null;
            return false;
        }

        public bool Assign(string name, object value)
        {
            if (_row == null || string.IsNullOrEmpty(name))
            {
                return false;
            }

            if (name.StartsWith("record.", StringComparison.OrdinalIgnoreCase))
            {
                name = name.Substring("record.".Length);
            }

            var row = (RowBase)_row;
            var old = row[name];
            // Writing the current value returns true without marking a change or raising
            // DataChanged.
            if (Equals(old, value))
            {
                return true;
            }

            // Only the value before the first edit is kept, so later edits of the same attribute
            // do not overwrite it.
            if (!_originalValues.ContainsKey(name))
            {
                _originalValues[name] = old;
            }

            row[name] = value;
            HasChanges = true;
            DataChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }

        private void SetRow(RemoteRow row, IReadOnlyDictionary<string, RemoteRow> references, bool isNew)
        {
            _row = row;
            _references = references;
            _isNew = isNew;
            if (row != null)
            {
                // A null row keeps the previous EntityName.
                EntityName = RemoteNaming.ToEntityName(row.TableName);
            }

            _originalValues.Clear();
            // Loading clears all edit tracking; only a new record starts as changed.
            HasChanges = isNew;
            OnPropertyChanged(nameof(EntityName));
            DataChanged?.Invoke(this, EventArgs.Empty);
        }

        private RemoteRow CreateRow(string entityName)
        {
            var table = Metadata.GetTableForEntityName(entityName);
            // The metadata's row type is used only when it derives from RemoteRow and has a
            // parameterless constructor; otherwise a plain RemoteRow gets the table's name, or a
            // name derived from the entity name when the entity has no table.
            if (table?.RowType != null && typeof(RemoteRow).IsAssignableFrom(table.RowType) && table.RowType.GetConstructor(Type.EmptyTypes) != null)
            {
                return (RemoteRow)Activator.CreateInstance(table.RowType);
            }

            return new RemoteRow(table?.TableName ?? RemoteNaming.ToTableName(entityName));
        }
    }
}
