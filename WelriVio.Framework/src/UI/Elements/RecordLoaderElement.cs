using System.Threading.Tasks;
using WelriVio.AppData;
using WelriVio.AppData.Execution;
using WelriVio.AppData.Execution.Procedures;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Framework.Execution.Commands;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;

namespace WelriVio.Framework.UI.Elements
{
    /// <summary>
    /// Represents a data element which can load, save, and delete
    /// a single record
    /// </summary>
    public abstract class RecordLoaderElement : ElementBase
    {
        /// <summary>
        /// Initialize the record loader info
        /// </summary>
        protected abstract CpiRecordLoader OnInitializeRecordLoader();

        /// <summary>
        /// When true, the load asks the record to check that the query matches a single record;
        /// this base class always passes false.
        /// </summary>
        protected virtual bool CheckForSingleRecord => false;

        private readonly IMetadata _metadata;
        private ViewData _loaderViewData;
        private CpiRecordLoader _cpiRecordLoader;

        /// <summary>
        /// ViewData that is associated with this element 
        /// It is updated when data changed
        /// </summary>
        public ViewData LoaderViewData
        {
            get => _loaderViewData;
            private set => SetProperty(ref _loaderViewData, value);
        }

        /// <summary>
        /// Returns true if LoaderViewData is PageData.DefaultViewData
        /// </summary>
        public bool IsPrimary => LoaderViewData == PageData.DefaultViewData;

        protected RecordLoaderElement(IMetadata metadata)
        {
            _metadata = metadata;

            HasHeader = false;
            // AlwaysLoad is set so OnLoad runs and LoaderViewData is resolved even when the
            // element is not visible.
            AlwaysLoad = true;
        }

        /// <summary>
        /// The ViewData is looked up by loader name on the page data, so it must be resolved again
        /// when the page data is replaced.
        /// </summary>
        protected override void OnPageDataChanged(PageData oldValue, PageData newValue)
        {
            base.OnPageDataChanged(oldValue, newValue);

            UpdateLoaderViewData();
        }

        /// <summary>
        /// Sealed so derived classes supply only the loader; returning false hides the element.
        /// </summary>
        protected sealed override bool OnInitialize()
        {
            // Call derived method to initialize the record loader
            _cpiRecordLoader = OnInitializeRecordLoader();

            // Return false if record loader not found, causing the 
            // element to be hidden
            return _cpiRecordLoader != null;
        }

        protected override bool OnLoad()
        {
            UpdateLoaderViewData();
            return true;
        }

        /// <summary>
        /// Called on page data change and on load; a null loader name leaves LoaderViewData as
        /// null.
        /// </summary>
        private void UpdateLoaderViewData()
        {
            var oldViewData = LoaderViewData;

            // If the loader name is null, it's possible 
            // OnInitialize hasn't been called yet. Ignore the call
            var newViewData = _cpiRecordLoader?.Name == null ? null : PageData.GetViewData(_cpiRecordLoader.Name);

            // If it hasn't changed, just return
            if (newViewData == oldViewData)
                return;

            // Update our view data's crud actions
            if (oldViewData != null)
                oldViewData.CrudActions = null;

            // The loader's CRUD actions move with the ViewData: the old one is cleared first so no
            // two ViewData objects carry them.
            if (newViewData != null)
                newViewData.CrudActions = _cpiRecordLoader.CrudActions;

            LoaderViewData = newViewData;
        }

        /// <summary>
        /// Returns true if record has been changed
        /// </summary>
        public bool HasChanges() =>
            LoaderViewData?.Record?.HasChanges ?? false;

        /// <summary>
        /// Loads a new page record 
        /// </summary>
        public Task LoadPageRecordAsync() =>
            LoadRecordAsync(false);

        /// <summary>
        /// Loads a new record with default values 
        /// </summary>
        public Task CreateRecordAsync() =>
            LoadRecordAsync(true);

        /// <summary>
        /// Same as LoadPageRecordAsync, but reloads the page record regardless of whether it is the same record or not 
        /// </summary>
        public Task ReloadRecordAsync() =>
            LoadRecordAsync(false);

