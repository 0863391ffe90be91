using System;
using Weltador.Mobile.MWorkOrder.Data;

namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// Use to display expense information.
    /// </summary>
    public class Expense
    {
        /// <summary>
        /// Working time type of associated work order.
        /// </summary>
        public WorkOrderCostType? WorkOrderCostType { get; set; }

        /// <summary>
        /// Catalog number of associated work order
        /// </summary>
        public string CatalogNo { get; set; }

        /// <summary>
        /// Catalog description of associated work order
        /// </summary>
        public string CatalogDesc { get; set; }

        /// <summary>
        /// Quantity of associated work order
        /// </summary>
        public double? Qty { get; set; }

        /// <summary>
        /// Amount of associated work order
        /// </summary>
        public double? Amount { get; set; }

        /// <summary>
        /// Created date of associated work order
        /// </summary>
        public DateTime? CreDate { get; set; }
    }
}
