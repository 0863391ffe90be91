/*
 * Summarises a material requisition line by pairing a mobile requisition row with a maintenance
 * requisition row, and shows the quantity still to issue. The constructor stores both rows, then
 * works out Calc once from the mobile row. Calc is a plain field, so later edits to that row leave
 * it unchanged unless it is assigned again. The layout draws fields from both rows.
 */
namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    using WelriVio.UI.Observables;
    using WelriVio.UI.Summaries;
    using Weltador.Mobile.MWorkOrder.Data;
    using Weltador.Mobile.MWorkOrder.Localisation;
    using System;
    using System.Linq.Expressions;

    [Summary]
    public class StockOrderRequisitionLineSummary : StockSummaryBase
    {
        public const string DefaultLayoutName = "";

        private MobileMaterialReqLineRow _mobileMaterialOrder;
        [SummaryRowItem(IsPrimary = true)]
        public MobileMaterialReqLineRow MobileMaterialOrder
        {
            get { return _mobileMaterialOrder; }
            set
            {
                if (_mobileMaterialOrder != value)
                {
                    _mobileMaterialOrder = value;
                    OnPropertyChanged(() => MobileMaterialOrder);
                }
            }
        }

        private MaintMaterialReqLineRow _maintMaterialReqLine;
        [SummaryRowItem]
        public MaintMaterialReqLineRow MaintMaterialReqLine
        {
            get { return _maintMaterialReqLine; }
            set
            {
                if (_maintMaterialReqLine != value)
                {
                    _maintMaterialReqLine = value;
                    OnPropertyChanged(() => MaintMaterialReqLine);
                }
            }
        }

        private double _calc;
        [SummaryItem]
        public double Calc
        {
            get
            {
                return _calc;
            }
            set 
            {
                // A change counts only when the difference exceeds float.Epsilon, the smallest
                // positive single. In practice any real difference notifies. A NaN value fails the
                // comparison and is not stored.
                if(Math.Abs(_calc - value) > float.Epsilon)
                {
                    _calc = value;
                    OnPropertyChanged(() => Calc);
                }
            }
        }
        public StockOrderRequisitionLineSummary(MobileMaterialReqLineRow stockOrder, MaintMaterialReqLineRow maintMaterialReqLine)
        {
            this.MobileMaterialOrder = stockOrder;
            this.MaintMaterialReqLine = maintMaterialReqLine;
            
            // Missing quantities count as zero. PlanQty 10 and QtyIssued 4 give 6, and PlanQty
            // null with QtyIssued 3 gives -3. stockOrder must be non-null because its fields are
            // read here.
            double planQty = this.MobileMaterialOrder.PlanQty ?? 0;
            double qtyIssued = this.MobileMaterialOrder.QtyIssued ?? 0;

            this.Calc = planQty - qtyIssued;
        }

        [SummaryLayout]
        [SummaryLayout(Name = DefaultLayoutName)]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.Calc), Path(x => x.MobileMaterialOrder.WoNo));
            builder.AddRow(Path(x => x.MaintMaterialReqLine.DateRequired), Path(x => x.MobileMaterialOrder.MaintMaterialOrderNo));
        }

        /// <summary>
        /// Typed to this class so that layout lambdas can reach its own properties, which the
        /// StockSummaryBase type argument does not declare.
        /// </summary>
        private static string Path<P>(Expression<Func<StockOrderRequisitionLineSummary,P>> propertyExpression)
        {
            return ObservableUtils.Path<StockOrderRequisitionLineSummary, P>(propertyExpression);
        }
    }
}
