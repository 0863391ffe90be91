/*
 * Presents a root node's children as a flat, observable list: assigning RootNode copies the
 * current TreeChildren in order, then follows that collection's add and remove notifications to
 * stay in step. LoadMoreNodes asks the root node for another page of children under a reentry
 * lock, and the loaded children arrive here through those same notifications.
 */
using WelriVio.Framework.UI.Trees.Nodes;
using WelriVio.Utility;
using WelriVio.UI.Observables;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;

namespace WelriVio.Framework.UI.Trees
{
    public class Tree : ViewableCollection<Node>
    {
        /// <summary>
        /// Number of children requested from the root node per LoadMoreNodes call.
        /// </summary>
        public const int PageSize = 50;
        public UpdatingState LoadingState { get; } = new UpdatingState();

        private Node _rootNode;
        public Tree(Node rootNode)
        {
            this.RootNode = rootNode;
        }

        public Node RootNode
        {
            get { return _rootNode; }
            set
            {
                // Assigning the same node does nothing, so the handler is never subscribed twice.
                // The old node is unsubscribed and the list cleared before copying, so a replaced
                // node's later changes don't reach this list.
                if (_rootNode != value)
                {
                    if(_rootNode != null)
                    {
                        _rootNode.TreeChildren.CollectionChanged -= TreeChildren_CollectionChanged;
                        this.Clear();
                    }
                    _rootNode = value;
                    for (int index = 0; index < _rootNode.TreeChildren.Count; index++)
                    {
                        this.Insert(index, _rootNode.TreeChildren[index]);
                    }
                    _rootNode.TreeChildren.CollectionChanged += TreeChildren_CollectionChanged;
                }
            }
        }
        public event EventHandler LoadedMoreItems;

        /// <summary>
        /// Callers can set it but only this class reads it, so outside code can also block loading;
        /// while true, LoadMoreNodes returns 0 without calling LoadChildren.
        /// </summary>
        public bool LoadMoreLock { private get; set; }
        public async Task<int> LoadMoreNodes()
        {
            int result = 0;
            if (!LoadMoreLock)
            {
                LoadMoreLock = true;
                try
                {
                    using (LoadingState.BeginUpdating())
                    {
                        result = await _rootNode.LoadChildren(PageSize);
                    }
                    // The event fires and the lock is released only after the load ends; if
                    // LoadChildren throws, the lock is still released.
                    LoadedMoreItems?.Invoke(this, EventArgs.Empty);
                }
                finally
                {
                    LoadMoreLock = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Swaps the page's selected node for the instance in the given collection with the same
        /// Id, so later reference comparisons match; if no node has that Id, returns null and
        /// leaves the page's selection unchanged.
        /// </summary>
        public static Node GetSelectedNode(ViewableCollection<Node> tree, TreePage treePage)
        {
            if (treePage.SelectedNode == null)
            {
                return null;
            }
            else
            {
                Node nodeInAccountingYearTree = tree.FirstOrDefault(x => x.Id == treePage.SelectedNode.Id);
                if (nodeInAccountingYearTree != null && treePage.SelectedNode != nodeInAccountingYearTree)
                {
                    treePage.SelectedNode = nodeInAccountingYearTree;
                }
                return nodeInAccountingYearTree;
            }
        }

        public Node GetNodeWithId(string id)
        {
            // Null, empty or whitespace ids return null without searching.
            if (string.IsNullOrWhiteSpace(id))
            {
                return null;
            }
            return this.FirstOrDefault(x => x.Id == id);
        }

        private void TreeChildren_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are mirrored. Added items keep their source positions: two items
            // added at starting index 3 are inserted at 3 and 4.
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null)
            {
                for (int index = 0; index < e.NewItems.Count; index++)
                {
                    int newPosition = e.NewStartingIndex + index;
                    this.Insert(newPosition, (Node)e.NewItems[index]);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
            {
                for (int index = 0; index < e.OldItems.Count; index++)
                {
                    // Removal goes by node reference, not by the event's index.
                    this.Remove((Node)e.OldItems[index]);
                }
            }
        }
    }
}
