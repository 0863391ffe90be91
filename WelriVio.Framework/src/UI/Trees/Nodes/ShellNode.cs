/*
 * Stands for one record in a chain of records shared through one list: each time its children are
 * asked for, it removes the list's first record and returns it as a single child, a further
 * ShellNode while records remain and a plain Node for the last.
 */
using WelriVio.AppData;
using WelriVio.Metadata.Cpi;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WelriVio.Framework.UI.Trees.Nodes
{
    public class ShellNode : Node
    {
        private readonly IList<EntityRecord> _descendants;

        public ShellNode(Node parent, NodeContext context, EntityRecord record, CpiTreeNode cpiTreeNode, IList<EntityRecord> descendants) :
            base(parent, context, record, cpiTreeNode, true)
        {
            _descendants = descendants;
        }

        protected override Task<IEnumerable<Node>> GetChildNodes()
        {
            if (_descendants.Count == 0)
            {
                return Task.FromResult<IEnumerable<Node>>(new List<Node>());
            }
            var record = _descendants[0];
            _descendants.RemoveAt(0);
            if (_descendants.Count > 0)
            {
                var shellNode = new ShellNode(this, Context, record, CpiTreeNode, _descendants);
                return Task.FromResult<IEnumerable<Node>>(new List<Node> { shellNode });
            }
            var node = new Node(this, Context, record, CpiTreeNode, true);
            return Task.FromResult<IEnumerable<Node>>(new List<Node> { node });
        }

        /// <summary>
        /// Builds a plain Node with the same parent, context, record and tree node, passing false
        /// where this shell passes true to its base.
        /// </summary>
        public Node ConvertToNode()
        {
            return new Node(Parent, Context, Record, CpiTreeNode, false);
        }
    }
}
