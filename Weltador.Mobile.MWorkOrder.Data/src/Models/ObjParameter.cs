namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// Represents an object parameter.
    /// </summary>
    public class ObjParameter
    {
        /// <summary>
        /// The object parameter.
        /// </summary>
        public EquipmentObjectParamRow ObjParam { get; set; }

        /// <summary>
        /// The test point.
        /// </summary>
        public EquipmentObjectTestPntRow TestPoint { get; set; }

        /// <summary>
        /// The parameter.
        /// </summary>
        public MeasurementParameterRow Param { get; set; }
    }
}
