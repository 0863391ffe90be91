/*
 * Summarises one alphanumeric technical specification value together with a standard attribute
 * row. The constructor unpacks both rows from a single model object, and the layout shows the
 * attribute description above the text value. It derives from ObjectTypeDesignationSummary and
 * declares its own Path overload so that layout lambdas can name this class's properties.
 */
namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{

    using Weltador.Mobile.MWorkOrder.Data;
    using Weltador.Mobile.MWorkOrder.Data.Models;
    using WelriVio.UI.Observables;
    using WelriVio.UI.Summaries;
    using System;
    using System.Linq.Expressions;

    [Summary]
    public class TechnicalSpecAlphanumSummary : ObjectTypeDesignationSummary
    {

        public const string DefaultLayoutName = "";

        private TechnicalSpecAlphanumRow _technicalSpecAlphanumRow;

        [SummaryRowItem(IsPrimary = true)]
        public TechnicalSpecAlphanumRow TechnicalSpecAlphanumRow
        {

            get { return _technicalSpecAlphanumRow; }

            set
            {
                if (_technicalSpecAlphanumRow != value)
                {
                    _technicalSpecAlphanumRow = value;
                    OnPropertyChanged(() => TechnicalSpecAlphanumRow);
                }
            }
        }

        /// <summary>
        /// Secondary row item that holds the attribute whose description heads the layout.
        /// </summary>
        private TechnicalAttribStdRow _technicalAttribStdRow;
        [SummaryRowItem]
        public TechnicalAttribStdRow TechnicalAttribStdRow
        {

            get { return _technicalAttribStdRow; }

            set
            {
                if (_technicalAttribStdRow != value)
                {
                    _technicalAttribStdRow = value;
                    OnPropertyChanged(() => TechnicalAttribStdRow);
                }
            }
        }

        /// <summary>
        /// The model must be non-null because both rows are read from it. Each row is assigned
        /// through its setter and notifies only if it differs from the initial null.
        /// </summary>
        public TechnicalSpecAlphanumSummary(TechnicalSpecAlphnumeric technicalSpecAlphanumeric)
        {
            this.TechnicalSpecAlphanumRow = technicalSpecAlphanumeric.TechnicalSpecAlphanumRow;
            this.TechnicalAttribStdRow = technicalSpecAlphanumeric.TechnicalAttribStd;
        }

        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.TechnicalAttribStdRow.AttribDesc));
            builder.AddRow(Path(x => x.TechnicalSpecAlphanumRow.ValueText));
        }

        /// <summary>
        /// Wraps ObservableUtils.Path with this class as the source type.
        /// </summary>
        private static string Path<P>(Expression<Func<TechnicalSpecAlphanumSummary, P>> propertyExpression)
        {
            return ObservableUtils.Path<TechnicalSpecAlphanumSummary, P>(propertyExpression);
        }
    }
}
