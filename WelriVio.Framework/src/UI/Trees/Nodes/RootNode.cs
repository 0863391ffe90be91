/*
 * Builds the top node of a tree in one of two modes: with a children query it is marked as root
 * and loads its children through that query, and with a list of records it lays them out as a
 * single chain, the first record as its only child and each later record nested below the one
 * before through ShellNode. GetChildNodes picks the mode by whether a record list was given.
 */
using WelriVio.AppData;
using WelriVio.Framework.Data;
using WelriVio.Localization;
using WelriVio.Metadata.Cpi;
using WelriVio.Services.Parameters;
using WelriVio.UI.Icons;
using WelriVio.UI.Images;
using WelriVio.Utility;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WelriVio.Framework.UI.Trees.Nodes
{
    public class RootNode : Node
    {
        private readonly IList<EntityRecord> _descendants;
        private bool _showIsRootPin;
        private bool _loadedShellNode;

        public override string Title
        {
            get
            {
                return Strings.Top;
            }
        }

        public override UmaImage Icon
        {
            get
            {
                return IconUtils.CircleSolid.NewWithColor(UmaColors.WeltadorPurple);
            }
        }

        public override bool IsPromotableToRoot => true;

        public override bool IsSecondActionVisible
        {
            get
            {
                return MainAction is TreeStructureMainAction.OpenNode;
            }
        }

        public override TreeStructureMainAction MainAction { get; }

        public override bool ShowIsRootPin
        {
            get => _showIsRootPin;
            set
            {
                // Forwards to the base setter only when the value changes, so repeated sets with
                // the same value do nothing.
                if (_showIsRootPin != value)
                {
                    _showIsRootPin = value;
                    base.ShowIsRootPin = value;
                }
            }
        }

        public override UmaImage SecondActionIcon
        {
            get
            {
                return IconUtils.Pin;
            }
        }

        public RootNode(NodeContext context, CpiTreeNode rootCpiNode, EntityQuery childrenQuery, TreeStructureMainAction mainAction) :
            base(null, context, null, rootCpiNode, false)
        {
            Id = "RootNode";
            IsRoot = true;
            // Seeds the state's next query so the first GetChildNodes call loads the root's
            // children through it.
            State.NextQuery = childrenQuery;
            MainAction = mainAction;
        }

        public RootNode(NodeContext context, CpiTreeNode rootCpiNode, IList<EntityRecord> descendants, TreeStructureMainAction mainAction) :
            base(null, context, null, rootCpiNode, false)
        {
            Id = "RootNode";
            // The list is kept by reference and consumed: records are removed from it here and by
            // the ShellNodes it is handed to.
            _descendants = descendants;
            MainAction = mainAction;
        }

        protected override async Task<IEnumerable<Node>> GetChildNodes()
        {
            return _descendants == null ? await GetChildNodesNormally() : GetChildNodeFromRecords();
        }

        private IEnumerable<Node> GetChildNodeFromRecords()
        {
            var nodes = new List<Node>();
            // Only the first call yields a child; later calls return an empty list, since the rest
            // of the chain hangs below that single child.
            if (!_loadedShellNode)
            {
                using (BeginUpdating())
                {
                    var rootRecord = _descendants[0];
                    _descendants.RemoveAt(0);
                    // For records [A, B, C], A is taken and [B, C] remains, so A becomes a
                    // ShellNode that will take B next; for [A] alone, A becomes a plain Node.
                    if (_descendants.Count > 0)
                    {
                        nodes.Add(new ShellNode(this, Context, rootRecord, CpiTreeNode, _descendants));
                    }
                    else
                    {
                        nodes.Add(new Node(this, Context, rootRecord, CpiTreeNode, false));
                    }
                }
                _loadedShellNode = true;
            }
            return nodes;
        }

        private async Task<IEnumerable<Node>> GetChildNodesNormally()
        {
            var nodes = new List<Node>();
            if (State.NextQuery != null)
            {
                using (BeginUpdating())
                {
                    nodes = await GetChildrenForQuery(CpiTreeNode, State.NextQuery);
                }
            }
            return nodes;
        }
    }
}
