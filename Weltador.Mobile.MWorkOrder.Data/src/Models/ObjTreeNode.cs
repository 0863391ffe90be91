using System.Collections.Generic;
namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// Represents an object structure item with child elements.
    /// </summary>
    public class ObjTreeNode
    {
        /// <summary>
        /// The object.
        /// </summary>
        public EquipmentObjectRow Object { get; set; }

        /// <summary>
        /// Child node ids.
        /// </summary>
        public IEnumerable<ObjTreeNode> Children { get; set; }
    }
}
