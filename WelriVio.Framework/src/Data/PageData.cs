using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.AppData;
using WelriVio.Framework.UI.Pages;
using WelriVio.Metadata;
using WelriVio.UI.Data;
using WelriVio.UI.Observables;
using WelriVio.Utility;

namespace WelriVio.Framework.Data
{
    /// <summary>
    /// Encapsulation of runtime data for a page.
    /// </summary>
    public sealed class PageData :
        ObservableBase
    {
        /// <summary>
        /// Background-activty aware task tracker.
        /// </summary>
        public TaskTracker BackgroundTasks { get; } = new TaskTracker();

        /// <summary>
        /// Get the default view-data for this page.
        /// </summary>
        public ViewData DefaultViewData { get; }

        /// <summary>
        /// The name of the default binding, normally the page's fragment.
        /// </summary>
        public string DefaultBindingName { get; set; }

        /// <summary>
        /// Get the view state, tracks if user has visited views on the page.
        /// </summary>
        public ViewState ViewState { get; }

        /// <summary>
        /// Data source to use for this page.
        /// </summary>
        public EntityDataSource DataSource { get; set; }

        /// <summary>
        /// Specify the filter to show only certain records.
        /// </summary>
        public PageValues Filter { get; set; }

        /// <summary>
        /// Specify attributes to be fetched in initial fetch.
        /// </summary>
        public string[] SelectAttributes { get; set; }

        /// <summary>
        /// The client allowed action set, specifies which actions will be visisble to user.
        /// </summary>
        public WelriVio.Metadata.Cpi.CpiCrudActions CrudActions { get; set; }

        /// <summary>
        /// The state-indicator attribute.
        /// </summary>
        public string StateIndicator { get; set; }

        /// <summary>
        /// Gets or sets the data context for which this page is related to.
        /// </summary>
        public ISettings PageSettings { get; set; }

        /// <summary>
        /// Observe edit-mode changes.
        /// </summary>
        public EditMode EditMode { get; } = new EditMode();

        /// <summary>
        /// Every view-data keyed by binding name; the default one is stored under the empty string,
        /// never under DefaultBindingName.
        /// </summary>
        private readonly Dictionary<string, ViewData> _viewDatas = new Dictionary<string, ViewData>();
        private ViewData _editingViewData;

        /// <summary>
        /// Notifies of record-data changed.
        /// </summary>
        public event EventHandler RecordDataChanged;

        /// <summary>
        /// Create instance for given data.
        /// </summary>
        public PageData(ILogger logger, IMetadata metadata, IDataHandler data)
            : this(new RecordData(logger, metadata, data))
        {
        }

        /// <summary>
        /// Create instance for given record.
        /// </summary>
        public PageData(RecordData recordData)
        {
            // Created before the view state and edit-mode hook so AddViewData below can register
            // it under the empty key.
            DefaultViewData = new ViewData(this, recordData);
            ViewState = new ViewState();

            // Edit mode alone can make HasChanges true, so its state changes must raise the same
            // notification as record edits.
            EditMode.StateChanged += EditMode_StateChanged;

            // The default record may be null; only a non-null record can forward data changes.
            if (DefaultViewData.Record != null)
                DefaultViewData.Record.DataChanged += Record_DataChanged;

            // Registers the default view-data under the empty key that GetViewData maps both null
            // and DefaultBindingName onto.
            AddViewData(string.Empty, DefaultViewData);
        }

        private void EditMode_StateChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(HasChanges));
        }

        /// <summary>
        /// Get the view-data instance for a given binding name.
        /// </summary>
        public ViewData GetViewData(string bindingName)
        {
            // Null and the default binding name both resolve to the default view-data, so they
            // never create a second entry.
            if (bindingName == null || bindingName == DefaultBindingName)
                bindingName = string.Empty;

            ViewData result;
            // Unknown names create their view-data on first request and then reuse it, so each
            // binding name has exactly one view-data.
            if (!_viewDatas.TryGetValue(bindingName, out result))
            {
                // This dereferences the default record, so a page whose default record is null
                // throws here for any new binding name.
                var defaultRecordData = DefaultViewData.Record;
                var recordData = defaultRecordData.CreateNew();
                // New records forward data changes the same way as the default record, so
                // RecordDataChanged fires for any binding.
                recordData.DataChanged += Record_DataChanged;
                result = new ViewData(this, recordData) { Parent = DefaultViewData };
                AddViewData(bindingName, result);
            }

            return result;
        }

        /// <summary>
        /// Register a view-data.
        /// </summary>
        private void AddViewData(string bindingName, ViewData viewData)
        {
            // The indexer replaces an existing entry rather than throwing on a duplicate name, but
            // the old record keeps its handlers.
            _viewDatas[bindingName] = viewData;
            if (viewData.Record != null)
                viewData.Record.PropertyChanged += Record_PropertyChanged;
        }

        /// <summary>
        /// Monitor 'HasChanges' property to update <see cref="EditingViewData"/>.
        /// </summary>
        private void Record_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only HasChanges changes are relevant; other record property changes are ignored.
            if (e.PropertyName == nameof(RecordData.HasChanges))
                UpdateEditingViewData();
        }

        /// <summary>
        /// Find the first changed view-data instance.
        /// </summary>
        private void UpdateEditingViewData()
        {
            // Re-scans every view-data instead of tracking just the sender, so clearing one
            // record's changes falls back to another changed record or null.
            EditingViewData = _viewDatas.Values.FirstOrDefault(x => x.Record != null && x.Record.HasChanges);
        }

        /// <summary>
        /// Determine if currently viewed record has changes.
        /// </summary>
        public ViewData EditingViewData
        {
            get { return _editingViewData; }
            private set
            {
                // HasChanges is derived, so it is only re-announced when the editing view-data
                // actually changes.
                if (SetProperty(ref _editingViewData, value))
                    OnPropertyChanged(nameof(HasChanges));
            }
        }

        /// <summary>
        /// Is the page linked to a report
        /// </summary>
        public bool IsReport { get; set; }

        /// <summary>
        /// Determine if any record of the page has changes pending before being saved.
        /// </summary>
        public bool HasChanges
        {
            // True while any record has unsaved changes or edit mode is active, even with no
            // record changes.
            get { return _editingViewData != null || EditMode.State != EditModeState.NotEditing; }
        }

        private void Record_DataChanged(object sender, EventArgs e)
        {
            RecordDataChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Wait for and currently running background tasks to be completed.
        /// </summary>
        public async Task WaitForBackgroundTasks()
        {
            // Snapshot of the values so a view-data added while awaiting does not break the
            // enumeration; records are awaited one after another.
            foreach (var viewData in _viewDatas.Values.Where(x => x.Record != null).ToArray())
                await viewData.Record.BackgroundTasks.WaitForCompletion();

            // Page-level tasks are awaited last, after every record's tasks have completed.
            await BackgroundTasks.WaitForCompletion();
        }

        /// <summary>
        /// Reference to the entityPage
        /// </summary>
        public PageBase Page {get; set;}
    }
}