        /// <summary>
        /// Loads a new record
        /// </summary>
        protected async Task LoadRecordAsync(bool newRecord, EntityQuery entityQuery = null)
        {
            using (UpdatingState.BeginUpdating())
            {
                try
                {
                    // The offline-enabled check is preferred over the general one when both exist;
                    // with neither, creation stays allowed.
                    var canCreateCpiCheck = PageData?.CrudActions?.New?.OfflineEnabled ?? PageData?.CrudActions?.New?.Enabled;

                    bool canCreate = true; // canCreate is true by default
                    if (canCreateCpiCheck != null)
                        canCreate = RunCheck(canCreateCpiCheck, true);

                    // A snapshot is taken because a background load started from
                    // OnDataSourceChanged can replace LoaderViewData while this method awaits;
                    // every later step uses the same ViewData.
                    var viewData = LoaderViewData; // Take local copy in case it is changed by a background task
                    Elements.ClearValidations(viewData);

                    var dataSource = DataSource;

                    ExecuteResult result;
                    if (dataSource != null)
                    {
                        if (newRecord)
                        {
                            result = await LoadNewOrBlankRecordAsync(canCreate, viewData, dataSource);
                        }
                        else
                        {
                            // The caller's query is cloned so that setting SelectAttributes and
                            // applying the page filter never change the caller's object.
                            var query = entityQuery?.Clone() ?? new EntityQuery(dataSource);
                            query.SelectAttributes = PageData.SelectAttributes;

                            // Apply filter when loading primary record
                            if (viewData == PageData.DefaultViewData)
                                PageData.Filter?.Apply(query);

                            // canCreate is passed through so the record may fall back to a new
                            // record when nothing matches, only if creation is allowed.
                            result = await viewData.Record.LoadRecordAsync(query, canCreate, CheckForSingleRecord);
                        }
                    }
                    else
                    {
                        // Without a data source, nothing can be queried, so a blank record is
                        // loaded whatever newRecord says.
                        result = await viewData.Record.LoadBlankRecordAsync();
                    }

                    // OnRecordReady runs before the error check, so derived classes see the record
                    // state even when the load failed.
                    OnRecordReady();

                    // If the load result has an error, show the error popup
                    await CheckExecuteResult(result, false);
                }
                catch (System.Exception ex)
                {
                    await HandleException(ex);
                }
            }
        }

        /// <summary>
        /// Saves the record 
        /// </summary>
        public async Task SaveRecordAsync()
        {
            using (UpdatingState.BeginUpdating())
            {
                // Validate the data
                if (!await Elements.ValidateAsync())
                    return;

                try
                {
                    var viewData = LoaderViewData;

                    // The CRUD type is fixed before the before-hook runs, so the hook and
                    // after-hook see the same operation even if saving changes IsNew.
                    var crudOperation = viewData.Record.IsNew()
                        ? CpiCrudType.Create
                        : CpiCrudType.Update;

                    // Execute the before command and check if it failed or was cancelled
                    if (!await RunBeforeCrudCommand(crudOperation))
                        return;

                    // If the dataSource is array source, set the array source name and primary key string for record.
                    // So that we can create and replace item in array properly.
                    if (DataSource is ArrayDataSource arraySource)
                    {
                        // For array sources the row is tagged with the array property name plus
                        // the row's key and with the parent key, so the item can be created or
                        // replaced inside the parent's array.
                        var primaryKeyString = ObjPrimaryKey.FromPrimaryKeyQueryParams(_metadata.MetaModel, viewData.Record.GetRemoteRow(), ProjectionName);

                        viewData.Record.GetRemoteRow().ArraySourceName = arraySource.ArrayPropertyName + primaryKeyString;
                        viewData.Record.GetRemoteRow().PrimaryKeyString = arraySource.ParentKey.ToFormattedKeyRef(Record.ProjectionName);
                    }

                    // Local variable entityset name has high priority over ViewData entityset name
                    viewData.Record.GetRemoteRow().EntitySetName = _cpiRecordLoader?.DatasourceEntitySet ?? viewData.PageData.DataSource.EntitySetName;

                    var result = await viewData.Record.SaveRecordAsync();

                    if (result.Failed)
                    {
                        var handled = false;

                        // If Result is a procedure error, check if error is specific to a field and notify the field if so
                        if (result.Exception is ProcedureErrorException procedureError && procedureError.Parameter != null &&
                            procedureError.Parameter.StartsWith("Record."))
                        {
                            // A procedure parameter such as "Record.Name" is reported on field
                            // "Name"; if no field accepts it, the general error popup is shown.
                            handled = Elements.NotifyFieldInvalid(procedureError.Parameter.Substring("Record.".Length),
                                procedureError.Message);
                        }

                        // Handle the error result
                        if (!handled)
                            await CheckExecuteResult(result, true);
                    }
                    else
                    {
                        // Validations are cleared only on success so field errors from a failed
                        // save stay visible.
                        Elements.ClearValidations(LoaderViewData);

                        // Apply the keys to the page filter if changed
                        // (but only for PageData.ViewData and when direct filtering is not used (ie- data connection bindings)

                        var newKeys = ViewData.Record?.ToPrimaryKey();

                        // The page filter is replaced only for the primary record with a non-null
                        // key and no binding property, so a later reload finds a newly created
                        // record.
                        if (newKeys != null)
                        {
                            if (Content.Binding?.Property == null)
                            {
                                if (viewData == PageData.DefaultViewData)
                                {
                                    PageData.Filter = PageValues.FromPrimaryKey(newKeys);
                                }
                            }
                        }

                        // If the save command succeeded, run the after command
                        await RunAfterCrudCommand(crudOperation);
                    }

                    OnRecordReady();
                }
                catch (System.Exception ex)
                {
                    await HandleException(ex);
                }
            }
        }

