using System.Collections.Generic;
using System.Linq;

namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// Represents a node in the cadastral structure hierarchically.
    /// Dm_object_pool_v_uiv:
    /// Object1: The object itself
    /// Object2: Direct parent of the object
    /// Level: The object's level in the structure where root structure being level 1
    /// </summary>
    public class ObjStructureItem
    {
        /// <summary>
        /// Represents a new instance of <see cref="ObjStructureItem" />.
        /// </summary>
        /// <param name="obj">Equipment Object row</param>
        /// <param name="level">Level in the structure</param>
        public ObjStructureItem(EquipmentObjectRow obj, int level)
        {
            // Level and Object are fixed at construction; Children and HasChildren are set later.
            Object = obj;
            Level = level;
        }

        /// <summary>
        /// The level in the structure
        /// </summary>
        public int Level { get; }

        /// <summary>
        /// The object which this item represents
        /// </summary>
        public EquipmentObjectRow Object { get; }

        /// <summary>
        /// Does this item have child nodes
        /// </summary>
        public bool HasChildren { get; set; }

        /// <summary>
        /// Child nodes of the object represented by this structure item.
        /// </summary>
        public IEnumerable<ObjStructureItem> Children { get; set; }

        /// <summary>
        /// Gets the total child count of the current node including itself.
        /// </summary>
        /// <param name="tree">Structure item</param>
        /// <returns></returns>
        public int CountAllChildren(ObjStructureItem tree = null)
        {
            // A null argument means this node; a node's Children must not be null or Count throws.
            IEnumerable<ObjStructureItem> _items = tree == null ? Children : tree.Children;
            // Counts descendants only, not the node itself: a root with 2 children, one of which
            // has 3, gives 5.
            int _count = _items.Count();
            foreach(ObjStructureItem _item in _items)
            {
                // Recursion depth follows the tree depth, and a cycle in Children would never end.
                _count += CountAllChildren(_item);
            }

            return _count;
        }
    }
}
