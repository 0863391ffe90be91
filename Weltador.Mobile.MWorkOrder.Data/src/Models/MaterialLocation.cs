namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// Represents a material location and holds the material location information.
    /// </summary>
    /// <remarks>
    /// DIFFERENT FROM sql material location row.
    /// </remarks>
    public class MaterialLocation
    {
        /// <summary>
        /// The part number.
        /// </summary>
        public string PartNo { get; set; }

        /// <summary>
        /// The quantity in hand.
        /// </summary>
        public double? QtyOnHand { get; set; }

        /// <summary>
        /// The quantity reserved.
        /// </summary>
        public double? QtyReserved { get; set; }

        /// <summary>
        /// The valid organization number.
        /// </summary>
        public string Contract { get; set; }

        /// <summary>
        /// The valid location number.
        /// </summary>
        public string LocationNo { get; set; }

        /// <summary>
        /// A key reference identifying a condition code within a condition code class.
        /// This-together with the condition code class-defines a part's condition.
        /// </summary>
        public string ConditionCode { get; set; }

        /// <summary>
        /// The activity Identity.
        /// </summary>
        public double? ActivitySeq { get; set; }
    }
}
