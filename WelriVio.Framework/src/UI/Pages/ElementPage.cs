/*
 * Loads a metadata page from its navigation parameter. It finds the page definition, sets up the
 * page data's source, filter and CRUD settings, loads the elements, commands, related pages and
 * attachments button against that data, and then loads the record. Loading, creating and deleting
 * the record go through the primary element when it is a record loader, and otherwise through the
 * default view data's record. HasChanges mirrors the page data's HasChanges. Changes stored
 * elsewhere reload the record when there are no unsaved edits.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.AppData;
using WelriVio.AppData.Attachments.Documents;
using WelriVio.AppData.Attachments.Media;
using WelriVio.AppData.Execution;
using WelriVio.AppData.Expressions;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Framework.Execution.Commands;
using WelriVio.Framework.UI.Attachments;
using WelriVio.Framework.UI.Elements;
using WelriVio.Framework.UI.RelatedPages;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.UI.Navigation;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Prism.Events;

namespace WelriVio.Framework.UI.Pages
{
    /// <summary>
    /// A metadata page (detail or command page): its elements bound to the page's record, its
    /// command bar with Create and Delete, its related pages and attachments button. The record is
    /// loaded from the page's data source and the navigation filter; edits are saved or reverted
    /// through SaveCommand and CancelCommand.
    /// </summary>
    public class ElementPage : PageBase, IRelatedPagesList
    {
        private readonly IMetadata _metadata;
        private readonly IDataHandler _data;
        private readonly ICommandExecutor _commandExecutor;
        private StatusIcon _statusIconObject;

        public PageData Data { get; }
        public ElementList Elements { get; }
        public PageCommandBlock Commands { get; }
        public AttachmentCommandItem AttachmentCommand { get; }
        public CpiPage CpiPage { get; private set; }

        public StatusIcon StatusIconObject
        {
            get => _statusIconObject;
            set => SetProperty(ref _statusIconObject, value);
        }

        public ElementPage(IEventAggregator eventAggregator, IDialogService dialogService, IMetadata metadata, IDataHandler data, ILogger logger,
            IElementCreator elementCreator, ICommandExecutor commandExecutor, IExpressionRunner expressionRunner, INavigator navigator,
            IDocumentHandler documentHandler, IMediaHandler mediaHandler)
            : base(eventAggregator, dialogService)
        {
            _metadata = metadata;
            _data = data;
            _commandExecutor = commandExecutor;
            Logger = logger;
            Classification = PageClassification.Detail;
            Data = new PageData(logger, metadata, data) { Page = this };
            // This subscription feeds the base class's HasChanges, which drives the Save and
            // Cancel commands and the editing group lock.
            Data.PropertyChanged += Data_PropertyChanged;
            Elements = new ElementList(elementCreator);
            // Create and Delete on the command bar call back into this page, which decides whether
            // the primary element or the page record handles them.
            Commands = new PageCommandBlock(UpdatingState, metadata, commandExecutor, expressionRunner, CreateRecordAsync, DeleteRecordAsync);
            RelatedPages = new RelatedPagesList(metadata, commandExecutor, expressionRunner);
            AttachmentCommand = new AttachmentCommandItem(documentHandler, mediaHandler, navigator, expressionRunner);
        }

        public override async Task<bool> LoadPageAsync(NavigationParameter parameter)
        {
            var navParam = parameter as MetadataPageNavParam;
            CpiPage = _metadata.FindPage(navParam?.ProjectionName, navParam?.Page);
            if (CpiPage == null)
            {
                // When no page definition is found, false is returned before any page state is
                // set.
                return false;
            }

            ProjectionName = navParam.ProjectionName;
            Name = CpiPage.Name;
            Title = CpiPage.Label ?? CpiPage.StaticLabel;
            BreadcrumbLabel = CpiPage.StaticLabel ?? CpiPage.Label;
            if (_commandExecutor != null)
            {
                _commandExecutor.Page = this;
            }

            // An entity set takes precedence over an entity, and with neither, DataSource is null
            // and a blank record is loaded. When the definition names no projection, the page's
            // own projection is used.
            var projection = CpiPage.DatasourceProjection ?? ProjectionName;
            Data.DataSource = CpiPage.DatasourceEntitySet != null
                ? EntityDataSource.FromEntitySet(_metadata, projection, CpiPage.DatasourceEntitySet)
                : CpiPage.Entity == null ? null : EntityDataSource.FromEntity(_metadata, projection, CpiPage.Entity);
            Data.Filter = navParam.Filter;
            Data.CrudActions = CpiPage.CrudActions;
            Data.StateIndicator = CpiPage.StateIndicator;
            Data.DefaultViewData.CrudActions = CpiPage.CrudActions;

            Elements.Load(ProjectionName, CpiPage.Content);
            // The select attributes are the page's own list plus those the elements add; the set
            // removes duplicates, so each attribute is requested once.
            var attributes = new HashSet<string>(CpiPage.SelectAttributes ?? new string[0]);
            Elements.GetSelectAttributes(attributes);
            Data.SelectAttributes = attributes.ToArray();
            Elements.PageData = Data;

            Commands.Load(CpiPage.CommandGroups, CpiPage.CrudActions, Classification == PageClassification.CommandPage, ProjectionName, CpiPage.Name);
            Commands.PageData = Data;
            RelatedPages.Load(ProjectionName, CpiPage.CommandGroups);
            RelatedPages.PageData = Data;
            AttachmentCommand.AttachmentsConfig = CpiPage.Attachments;
            AttachmentCommand.PageData = Data;

            return await LoadRecordAsync();
        }

        /// <summary>
        /// Loads the page's record: through the primary element when the page has one, else the
        /// first record of the data source that matches the filter.
        /// </summary>
        private async Task<bool> LoadRecordAsync()
        {
            using (UpdatingState.BeginUpdating())
            {
                // A primary record loader element owns the record, and its load is not checked:
                // the page reports success either way.
                if (Elements.PrimaryElement is RecordLoaderElement loader)
                {
                    await loader.LoadPageRecordAsync();
                    return true;
                }

                if (Data.DataSource == null)
                {
                    // With no data source, the page still gets a blank record for its elements to
                    // bind to.
                    return await CheckExecuteResult(await Data.DefaultViewData.Record.LoadBlankRecordAsync());
                }

                var query = new EntityQuery(Data.DataSource) { SelectAttributes = Data.SelectAttributes };
                // Without a filter, the query runs unfiltered.
                Data.Filter?.Apply(query);
                return await CheckExecuteResult(await Data.DefaultViewData.Record.LoadRecordAsync(query, false, false));
            }
        }

        private async Task CreateRecordAsync()
        {
            if (Elements.PrimaryElement is RecordLoaderElement loader)
            {
                await loader.CreateRecordAsync();
            }
            else if (Data.DataSource != null)
            {
                // With no primary loader and no data source, Create does nothing.
                await CheckExecuteResult(await Data.DefaultViewData.Record.LoadNewRecordAsync(Data.DataSource.ProjectionName, Data.DataSource.EntityName, Data.DataSource.EntitySetName));
            }
        }

        private async Task DeleteRecordAsync()
        {
            if (Elements.PrimaryElement is RecordLoaderElement loader)
            {
                await loader.DeleteRecordAsync();
            }
            else
            {
                await CheckExecuteResult(await Data.DefaultViewData.Record.DeleteRecordAsync());
            }
        }

        /// <summary>
        /// Only new and refresh navigations reload the page; other navigation modes keep the loaded
        /// record and its edits.
        /// </summary>
        public override async void OnNavigatedTo(NavigatedToArgs args)
        {
            base.OnNavigatedTo(args);
            if (args.NavigationMode == NavigationMode.New || args.NavigationMode == NavigationMode.Refresh)
            {
                await LoadPageAsync(NavigationParameter.FromNavigationParameter<MetadataPageNavParam>(args.Parameter));
            }
        }

        protected override async Task OnSaveChangesAsync()
        {
            // Edits held in a separate editing view data are saved in preference to the default
            // view data.
            var viewData = Data.EditingViewData ?? Data.DefaultViewData;
            // A record loader element bound to that view data saves the record itself, and the
            // page's element validation is skipped.
            var loader = Elements.Elements.OfType<RecordLoaderElement>().FirstOrDefault(x => x.LoaderViewData == viewData);
            if (loader != null)
            {
                await loader.SaveRecordAsync();
                return;
            }

            if (!await Elements.ValidateAsync())
            {
                return;
            }

            // A failed save is reported through CheckExecuteResult; a successful result is not
            // checked.
            var result = await viewData.Record.SaveRecordAsync();
            if (result.Failed)
            {
                await CheckExecuteResult(result);
            }
        }

        protected override void OnCancelChanges()
        {
            (Data.EditingViewData ?? Data.DefaultViewData).Record.RevertChanges();
            // Validation marks are cleared along with the reverted values.
            Elements.ClearValidations(null);
        }

        protected override void OnStoredDataChangedAsync(DataChangeSet changeSet)
        {
            Elements.StoredDataChanged(changeSet);
            // A reload runs only when there are no unsaved edits, so changes stored elsewhere do
            // not replace what the user is editing, and only when the change set touches this
            // page's data source.
            if (!Data.HasChanges && Data.DataSource != null && Data.DataSource.IsEffectedByChangeSet(changeSet))
            {
                _ = LoadRecordAsync();
            }
        }

        private void Data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(PageData.HasChanges))
            {
                HasChanges = Data.HasChanges;
            }
        }
    }
}
