/*
 * Tracks which of a node's child connections is being loaded: each connection is wrapped as a
 * NodeConnection and queued, the first is made current at once, and clearing NextQuery moves on to
 * the next until none remain.
 */
using WelriVio.AppData;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using System.Collections.Generic;
using System.Linq;

namespace WelriVio.Framework.UI.Trees.Nodes
{
    public class NodeState
    {
        public bool HasOnlineOnlyConnection { get; }
        private readonly IList<NodeConnection> _remainingConnections = new List<NodeConnection>();
        private readonly IList<NodeConnection> _allConnections = new List<NodeConnection>();

        public NodeState(IMetadata metadata, Data.RecordData record, EntityDataSource dataSource, CpiTree tree,
            IEnumerable<CpiTreeConnection> connections)
        {
            // With no connections the state stays empty: CurrentConnection is null and
            // CouldHaveChildren is false.
            if (connections == null)
            {
                return;
            }

            foreach (var connection in connections)
            {
                var nodeConnection = new NodeConnection(metadata, record, dataSource, tree, connection);
                if (nodeConnection.IsOnlineOnly)
                {
                    HasOnlineOnlyConnection = true;
                }
                _allConnections.Add(nodeConnection);
                _remainingConnections.Add(nodeConnection);
            }
            IncrementConnection();
        }
        /// <summary>
        /// With connections A and B, construction makes A current and leaves [B]; the first null
        /// NextQuery makes B current, and the second sets CurrentConnection to null.
        /// </summary>
        private void IncrementConnection()
        {
            if (_remainingConnections.Any())
            {
                CurrentConnection = _remainingConnections.ElementAt(0);
                _remainingConnections.RemoveAt(0);
            }
            else
            {
                CurrentConnection = null;
            }
        }

        public NodeConnection CurrentConnection { get; private set; }
        private EntityQuery _nextQuery;
        public EntityQuery NextQuery
        {
            get => _nextQuery;
            set
            {
                _nextQuery = value;
                if (_nextQuery == null)
                {
                    IncrementConnection();
                }
            }
        }
        /// <summary>
        /// True while a page of the current connection is pending or a connection is still current.
        /// </summary>
        public bool AreMoreItemsToLoad => NextQuery != null || CurrentConnection != null;

        public bool CouldHaveChildren => _allConnections.Count > 0;
    }
}
