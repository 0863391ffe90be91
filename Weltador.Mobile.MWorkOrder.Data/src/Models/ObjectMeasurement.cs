namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// Object measurement along with other details.
    /// </summary>
    public class ObjectMeasurement
    {
        /// <summary>
        /// Mobile Object Measurement record
        /// </summary>
        public MobileObjectMeasurementRow Measurement { get; set; }

        /// <summary>
        /// Equipment Object record
        /// </summary>
        public EquipmentObjectRow EquipmentObject { get; set; }

        /// <summary>
        /// A constructor to create a new instance of ObjMeasurement with Mobile Object Measurement record and Equipment Object record.
        /// </summary>
        /// <param name="measurement">Mobile Object Measurement record.</param>
        /// <param name="equipObject">Equipment Object record.</param>
        public ObjectMeasurement(MobileObjectMeasurementRow measurement, EquipmentObjectRow equipObject)
        {
            // Both records are stored as given, with no check that the measurement belongs to the
            // object.
            Measurement = measurement;
            EquipmentObject = equipObject;
        }
    }
}
