/*
 * Holds, read-only, the projection name, page data, tree definition and the services that tree
 * nodes share, so that one object can be handed from a node to the nodes it creates, as RootNode
 * and ShellNode pass their Context on to each child.
 */
using WelriVio.AppData;
using WelriVio.AppData.Expressions;
using WelriVio.Framework.Data;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Prism.Events;

namespace WelriVio.Framework.UI.Trees.Nodes
{
    public class NodeContext
    {
        /// <summary>
        /// Every argument is stored as given, with no null checks, so a missing service only shows
        /// up when a node first uses it.
        /// </summary>
        public NodeContext(
            string projectionName,
            PageData pageData,
            CpiTree tree,
            IMetadata metadata,
            IDataHandler dataHandler,
            IExpressionRunner expressionRunner,
            ILogger logger,
            IEventAggregator eventAggregator,
            IDialogService dialogService)
        {
            ProjectionName = projectionName;
            PageData = pageData;
            Tree = tree;
            Metadata = metadata;
            DataHandler = dataHandler;
            ExpressionRunner = expressionRunner;
            Logger = logger;
            EventAggregator = eventAggregator;
            DialogService = dialogService;
        }

        public string ProjectionName { get; }
        public PageData PageData { get; }
        public CpiTree Tree { get; }
        public IMetadata Metadata { get; }
        public IDataHandler DataHandler { get; }
        public IExpressionRunner ExpressionRunner { get; }
        public ILogger Logger { get; }
        public IEventAggregator EventAggregator { get; }
        public IDialogService DialogService { get; }
    }
}
