/*
 * Wraps one SymptomRow as a summary item and declares two static layouts that arrange its columns
 * through an ISummaryLayoutBuilder. The constructor assigns through the Symptom setter, so the
 * initial row takes the same change check and notification as any later one. Every Path lambda
 * goes through Symptom, and each line-limit call names the same SymptonDescription path used in a
 * row of its layout.
 */
using WelriVio.UI.Summaries;
using Weltador.Mobile.MWorkOrder.Data;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    [WelriVio.UI.Summaries.Summary]
    public class SymptomSummary : WelriVio.UI.Summaries.SummaryBase<Weltador.Mobile.MWorkOrder.Core.Summaries.SymptomSummary>
    {
        #region SummaryRowItems
        private Weltador.Mobile.MWorkOrder.Data.SymptomRow _symptom;
        [WelriVio.UI.Summaries.SummaryRowItem(IsPrimary = true)]
        public Weltador.Mobile.MWorkOrder.Data.SymptomRow Symptom
        {
            get { return _symptom; }
            set
            {
                // Only a row that differs under != replaces the field and raises the notification;
                // repeating the held row is a no-op.
                if (_symptom != value)
                {
                    _symptom = value;
                    OnPropertyChanged(() => Symptom);
                }
            }
        }
        #endregion

        #region Constructors
        public SymptomSummary(Weltador.Mobile.MWorkOrder.Data.SymptomRow symptom)
        {
            Symptom = symptom;
        }
        #endregion

        #region Methods
        #endregion

        #region SummaryLayouts
        [WelriVio.UI.Summaries.SummaryLayout]
        public static void DefaultLayout(WelriVio.UI.Summaries.ISummaryLayoutBuilder builder)
        {
            // The default layout builds three rows: ErrSymptom paired with SymptonDescription,
            // then ErrType, then FunctionId, each alone.
            builder.AddRow(Path(x => x.Symptom.ErrSymptom), Path(x => x.Symptom.SymptonDescription));
            builder.AddRow(Path(x => x.Symptom.ErrType));
            builder.AddRow(Path(x => x.Symptom.FunctionId));
            builder.SetMaxLines(Path(x => x.Symptom.SymptonDescription), 0);
        }
        [WelriVio.UI.Summaries.SummaryLayout(Name = "LookupField")]
        public static void LookupFieldLayout(WelriVio.UI.Summaries.ISummaryLayoutBuilder builder)
        {
            // The lookup form keeps just the pair, with SymptonDescription ahead of ErrSymptom.
            builder.AddRow(Path(x => x.Symptom.SymptonDescription), Path(x => x.Symptom.ErrSymptom));
            builder.SetMaxLines(Path(x => x.Symptom.SymptonDescription), 0);
        }
        #endregion
    }
}
