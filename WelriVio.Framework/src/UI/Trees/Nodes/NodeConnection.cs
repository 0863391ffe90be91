/*
 * Resolves one tree connection of a record into the tree node it binds to and, when a record is
 * given, an entity query over the bound array with that node's attributes selected, noting whether
 * the queried entity is online-only. NodeState builds one of these per connection.
 */
using WelriVio.AppData;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using System.Linq;

namespace WelriVio.Framework.UI.Trees.Nodes
{
    public class NodeConnection
    {
        private readonly CpiTree _tree;
        public bool IsOnlineOnly { get; }
        public CpiTreeConnection CpiTreeConnection { get; }
        public EntityQuery Query { get; }
        public CpiTreeNode Node { get; }

        public NodeConnection(IMetadata metadata, Data.RecordData record, EntityDataSource dataSource, CpiTree tree, CpiTreeConnection cpiTreeConnection)
        {
            _tree = tree;
            CpiTreeConnection = cpiTreeConnection;
            // Needs _tree to be set first; yields the first tree node whose name matches the
            // binding property, or null when the tree has no nodes or none match.
            Node = GetNode(cpiTreeConnection.Binding.Property);

            if (metadata == null || record == null)
            {
                return;
            }
            var source = dataSource.SelectArray(record.GetRemoteRow(), cpiTreeConnection.Binding.BindName);

            if (source == null)
            {
                return;
            }
            Query = new EntityQuery(source);
            Query.SelectAttributes = Trees.Nodes.Node.GetNodeAttributes(dataSource.ProjectionName, Node);
            var entitySyncPolicy = metadata.GetEntitySyncPolicy(Query.DataSource.EntityName);
            IsOnlineOnly = entitySyncPolicy == EntitySyncPolicy.OnlineOnly;
        }

        private CpiTreeNode GetNode(string name)
        {
            return _tree.Nodes?.Select(x => x.Node).Where(x => x.Name == name).FirstOrDefault();
        }
    }
}
