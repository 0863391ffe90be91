/*
 * One record in a tree, together with the paged loading of its children. The constructor loads the
 * record into its own RecordData, derives Id from the primary key or row id, and builds a
 * NodeState from the node's entity and connections. Expanding through ToggleCollapseCommand loads
 * children: GetChildNodes picks the query to run, and GetChildrenForQuery fetches one page through
 * the data handler, stores the follow-on query in State and wraps each record in a child Node.
 * That child has this node as parent and shares the same Context. Title and Icon evaluate the
 * label and icon expressions against RecordData.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using WelriVio.AppData;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Metadata.Cpi;
using WelriVio.Services.Parameters;
using WelriVio.UI;
using WelriVio.UI.Icons;
using WelriVio.UI.Images;
using WelriVio.UI.Observables;

namespace WelriVio.Framework.UI.Trees.Nodes
{
    /// <summary>
    /// One record in a tree. Its children are the records of its node's connections, loaded a page
    /// at a time through the data handler; its title and icon come from the node's metadata.
    /// </summary>
    public class Node : ObservableBase
    {
        /// <summary>
        /// Group 1 captures the text inside ${...}; for a label "${OrderNo} - ${Description}" the
        /// matches give OrderNo and Description.
        /// </summary>
        private static readonly Regex AttributeReference = new Regex(@"\$\{([^}]+)\}");
        private bool _isExpanded;
        private bool _isSelected;
        private bool _showIsRootPin;

        public string Id { get; protected set; }
        /// <summary>
        /// Null for the top node; RelativeDepth, BreadcrumbDepth and MainAction walk up through
        /// Parent.
        /// </summary>
        public Node Parent { get; }
        public NodeContext Context { get; }
        public EntityRecord Record { get; }
        public CpiTreeNode CpiTreeNode { get; }
        public RecordData RecordData { get; }
        public NodeState State { get; }
        public bool IsRoot { get; protected set; }
        public bool IsBreadcrumb { get; }
        /// <summary>
        /// LoadChildren appends pages here, and nothing in this class removes them, so collapsing
        /// and expanding again keeps what was loaded.
        /// </summary>
        public ObservableCollection<Node> TreeChildren { get; } = new ObservableCollection<Node>();
        /// <summary>
        /// Held for the duration of GetChildNodes through BeginUpdating.
        /// </summary>
        public UpdatingState LoadingState { get; } = new UpdatingState();
        public Command ToggleCollapseCommand { get; }

        public Node(Node parent, NodeContext context, EntityRecord record, CpiTreeNode cpiTreeNode, bool isBreadcrumb)
        {
            Parent = parent;
            Context = context;
            Record = record;
            CpiTreeNode = cpiTreeNode;
            IsBreadcrumb = isBreadcrumb;
            RecordData = new RecordData(context.Logger, context.Metadata, context.DataHandler);
            RecordData.LoadRecord(context.ProjectionName, record);
            // A null record gives a null Id. Otherwise the primary key values are used, falling
            // back to the row id when no primary key can be built.
            Id = record == null ? null : (RecordData.ToPrimaryKey()?.ToKeySeparatedValues() ?? record.Row.RowId.ToString());
            // A node without an entity gets no data source.
            var dataSource = cpiTreeNode?.Entity == null ? null : EntityDataSource.FromEntity(context.Metadata, context.ProjectionName, cpiTreeNode.Entity);
            // NodeState gets no record data when there is no record, and connection entries with a
            // null Connection are dropped.
            State = new NodeState(context.Metadata, record == null ? null : RecordData, dataSource, context.Tree,
                cpiTreeNode?.Connections?.Select(x => x.Connection).Where(x => x != null));
            ToggleCollapseCommand = Command.FromAsyncMethod(ToggleCollapseAsync);
        }

        public virtual string Title
        {
            get
            {
                var label = CpiTreeNode?.Label;
                // Without an expression runner the raw label is returned; otherwise its
                // placeholders are filled from this node's record.
                return label == null || Context.ExpressionRunner == null ? label : Context.ExpressionRunner.InterpolateString(label, RecordData);
            }
        }

        public virtual UmaImage Icon
        {
            get
            {
                // Icon sets are tried in order, and only the first icon of each set is considered.
                // The first icon with no expression, or whose offline expression (preferred) or
                // expression passes for the record, wins. A missing IconSet, or no passing icon,
                // gives CircleSolid.
                foreach (var icons in CpiTreeNode?.IconSet?.Icons ?? new Dictionary<string, CpiIcon>[0])
                {
                    var icon = icons.Values.FirstOrDefault();
                    var expression = icon?.OfflineExpression ?? icon?.Expression;
                    if (icon != null && (expression == null || Context.ExpressionRunner.RunCheck(expression, RecordData, false)))
                    {
                        return IconUtils.Load(icon.Name);
                    }
                }

                return IconUtils.CircleSolid;
            }
        }

        public virtual bool IsPromotableToRoot => State.CouldHaveChildren;

        /// <summary>
        /// The pin is offered only for nodes that may have children and when the main action opens
        /// the node.
        /// </summary>
        public virtual bool IsSecondActionVisible => IsPromotableToRoot && MainAction == TreeStructureMainAction.OpenNode;

        /// <summary>
        /// The main action is inherited from the nearest ancestor; a node without a parent uses
        /// OpenNode unless a subclass overrides this.
        /// </summary>
        public virtual TreeStructureMainAction MainAction => Parent?.MainAction ?? TreeStructureMainAction.OpenNode;

        public virtual UmaImage SecondActionIcon => IconUtils.Pin;

        public virtual bool ShowIsRootPin
        {
            get => _showIsRootPin;
            set => SetProperty(ref _showIsRootPin, value);
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            private set
            {
                if (SetProperty(ref _isExpanded, value))
                {
                    // CollapsibleImage is computed from IsExpanded, so bindings to it must be told
                    // it changed too.
                    OnPropertyChanged(nameof(CollapsibleImage));
                }
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public bool ShowCollapsibleImage => State.CouldHaveChildren;

        public UmaImage CollapsibleImage => IsExpanded ? IconUtils.TriangleDown : IconUtils.CaretRight;

        /// <summary>
        /// The top node is 0, its children 1, their children 2.
        /// </summary>
        public int RelativeDepth => Parent == null ? 0 : Parent.RelativeDepth + 1;

        /// <summary>
        /// Counts the unbroken run of breadcrumb ancestors. For A (breadcrumb, no parent), then B
        /// (breadcrumb), then C (not breadcrumb): A is 1, B is 1 + 1 = 2, and C is 2 + 1 = 3,
        /// because C's parent is a breadcrumb.
        /// </summary>
        public int BreadcrumbDepth => Parent == null || !Parent.IsBreadcrumb ? (IsBreadcrumb ? 1 : 0) : Parent.BreadcrumbDepth + 1;

        public bool AreMoreItemsToLoad => State.AreMoreItemsToLoad;

        /// <summary>
        /// Loads the next page of children; returns how many were added.
        /// </summary>
        public async Task<int> LoadChildren(int pageSize)
        {
            // The sequence is taken once, so the count returned matches the nodes added.
            var nodes = (await GetChildNodes()).ToList();
            foreach (var node in nodes)
            {
                TreeChildren.Add(node);
            }

            return nodes.Count;
        }

        protected virtual async Task<IEnumerable<Node>> GetChildNodes()
        {
            // The using block releases the loading state even on an early return or an exception.
            using (BeginUpdating())
            {
                while (State.NextQuery == null && State.CurrentConnection != null)
                {
                    if (State.CurrentConnection.Query != null)
                    {
                        State.NextQuery = State.CurrentConnection.Query;
                    }
                    else
                    {
                        State.NextQuery = null;
                    }
                }

                // With no query to run, there are no further children and an empty list is
                // returned.
                if (State.NextQuery == null)
                {
                    return new List<Node>();
                }

                // Children use the current connection's node metadata, or this node's own when
                // there is no connection.
                return await GetChildrenForQuery(State.CurrentConnection?.Node ?? CpiTreeNode, State.NextQuery);
            }
        }

        protected async Task<List<Node>> GetChildrenForQuery(CpiTreeNode cpiTreeNode, EntityQuery query)
        {
            var page = query.Clone();
            // Each request asks for at most Tree.PageSize records.
            page.Take = Tree.PageSize;
            var result = await Context.DataHandler.GetRecordsAsync(page, CancellationToken.None);
            // The follow-on query is kept in State for the next load, and AreMoreItemsToLoad reads
            // from State.
            State.NextQuery = result.GetNextQuery();
            // Children loaded this way are never breadcrumbs.
            return result.Records.Select(x => new Node(this, Context, x, cpiTreeNode, false)).ToList();
        }

        protected IDisposable BeginUpdating() => LoadingState.BeginUpdating();

        private async Task ToggleCollapseAsync()
        {
            // The flag flips before loading so the arrow changes at once. Children are fetched
            // only when none are loaded yet.
            IsExpanded = !IsExpanded;
            if (IsExpanded && TreeChildren.Count == 0)
            {
                await LoadChildren(Tree.PageSize);
            }
        }

        /// <summary>
        /// The attributes a node of this kind shows: those its label refers to.
        /// </summary>
        public static string[] GetNodeAttributes(string projectionName, CpiTreeNode node)
        {
            if (node?.Label == null)
            {
                // A node without a label selects no attributes.
                return new string[0];
            }

            // Distinct means a label "${A} ${B} ${A}" gives A and B once each.
            return AttributeReference.Matches(node.Label).Cast<Match>().Select(x => x.Groups[1].Value).Distinct().ToArray();
        }
    }
}
