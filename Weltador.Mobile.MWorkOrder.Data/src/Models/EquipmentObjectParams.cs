using System;

namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// Params used for EquipmentObject service methods.
    /// </summary>
    public class EquipmentObjectParams
    {
        /// <summary>
        /// Code of the equipment object.
        /// </summary>
        public string MchCode { get; set; }

        /// <summary>
        /// Unique identifier for the measurement point.
        /// This will be a unique value per the measurement structure definition.
        /// Same value within a particular ComponentCode and its sub ComponentCodes.
        /// </summary>
        public string TestPointId { get; set; }

        /// <summary>
        /// Short description of the measurement parameter
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Unique identifier for the measurement parameter
        /// </summary>
        public string ParameterCode { get; set; }

        /// <summary>
        /// Unit of measurement
        /// </summary>
        public string UnitCode { get; set; }

        /// <summary>
        /// Last measured value for this parameter. This value
        /// is refreshed whenever a new measurement is submitted
        /// with this parameter involved.
        /// </summary>
        public double? LastValue { get; set; }

        /// <summary>
        /// Time stamp for the last measurement that included
        /// this parameter.
        /// </summary>
        public DateTime? RegDate { get; set; }
    }
}
