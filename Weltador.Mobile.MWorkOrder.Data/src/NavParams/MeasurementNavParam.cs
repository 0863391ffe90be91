/*
 * Carries measurement point and meter identifiers to a measurement screen, together with an
 * optional summary point and a nullable flip value for a related summary meter. Unlike most
 * parameter types alongside it, every property here has a public setter, so values can be changed
 * after a factory builds the object.
 */
using System.Runtime.Serialization;
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.UI;

namespace Weltador.Mobile.MWorkOrder.Data.NavParams
{
    [DataContract]
    public class MeasurementNavParam : NavigationParameter<MeasurementNavParam>
    {
        [DataMember]
        public string ParameterCode { get; set; }
        [DataMember]
        public long TestPntSeq { get; set; }
        [DataMember]
        public long ValueSeq { get; set; }
        [DataMember]
        public string MeterId { get; set; }
        [DataMember]
        public string SummaryParameterCode { get; set; }
        [DataMember]
        public long SummaryTestPntSeq { get; set; }
        [DataMember]
        public double? SummaryMeterFlipValue { get; set; }

        public MeasurementNavParam()
        {
        }

        /// <summary>
        /// Copies all seven arguments unchanged; summaryMeterFlipValue may be null.
        /// </summary>
        public static MeasurementNavParam ForNewMeasurement(string paramCode, long testPntSeq, long valueSeq, string meterId, string summaryParameterCode, long summaryTestPntSeq, double? summaryMeterFlipValue)
        {
            return new MeasurementNavParam()
            {
                ParameterCode = paramCode,
                ValueSeq = valueSeq,
                TestPntSeq = testPntSeq,
                MeterId = meterId,
                SummaryParameterCode = summaryParameterCode,
                SummaryTestPntSeq = summaryTestPntSeq,
                SummaryMeterFlipValue = summaryMeterFlipValue
            };
        }

        /// <summary>
        /// Takes only the value sequence (the row's ValuesSeq), test point and meter id, so
        /// measurement must not be null; ParameterCode and the summary fields stay null or 0.
        /// </summary>
        public static MeasurementNavParam FromReading(MobileObjectMeasurementRow measurement)
        {
            return new MeasurementNavParam()
            {
                ValueSeq = measurement.ValuesSeq,
                TestPntSeq = measurement.TestPntSeq,
                MeterId = measurement.MeterId
            };
        }
    }
}
