/*
 * Wraps a numeric technical-spec value and its attribute standard row as one summary object for
 * the UI summary framework. The constructor copies both rows from a TechnicalSpecNumeric through
 * the property setters. The static method marked SummaryLayout builds the display: the attribute
 * description on one row, then the value and its unit side by side on a second row.
 */
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Models;
using WelriVio.UI.Observables;
using WelriVio.UI.Summaries;
using System;
using System.Linq.Expressions;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    [Summary()]
    public class TechnicalSpecNumericSummary : ObjectTypeDesignationSummary
    {
        #region Constants

        public const string DefaultLayoutName = "";

        #endregion Constants

        #region Fields

        TechnicalSpecNumericRow _technicalSpecNumericRow;
        TechnicalAttribStdRow _technicalAttribStdRow;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Primary row item. The setter compares with != so assigning the row already held raises
        /// no PropertyChanged.
        /// </summary>
        [SummaryRowItem(IsPrimary = true)]
        public TechnicalSpecNumericRow TechnicalSpecNumericRow
        {
            get { return _technicalSpecNumericRow; }
            set
            {
                if (_technicalSpecNumericRow != value)
                {
                    _technicalSpecNumericRow = value;
                    OnPropertyChanged(() => TechnicalSpecNumericRow);
                }
            }
        }

        [SummaryRowItem()]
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

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Takes both rows from the given model; a null technicalSpecNumeric throws
        /// NullReferenceException on the first assignment.
        /// </summary>
        public TechnicalSpecNumericSummary(TechnicalSpecNumeric technicalSpecNumeric)
        {
            TechnicalSpecNumericRow = technicalSpecNumeric.TechnicalSpecNumericRow;
            TechnicalAttribStdRow = technicalSpecNumeric.TechnicalAttribStd;
        }

        #endregion Constructors

        #region Methods

        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            // Paths may chain through a row property, so this one reads AttribDesc on the
            // attribute standard row rather than on the spec row.
            builder.AddRow(Path(x => x.TechnicalAttribStdRow.AttribDesc));
            builder.AddRow(Path(x => x.TechnicalSpecNumericRow.ValueNo), Path(x => x.TechnicalSpecNumericRow.TechnicalUnit));
        }

        /// <summary>
        /// Turns a lambda such as x =&gt; x.TechnicalSpecNumericRow.ValueNo into a path string
        /// through ObservableUtils.Path; typing it to this class lets the compiler check each
        /// member in the chain.
        /// </summary>
        private static string Path<P>(Expression<Func<TechnicalSpecNumericSummary, P>> propertyExpression)
        {
            return ObservableUtils.Path(propertyExpression);
        }

        #endregion Methods
    }
}
