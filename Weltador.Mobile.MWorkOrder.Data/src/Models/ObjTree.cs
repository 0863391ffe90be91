using System.Collections.Generic;
namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// Object tree
    /// </summary>
    public class ObjTree
    {
        /// <summary>
        /// Parents
        /// </summary>
        public IEnumerable<EquipmentObjectRow> Parents { get; set; }

        /// <summary>
        /// Children
        /// </summary>
        public IEnumerable<EquipmentObjectRow> Children { get; set; }

        /// <summary>
        /// Stop level
        /// </summary>
        public int StopLevel { get; set; }
    }
}
