using System;

namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// Measurement data for an Object (Combination of object, measurement parameters and measurements)
    /// </summary>
    public class MeasurementData
    {
        /// <summary>
        /// Measurement
        /// </summary>
        public MobileObjectMeasurementRow Measurement { get; set; }

        /// <summary>
        /// Previous Object Measurement
        /// </summary>
        public MobileObjectMeasurementRow PreviousMeasurement { get; set; }

        /// <summary>
        /// Parameter
        /// </summary>
        public MeasurementParameterRow Parameter { get; set; }

        /// <summary>
        /// Equipment Object
        /// </summary>
        public EquipmentObjectRow Object { get; set; }

        /// <summary>
        /// Object Parameter
        /// </summary>
        public EquipmentObjectParamRow ObjParameter { get; set; }

        /// <summary>
        /// Test Point
        /// </summary>
        public EquipmentObjectTestPntRow ObjTestPoint { get; set; }

        /// <summary>
        /// Boolean indicating whether the measure unit is the lastest one or not
        /// </summary>
        public bool IsLatestMeasurement { get; set; }
    }
}
