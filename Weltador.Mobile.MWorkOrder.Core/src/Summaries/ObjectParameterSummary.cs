/*
 * Bundles four rows about one measured parameter into one summary: a test point, the object
 * parameter, the measurement parameter and the latest measurement. Each row sits behind a setter
 * that notifies only when the reference changes. The four-argument constructor fills all four
 * through those setters, and the parameterless one leaves them null. One layout method, registered
 * twice, arranges the data as two rows of two values each.
 */
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    [Summary]
    public class ObjectParameterSummary : SummaryBase<ObjectParameterSummary>
    {
        /// <summary>
        /// Used as the name of the second layout registration on DefaultLayout.
        /// </summary>
        public const string SmallLayoutName = "";
        private EquipmentObjectTestPntRow _testPoint;
        private EquipmentObjectParamRow _objParameter;
        private MeasurementParameterRow _parameter;
        private MobileObjectMeasurementRow _lastMeasurement;
        
        [SummaryRowItem]
        public EquipmentObjectTestPntRow TestPoint
        {
            get { return this._testPoint; }
            set
            {
                if (this._testPoint != value)
                {
                    this._testPoint = value;
                    this.OnPropertyChanged(() => this.TestPoint);
                }
            }
        }

        [SummaryRowItem]
        public EquipmentObjectParamRow ObjParameter
        {
            get { return this._objParameter; }
            set
            {
                if (this._objParameter != value)
                {
                    this._objParameter = value;
                    this.OnPropertyChanged(() => this.ObjParameter);
                }
            }
        }

        [SummaryRowItem]
        public MeasurementParameterRow Parameter
        {
            get { return this._parameter; }
            set
            {
                if (this._parameter != value)
                {
                    this._parameter = value;
                    this.OnPropertyChanged(() => this.Parameter);
                }
            }
        }

        /// <summary>
        /// LastMeasurement is the only one of the four marked as the primary row item; the other
        /// three are plain row items.
        /// </summary>
        [SummaryRowItem(IsPrimary = true)]
        public MobileObjectMeasurementRow LastMeasurement
        {
            get { return this._lastMeasurement; }
            set
            {
                if (this._lastMeasurement != value)
                {
                    this._lastMeasurement = value;
                    this.OnPropertyChanged(() => this.LastMeasurement);
                }
            }
        }

        /// <summary>
        /// Leaves all four row properties null until a caller assigns them.
        /// </summary>
        public ObjectParameterSummary()
        {
        }

        public ObjectParameterSummary(EquipmentObjectTestPntRow testPoint, EquipmentObjectParamRow objParameter, MeasurementParameterRow parameter, MobileObjectMeasurementRow lastMeasurement)
        {
            this.TestPoint = testPoint;
            this.ObjParameter = objParameter;
            this.Parameter = parameter;
            // A null last measurement is replaced by a new empty MobileObjectMeasurementRow, so
            // after this constructor LastMeasurement is never null and the RecordedValue path is
            // read from an empty row instead of a null one.
            this.LastMeasurement = lastMeasurement != null ? lastMeasurement : new MobileObjectMeasurementRow();
        }

        [SummaryLayout]
        [SummaryLayout(Name = SmallLayoutName)]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            // The first row pairs the parameter description with the object parameter's RegDate,
            // and the second pairs the test point description with the last recorded value.
            builder.AddRow(Path(x => x.Parameter.Description), Path(x => x.ObjParameter.RegDate));
            builder.AddRow(Path(x => x.TestPoint.Description), Path(x => x.LastMeasurement.RecordedValue));
        }          
    }
}
