/*
 * Shows a tree of records and, beside it, the page of the selected node. LoadPageAsync resolves
 * the tree metadata from the navigation parameter, picks the root node and sets up PageData with
 * its data source and filter. It then builds a NodeContext and a new RootNode, raising
 * ClearTreeDataSource before the root is replaced and RootNodeChanged after.
 * LoadNodesAndPageWithFilter loads the first nodes and selects the node the filter's item key
 * names, or the first node. SelectNodeAsync chooses the node's navigation, creates and loads that
 * page as a sub-page, and shows it as ContentPage.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.AppData;
using WelriVio.AppData.Expressions;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI.Pages;
using WelriVio.Framework.UI.Trees.Nodes;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.Services.Parameters;
using IAppParameters = WelriVio.Framework.Parameters.IAppParameters;
using WelriVio.UI.Navigation;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Prism.Events;

namespace WelriVio.Framework.UI.Trees
{
    /// <summary>
    /// A tree page: a root node over the tree's records, and beside it the page of the selected
    /// node, opened through the node's navigation.
    /// </summary>
    public class TreePage : PageBase
    {
        /// <summary>
        /// Arguments for RootNodeChanged; WithFilter tells whether the page was opened with a
        /// filter.
        /// </summary>
        public sealed class InitializedRootNode : EventArgs
        {
            public bool InitialLoad { get; set; }
            public bool WithFilter { get; set; }
        }

        private readonly IMetadata _metadata;
        private readonly IDataHandler _data;
        private readonly ILogger _logger;
        private readonly IExpressionRunner _expressionRunner;
        private readonly IPageCreator _pageCreator;
        private readonly IAppParameters _appParameters;
        private Node _rootNode;
        private Node _selectedNode;
        private PageBase _contentPage;
        /// <summary>
        /// Kept from the navigation parameter so LoadNodesAndPageWithFilter can pick the node by
        /// its item key.
        /// </summary>
        private PageValues _filter;

        public event EventHandler RootNodeChanged;
        public event EventHandler ClearTreeDataSource;

        public PageData Data { get; }
        public CpiTree CpiTree { get; private set; }
        public bool OpenSelector { get; private set; }

        public Node RootNode
        {
            get => _rootNode;
            private set => SetProperty(ref _rootNode, value);
        }

        public Node SelectedNode
        {
            get => _selectedNode;
            set
            {
                var old = _selectedNode;
                // When the value differs, the old node's flag is cleared and the new node's set,
                // so one node is selected through this setter; the same value changes nothing.
                if (SetProperty(ref _selectedNode, value))
                {
                    if (old != null)
                    {
                        old.IsSelected = false;
                    }

                    if (value != null)
                    {
                        value.IsSelected = true;
                    }
                }
            }
        }

        public PageBase ContentPage
        {
            get => _contentPage;
            private set => SetProperty(ref _contentPage, value);
        }

        public TreePage(IEventAggregator eventAggregator, IDialogService dialogService, IMetadata metadata, IDataHandler data, ILogger logger,
            IExpressionRunner expressionRunner, IPageCreator pageCreator, IAppParameters appParameters)
            : base(eventAggregator, dialogService)
        {
            _metadata = metadata;
            _data = data;
            _logger = logger;
            _expressionRunner = expressionRunner;
            _pageCreator = pageCreator;
            _appParameters = appParameters;
            Classification = PageClassification.Tree;
            // The page data refers back to this page.
            Data = new PageData(logger, metadata, data) { Page = this };
        }

        public override Task<bool> LoadPageAsync(NavigationParameter parameter)
        {
            var navParam = parameter as MetadataPageNavParam;
            CpiTree = _metadata.FindTree(navParam?.ProjectionName, navParam?.Page);
            // Prefers the node flagged Root, otherwise the first listed node. For nodes [Customer,
            // Order(Root)] the root is Order; with no flag it is Customer.
            var rootCpiNode = CpiTree?.Nodes?.Select(x => x.Node).FirstOrDefault(x => x?.Root == true) ?? CpiTree?.Nodes?.FirstOrDefault()?.Node;
            if (rootCpiNode == null)
            {
                // No tree or no nodes returns false before any page property is changed.
                return Task.FromResult(false);
            }

            // CpiTree is non-null here, since the root node came from it.
            ProjectionName = navParam.ProjectionName;
            Name = CpiTree.Name;
            Title = CpiTree.Label;
            OpenSelector = navParam.OpenSelector;
            _filter = navParam.Filter;
            Data.DataSource = EntityDataSource.FromEntity(_metadata, ProjectionName, rootCpiNode.Entity);
            Data.Filter = _filter;

            // Only the attributes the root label refers to are selected.
            var query = new EntityQuery(Data.DataSource) { SelectAttributes = Node.GetNodeAttributes(ProjectionName, rootCpiNode) };
            var context = new NodeContext(ProjectionName, Data, CpiTree, _metadata, _data, _expressionRunner, _logger, EventAggregator, DialogService);
            // Listeners are told to drop the old tree first, and the selection is cleared so no
            // node of the old tree stays selected.
            ClearTreeDataSource?.Invoke(this, EventArgs.Empty);
            SelectedNode = null;
            // The main action comes from the app parameters.
            RootNode = new RootNode(context, rootCpiNode, query, _appParameters.GetTreeStructureMainAction());
            RootNodeChanged?.Invoke(this, new InitializedRootNode { InitialLoad = true, WithFilter = _filter != null });
            return Task.FromResult(true);
        }

        /// <summary>
        /// Loads the tree's first nodes and selects the one the page's filter names, opening its page.
        /// </summary>
        public static async Task LoadNodesAndPageWithFilter(TreePage page, Tree tree)
        {
            // Nodes are loaded first so there is something to select.
            await tree.LoadMoreNodes();
            var key = page._filter?.ItemKey;
            // Without a filter or item key the first node is chosen; a key that matches no node
            // selects nothing.
            var node = key == null ? tree.FirstOrDefault() : tree.GetNodeWithId(key);
            if (node != null)
            {
                await page.SelectNodeAsync(node);
            }
        }

        /// <summary>
        /// Selects the node and shows the page its navigation leads to.
        /// </summary>
        public async Task<bool> SelectNodeAsync(Node node)
        {
            SelectedNode = node;
            // The first entry whose expression passes for the node's record is used, otherwise the
            // entry marked Default; an entry without an expression is reached only as the default.
            // A null node leaves navigate null.
            var navigate = node?.CpiTreeNode?.Navigate?
                .FirstOrDefault(x => x.Expression != null && _expressionRunner.RunCheck(x.Expression, node.RecordData, false))
                ?? node?.CpiTreeNode?.Navigate?.FirstOrDefault(x => x.Default);
            if (navigate?.Navigate?.PageName == null)
            {
                // Nowhere to navigate clears the content page, though the node stays selected.
                ContentPage = null;
                return false;
            }

            // The filter is built from the navigation's filters and the record's values only when
            // the record has a remote row; otherwise the page opens unfiltered.
            var filter = node.RecordData.GetRemoteRow() == null ? null : PageValues.FromRecordData(navigate.Navigate.Filters, node.RecordData);
            // Without its own projection the navigation uses the tree's.
            var navParam = new MetadataPageNavParam(navigate.Navigate.Projection ?? ProjectionName, navigate.Navigate.PageName, filter);
            var page = _pageCreator.CreatePage(navParam);
            if (page == null)
            {
                // When no page is created, the previous content page stays shown.
                return false;
            }

            page.IsSubPage = true;
            var loaded = await page.LoadPageAsync(navParam);
            // The page is shown even when loading returned false, and that result is passed back.
            ContentPage = page;
            return loaded;
        }

        public void ClearLastVisibleNodeIds()
        {
            // Assigning null to this view-state key, made from the tree's Name, clears the stored
            // node ids.
            Data.ViewState.Assign(Name + ".lastVisibleNodeIds", null);
        }

        public override async void OnNavigatedTo(NavigatedToArgs args)
        {
            base.OnNavigatedTo(args);
            // Only new and refresh navigation rebuild the tree; other modes keep the current one.
            if (args.NavigationMode == NavigationMode.New || args.NavigationMode == NavigationMode.Refresh)
            {
                await LoadPageAsync(NavigationParameter.FromNavigationParameter<MetadataPageNavParam>(args.Parameter));
            }
        }
    }
}
