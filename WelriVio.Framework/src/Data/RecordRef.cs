/*
 * Tracks one related record, reached through a named reference on a parent RecordData, and exposes
 * it as the observable Row. When the parent's data changes, or updates resume after a pause,
 * UpdateRow resolves the reference metadata and builds a key from the parent's mapped values. If
 * that key differs from the last loaded one, UpdateRow queues an asynchronous fetch through
 * _loader and adds the task to the parent's background tasks. The public LoadRecord accepts an
 * already fetched row and records its key as loaded, so no fetch follows for that key.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using WelriVio.AppData;
using WelriVio.Data;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.UI.Observables;
using WelriVio.Utility;

namespace WelriVio.Framework.Data
{
    public sealed class RecordRef : ObservableBase
    {
        private readonly ILogger _logger;
        private readonly RecordData _record;
        private readonly IDataHandler _data;
        private readonly CancellingUpdater _loader;
        private RemoteRow _row;
        private bool _pauseUpdates;
        private EntityDataSource _source;
        private CpiReference _ref;
        private ObjKey _key;
        private ObjKey _loadedKey;
        
        public event EventHandler RecordLoaded;

        public string ProjectionName { get; set; }
        public string RefName { get; }
        public RemoteRow Row
        {
            get => _row;
            private set
            {
                // RecordLoaded fires only when SetProperty reports a change, so assigning the same
                // row again raises nothing.
                if (SetProperty(ref _row, value))
                {
                    RecordLoaded?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool PauseUpdates
        {
            get => _pauseUpdates;
            set
            {
                // Only the switch from paused to unpaused calls UpdateRow, which catches up on
                // parent changes whose loads were skipped while paused.
                if (SetProperty(ref _pauseUpdates, value) && !value)
                {
                    UpdateRow();
                }
            }
        }

        internal RecordRef(
            ILogger logger,
            RecordData record,
            IDataHandler data,
            string projectionName,
            string refName,
            bool pauseUpdates)
        {
            if (logger == null) throw new ArgumentNullException(nameof(logger));
            if (record == null) throw new ArgumentNullException(nameof(record));
            if (data == null) throw new ArgumentNullException(nameof(data));
            if (refName == null) throw new ArgumentNullException(nameof(refName));

            _logger = logger;
            _record = record;
            _data = data;
            ProjectionName = projectionName;
            RefName = refName;
            // The loader runs the private LoadRecord(CancellationToken) overload, not the public
            // one.
            _loader = new CancellingUpdater(LoadRecord);
            _pauseUpdates = pauseUpdates;

            _record.DataChanged += Record_DataChanged;

            if (!_pauseUpdates)
            {
                UpdateRow();
            }
        }

        private void Record_DataChanged(object sender, EventArgs e)
        {
            UpdateRow();
        }

        private void UpdateRow()
        {
            _ref = _record.Metadata.FindReference(_record.ProjectionName, _record.EntityName, RefName);
            // A reference without a mapping or target is treated as absent, so CreateKey returns
            // null and the next load clears Row.
            if (_ref?.Mapping == null || _ref.Target == null)
            {
                _ref = null;
            }
            _source = _ref == null ? null : EntityDataSource.FromEntity(
                _record.Metadata, _record.ProjectionName, _ref.Target);
            var key = CreateKey();
            // Comparing with _loadedKey rather than _key skips the fetch when the key is
            // unchanged, such as after an edit to a parent field outside the mapping.
            if (!EqualityComparer<ObjKey>.Default.Equals(key, _loadedKey))
            {
                _key = key;
                var task = _loader.UpdateAsync();
                _record.BackgroundTasks.Add(task);
            }
        }

        public void ReloadRecord()
        {
            // Clearing _loadedKey makes the comparison in UpdateRow fail, so the same key is
            // fetched again.
            _loadedKey = null;
            UpdateRow();
        }
       
        /// <summary>
        /// Loads the reference data into the record with the already fetched data.
        /// </summary>
        /// <param name="refRow">The reference row to be loaded.</param>
        public void LoadRecord(RemoteRow refRow)
        {
            // Metadata is resolved again after Row is set so that _loadedKey matches the parent's
            // current values and a later UpdateRow does not refetch the same row.
            Row = refRow;

            _ref = _record.Metadata.FindReference(_record.ProjectionName, _record.EntityName, RefName);
            if (_ref?.Mapping == null || _ref.Target == null)
            {
                _ref = null;
            }
            _source = _ref == null ? null : EntityDataSource.FromEntity(
                _record.Metadata, _record.ProjectionName, _ref.Target);
            _loadedKey = CreateKey();
        }

        private async Task LoadRecord(CancellationToken token)
        {
            // A paused load leaves _loadedKey untouched, so resuming sees a differing key and
            // fetches.
            if (PauseUpdates)
            {
                return;
            }

            try
            {
                // The key is copied so the fetch and the recorded _loadedKey use one value even if
                // UpdateRow replaces _key during the await.
                var key = _key;
                if (Equals(_key, _loadedKey))
                {
                    return;
                }
                if (_key == null || _source == null)
                {
                    Row = null;
                    _loadedKey = null;
                    return;
                }

                var rec = await _data.GetRecordAsync(_source, key, token);
                // A null result clears Row but still marks the key as loaded, so it is not
                // requested again.
                Row = rec?.Row;
                _loadedKey = key;
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed; _loadedKey keeps its old value, so the next
                // UpdateRow with this key retries.
                _logger.HandleException(ExceptionType.Technical, ex);
            }
        }

        private ObjKey CreateKey()
        {
            if (_source == null || _ref == null)
            {
                return null;
            }

            var dict = new Dictionary<string, object>();
            // Each mapping pairs a parent field with a target column; for example, CustomerId = 7
            // mapped to Id gives a key holding 7 under ToColumnName("Id").
            foreach (var m in _ref.Mapping)
            {
                // Any unreadable or null mapped value makes the whole key null, so a partial key
                // is never used.
                if (!_record.TryGetRecordValue(m.Key, out object value))
                {
                    return null;
                }
                if (value == null)
                {
                    return null;
                }
                dict[RemoteNaming.ToColumnName(m.Value)] = value;
            }
            return ObjKey.FromValues(_source.Table, dict);
        }

        public Task WaitForLoadAsync()
        {
            return _loader.WaitAsync();
        }
    }
}
