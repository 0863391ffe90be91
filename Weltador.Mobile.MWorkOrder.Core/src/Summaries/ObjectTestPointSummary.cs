/*
 * Wraps one EquipmentObjectTestPntRow as the primary row item of a summary that notifies only when
 * a different row is set. A layout registered both under SmallLayoutName and without a name shows
 * the test point's description and location side by side on one row.
 */
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    [Summary]
    public class ObjectTestPointSummary : SummaryBase<ObjectTestPointSummary>
    {
        public const string SmallLayoutName = "";
        private EquipmentObjectTestPntRow _testPoint;
        
        [SummaryRowItem(IsPrimary = true)]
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

        public ObjectTestPointSummary(EquipmentObjectTestPntRow testPoint)
        {
            // Set through the property, so a non-null row notifies during construction.
            this.TestPoint = testPoint;
        }
        
        [SummaryLayout(Name = SmallLayoutName)]
        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.TestPoint.Description), Path(x => x.TestPoint.Location));
        }
    }
}