        /// <summary>
        /// Deletes the record 
        /// </summary>
        public async Task DeleteRecordAsync()
        {
            using (UpdatingState.BeginUpdating())
            {
                try
                {
                    // Take local copy in case it is changed by a background task
                    var viewData = LoaderViewData;

                    // Execute the before command and check if it failed or was cancelled
                    if (!await RunBeforeCrudCommand(CpiCrudType.Delete))
                        return;

                    // Local variable entityset name has high priority over ViewData entityset name
                    viewData.Record.GetRemoteRow().EntitySetName = _cpiRecordLoader?.DatasourceEntitySet ?? viewData.PageData.DataSource.EntitySetName;

                    // Send the delete request to the remote database
                    var result = await viewData.Record.DeleteRecordAsync();

                    // If Successfully Executed
                    if (await CheckExecuteResult(result, true))
                    {
                        Elements.ClearValidations(viewData);
                        // If the delete succeeded, run the after command
                        await RunAfterCrudCommand(CpiCrudType.Delete);
                    }

                    OnRecordReady();
                }
                catch (System.Exception ex)
                {
                    await HandleException(ex);
                }
            }
        }

        /// <summary>
        /// Run Crud Beforecommand
        /// </summary>
        private async Task<bool> RunBeforeCrudCommand(CpiCrudType crudOperation)
        {
            // First try the command from our last load, or the one from
            // PageData.CrudActions (based on Projection)
            var crudActions = _cpiRecordLoader.CrudActions ?? PageData.CrudActions;

            // See if we have a command to execute, and execute it if so
            if (crudActions?.Hooks?.Before != null)
            {
                // Actions are disallowed in the before-hook; a failed or cancelled hook stops the
                // save or delete.
                var options = new CommandOptions();
                options.ActionsAllowed = false;
                options.SetCrudOperation(crudOperation);

                // Execute the command then return result to be checked (i.e. Save)
                var actionResult = await CommandExecutor.ExecuteAsync(ProjectionName, LoaderViewData,
                    crudActions.Hooks.Before, options);
                if (actionResult.Failed || actionResult.Is(ExecuteResult.Cancel))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Run Crud AFterCommand
        /// </summary>
        private async Task RunAfterCrudCommand(CpiCrudType crudOperation)
        {
            // First try the command from our last load, or the one from
            // PageData.CrudActions (based on Projection)
            var crudActions = _cpiRecordLoader.CrudActions ?? PageData.CrudActions;

            // See if we have a command to execute, and execute it if so
            if (crudActions?.Hooks?.After != null)
            {
                // The after-hook runs with default options and its result is ignored, since the
                // change is already stored.
                var options = new CommandOptions();
                options.SetCrudOperation(crudOperation);
                await CommandExecutor.ExecuteAsync(ProjectionName, LoaderViewData, crudActions.Hooks.After, options);
            }
        }

        /// <summary>
        /// Called to check remote / local record changes 
        /// Does nothing unless overriden 
        /// </summary>
        protected virtual void OnRecordReady() { }

        protected override void OnDataSourceChanged()
        {
            base.OnDataSourceChanged();

            // For PageData.DefaultViewData ("Primary Record"), the page record
            // will reload from table bindings when the record is entered. For secondary
            // records, we need to load them when the data source is changed if page data
            // binding has already been evaluated. 

            if (!IsPrimary)
            {
                // We have wait for the other element loading to be done at the page data level, 
                // as we can get race condition causing some of our changes not to be recognized.
                // This just makes it wait for outstanding loads to happen. 

                var loadTask = LoadRecordAsync(false);
                // The load is registered with the page's background tasks so page-level loads can
                // wait for it and avoid a race with other elements.
                PageData.BackgroundTasks.Add(loadTask);
            }
        }

        /// <summary>
        /// Creating a new record uses the data source's projection when set, otherwise this
        /// element's projection; if creation is not allowed a blank record is loaded.
        /// </summary>
        private Task<ExecuteResult> LoadNewOrBlankRecordAsync(bool canCreate, ViewData viewData, EntityDataSource dataSource)
        {
            return canCreate
                ? viewData.Record.LoadNewRecordAsync(dataSource.ProjectionName ?? ProjectionName, dataSource.EntityName, dataSource.EntitySetName)
                : viewData.Record.LoadBlankRecordAsync();
        }
    }
}
