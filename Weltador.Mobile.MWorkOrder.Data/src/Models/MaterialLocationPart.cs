namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// <see cref="MaterialLocation" /> with additional part details such as part name, available, con
    /// </summary>
    public class MaterialLocationPart : MaterialLocation
    {
        /// <summary>
        /// The qty available.
        /// </summary>
        public double? QtyAvailable { get; set; }

        /// <summary>
        /// The location name.
        /// </summary>
        public string LocaName { get; internal set; }

        /// <summary>
        /// The part description.
        /// </summary>
        public string PartDesc { get; internal set; }

        /// <summary>
        /// The condition code description.
        /// </summary>
        public string ConditionCodeDesc { get; set; }
    }
}
