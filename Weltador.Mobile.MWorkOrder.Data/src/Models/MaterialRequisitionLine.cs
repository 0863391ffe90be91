using System.Linq;
using Weltador.Mobile.MWorkOrder.Data;

namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// Represents a material requisition line.
    /// </summary>
    public class MaterialRequisitionLine
    {
        /// <summary>
        /// Part number.
        /// </summary>
        public string PartNo { get; set; }

        /// <summary>
        /// Part description
        /// </summary>
        public string PartDesc { get; set; }

        /// <summary>
        /// Planed quantity to issue.
        /// </summary>
        public double? QtyReq { get; set; }

        /// <summary>
        /// Quantity already handed out.
        /// </summary>
        public double? QtyIssued { get; set; }

        /// <summary>
        /// Quantity not yet issued.
        /// </summary>
        public double? QtyToIssue { get; set; }

        /// <summary>
        /// Location the part should be issued from.
        /// </summary>
        public string LocaNo { get; set; }

        /// <summary>
        /// Condition and/or status of a part.
        /// </summary>
        public string ConditionCode { get; set; }

        /// <summary>
        /// Serial Number
        /// </summary>
        public string SerialNo { get; set; }
    }
}
