/*
 * Base for page elements. Initialize stores the services and the metadata content. Assigning
 * PageData then picks the element's ViewData (a reference view when its binding property names a
 * reference of the page record, otherwise a named view) and its data source. Changes to the bound
 * record's data run RecordChanged. It refreshes the data source, reports a new remote row through
 * OnRecordLoaded, and re-evaluates visibility, collapsed state and header. Load runs OnLoad while
 * the element is not yet loaded and is visible or set to AlwaysLoad. Subclasses hook in through
 * the virtual On methods and use the helpers for expressions, background tasks and error dialogs.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WelriVio.AppData;
using WelriVio.AppData.Execution;
using WelriVio.AppData.Expressions;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Framework.Execution.Commands;
using WelriVio.Localization;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.UI.Observables;
using WelriVio.UI.Services;
using WelriVio.Utility;

namespace WelriVio.Framework.UI.Elements
{
    /// <summary>
    /// One element of a metadata page (group, list, chart ...). It binds to the page data: its view
    /// (the record it shows) and its data source follow the page's record, its visibility follows
    /// the metadata's expressions, and it loads once it is visible.
    /// </summary>
    public abstract class ElementBase : ObservableBase
    {
        private IMetadata _metadata;
        private ILogger _logger;
        private IDialogService _dialogService;
        private PageData _pageData;
        private ViewData _viewData;
        /// <summary>
        /// The remote row last reported through OnRecordLoaded, so the same row is not reported
        /// twice.
        /// </summary>
        private RemoteRow _loadedRow;
        private EntityDataSource _dataSource;
        private string _label;
        private bool _hasHeader = true;
        private bool _isVisible = true;
        private bool _isCollapsed;
        private bool _hasLoaded;
        private ElementDisplayState _displayState;

        protected IExpressionRunner ExpressionRunner { get; private set; }
        protected ICommandExecutor CommandExecutor { get; private set; }
        /// <summary>
        /// Lets a subclass load even while hidden.
        /// </summary>
        protected bool AlwaysLoad { get; set; }
        /// <summary>
        /// Reference by default. Subclasses bound to child arrays return Array, which sends their
        /// binding property to SelectArray instead of a record reference.
        /// </summary>
        protected virtual BindingType BindingPropertyType => BindingType.Reference;

        public string ProjectionName { get; private set; }
        public CpiElementContent Content { get; private set; }
        public string Id => Content?.Id;
        public ElementList Elements { get; internal set; }
        public UpdatingState UpdatingState { get; } = new UpdatingState();

        public string Label
        {
            get => _label;
            set
            {
                if (SetProperty(ref _label, value))
                {
                    // Header is derived from Label, so it is announced too.
                    OnPropertyChanged(nameof(Header));
                }
            }
        }

        /// <summary>
        /// The override label takes precedence over Label, and is interpolated against the
        /// element's view.
        /// </summary>
        public string Header => InterpolateString(Content?.Override?.Label ?? Label);

        public bool HasHeader
        {
            get => _hasHeader;
            set => SetProperty(ref _hasHeader, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            private set => SetProperty(ref _isVisible, value);
        }

        public bool IsCollapsed
        {
            get => _isCollapsed;
            private set => SetProperty(ref _isCollapsed, value);
        }

        public bool HasLoaded
        {
            get => _hasLoaded;
            private set => SetProperty(ref _hasLoaded, value);
        }

        public ElementDisplayState DisplayState
        {
            get => _displayState;
            set
            {
                if (SetProperty(ref _displayState, value))
                {
                    OnDisplayStateChanged();
                }
            }
        }

        public PageData PageData
        {
            get => _pageData;
            set
            {
                var oldValue = _pageData;
                if (SetProperty(ref _pageData, value))
                {
                    // Runs only when the page data actually changes, and receives both the old and
                    // the new value.
                    OnPageDataChanged(oldValue, value);
                }
            }
        }

        public ViewData ViewData
        {
            get => _viewData;
            private set
            {
                var oldValue = _viewData;
                if (SetProperty(ref _viewData, value))
                {
                    // The data-change subscription moves from the old record to the new one, so
                    // only the bound record drives updates.
                    if (oldValue?.Record != null)
                    {
                        oldValue.Record.DataChanged -= Record_DataChanged;
                    }

                    if (value?.Record != null)
                    {
                        value.Record.DataChanged += Record_DataChanged;
                    }

                    OnPropertyChanged(nameof(Record));
                    // A new view is handled like a data change of its record: data source, loaded
                    // row and state are all refreshed.
                    RecordChanged();
                }
            }
        }

        public RecordData Record => ViewData?.Record;

        public EntityDataSource DataSource
        {
            get => _dataSource;
            private set => SetProperty(ref _dataSource, value);
        }

        public bool Initialize(IMetadata metadata, IExpressionRunner expressionRunner, ICommandExecutor commandExecutor, ILogger logger,
            IDialogService dialogService, string projectionName, CpiElementContent content)
        {
            _metadata = metadata;
            _logger = logger;
            _dialogService = dialogService;
            ExpressionRunner = expressionRunner;
            CommandExecutor = commandExecutor;
            ProjectionName = projectionName;
            Content = content;
            // The label starts as the override's label, or null, until a subclass sets it.
            Label = content?.Override?.Label;
            return OnInitialize();
        }

        protected virtual bool OnInitialize() => true;

        protected abstract bool OnLoad();

        /// <summary>
        /// Loads the element if it is shown, or always for elements that must load hidden.
        /// </summary>
        public void Load()
        {
            // Loads once at most. If OnLoad returns false, HasLoaded stays false and the next Load
            // tries again.
            if (!HasLoaded && (IsVisible || AlwaysLoad))
            {
                HasLoaded = OnLoad();
            }
        }

        public void ReloadData() => OnReloadData();

        protected virtual void OnReloadData()
        {
        }

        public void StoredDataChanged(DataChangeSet changeSet) => OnStoredDataChanged(changeSet);

        protected virtual void OnStoredDataChanged(DataChangeSet changeSet)
        {
        }

        protected virtual void OnPageDataChanged(PageData oldValue, PageData newValue)
        {
            // The view is chosen first, because the data source of an array binding reads the page
            // record's row. Changing the view already refreshes the data source, so the second
            // call then finds the same source and changes nothing.
            UpdateViewData();
            UpdateDataSource();
        }

        protected virtual void OnDataSourceChanged()
        {
        }

        protected virtual void OnDataChanged()
        {
        }

        protected virtual void OnRecordLoaded()
        {
        }

        protected virtual void OnDisplayStateChanged()
        {
        }

        protected virtual bool CalculateIsVisible()
        {
            // The offline visible expression takes precedence over the plain one. Without either,
            // the element is visible.
            return RunCheck(Content?.Override?.OfflineVisible ?? Content?.Override?.Visible, true);
        }

        /// <summary>
        /// Re-reads the element's state from its record: visibility, collapsed state, then the
        /// element's own data; an element that becomes visible loads.
        /// </summary>
        protected void DataChanged()
        {
            IsVisible = CalculateIsVisible();
            // Collapsed is recomputed only when an expression exists; otherwise the state set
            // through SetIsCollapsed is kept.
            if (Content?.Override?.Collapsed != null)
            {
                IsCollapsed = RunCheck(Content.Override.Collapsed, false);
            }

            OnDataChanged();
            OnPropertyChanged(nameof(Header));
            // Load comes last, so an element that has just become visible loads with its state
            // already up to date.
            Load();
        }

        protected void SetIsCollapsed(bool isCollapsed) => IsCollapsed = isCollapsed;

        public virtual void GetSelectAttributes(ICollection<string> attributes)
        {
        }

        private void Record_DataChanged(object sender, EventArgs e) => RecordChanged();

        private void RecordChanged()
        {
            UpdateDataSource();
            var row = Record?.GetRemoteRow();
            // Compared by reference, so OnRecordLoaded fires only when the record holds a
            // different remote row, including a change to or from null.
            if (row != _loadedRow)
            {
                _loadedRow = row;
                OnRecordLoaded();
            }

            DataChanged();
        }

        private void UpdateViewData()
        {
            if (PageData == null)
            {
                ViewData = null;
                return;
            }

            var property = Content?.Binding?.Property;
            // A Reference binding whose property is a reference of the page record's entity gets a
            // view over that referenced record. Any other binding uses the page's view of the
            // bound name.
            if (BindingPropertyType == BindingType.Reference && property != null && PageData.DefaultViewData.Record != null &&
                _metadata?.FindReference(PageData.DefaultViewData.Record.ProjectionName ?? ProjectionName, PageData.DefaultViewData.Record.EntityName, property) != null)
            {
                var record = PageData.DefaultViewData.Record;
                var recordRef = new RecordRef(_logger, record, record.DataHandler, record.ProjectionName ?? ProjectionName, property, false);
                ViewData = new RecordRefViewData(PageData, PageData.DefaultViewData, recordRef);
            }
            else
            {
                ViewData = PageData.GetViewData(Content?.Binding?.BindName);
            }
        }

        private void UpdateDataSource()
        {
            var source = CreateDataSource();
            // Replaced when exactly one of the two sources is null, or when both exist and differ
            // by IsTheSameAs. For example, null and null keeps the current source and raises no
            // change.
            if (source == null ? DataSource != null : DataSource == null || !source.IsTheSameAs(DataSource))
            {
                DataSource = source;
                OnDataSourceChanged();
            }
        }

        private EntityDataSource CreateDataSource()
        {
            if (Content?.DatasourceEntitySet != null)
            {
                // An explicit entity set takes precedence over the page's source. Its projection
                // is used when given, otherwise the element's own.
                return EntityDataSource.FromEntitySet(_metadata, Content.DatasourceProjection ?? ProjectionName, Content.DatasourceEntitySet);
            }

            var pageSource = PageData?.DataSource;
            var property = Content?.Binding?.Property;
            if (pageSource != null && property != null && BindingPropertyType != BindingType.Reference)
            {
                var row = PageData.DefaultViewData.Record?.GetRemoteRow();
                // An array binding selects the child array of the page record's current row.
                // Without a row there is no source.
                return row == null ? null : pageSource.SelectArray(row, property);
            }

            // Otherwise the element shares the page's source, which may be null.
            return pageSource;
        }

        protected bool RunCheck(CpiExpression expression, bool nullValue = true)
        {
            // Without an expression or an expression runner, the given default is returned.
            return expression == null || ExpressionRunner == null ? nullValue : ExpressionRunner.RunCheck(expression, ViewData, nullValue);
        }

        protected string InterpolateString(string value)
        {
            // The text is returned unchanged when there is nothing to interpolate against.
            return value == null || ExpressionRunner == null || ViewData == null ? value : ExpressionRunner.InterpolateString(value, ViewData);
        }

        protected void ExecuteBackgroundTask(Task task)
        {
            // The task is wrapped so that it holds the element's updating state and reports its
            // own exceptions.
            var tracked = ObserveAsync(task);
            if (PageData != null)
            {
                // Without page data the task still runs, but the page does not track it.
                PageData.BackgroundTasks.Add(tracked);
            }
        }

        protected void ExecuteBackgroundCommand(CpiCommand command)
        {
            // Does nothing until the element has a view and a command executor.
            if (ViewData != null && CommandExecutor != null)
            {
                ExecuteBackgroundTask(command.TryRunAsync(ProjectionName, ViewData, CommandExecutor));
            }
        }

        private async Task ObserveAsync(Task task)
        {
            using (UpdatingState.BeginUpdating())
            {
                try
                {
                    await task;
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and shown, not rethrown, so the tracked task completes
                    // normally.
                    await HandleException(ex);
                }
            }
        }

        protected async Task HandleException(Exception ex)
        {
            // Logged as an administrator exception; a dialog is shown only when a dialog service
            // is present.
            _logger?.HandleException(ExceptionType.Administrator, ex);
            if (_dialogService != null)
            {
                await _dialogService.ShowException(ex, false, Header, null);
            }
        }

        /// <summary>
        /// False for a failed result: offline failures show a plain alert (when asked to), other
        /// failures the exception.
        /// </summary>
        protected async Task<bool> CheckExecuteResult(ExecuteResult result, bool notifyOffline)
        {
            if (!result.Failed)
            {
                return true;
            }

            if (_dialogService != null)
            {
                // An offline failure with notifyOffline false returns false silently.
                if (result.IsOffline)
                {
                    if (notifyOffline)
                    {
                        await _dialogService.Alert(string.Empty, Strings.YouMustBeOnline);
                    }
                }
                else if (result.Exception != null)
                {
                    // A failure that is neither offline nor carries an exception shows nothing.
                    await _dialogService.ShowException(result.Exception, true, Header, null);
                }
            }

            // A failed result returns false even when no dialog could be shown.
            return false;
        }
    }
}
