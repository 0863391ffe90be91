using System.Linq.Expressions;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Localisation;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    /// <summary>
    /// Main summary about Questionnaire.
    /// </summary>
    [Summary]
    public class QuestionnaireSummary : SummaryBase<QuestionnaireSummary>
    {
        /// <summary>
        /// Summary name for the default layout
        /// </summary>
        public const string SmallLayoutName = "";
        /// <summary>
        /// Summary name for the large layout
        /// </summary>
        public const string LargeLayoutName = "Large";

        SurveyRow _questionnaireDetail;

        /// <summary>
        /// Questionnaire details.
        /// </summary>
        [SummaryRowItem(IsPrimary = true)]
        public SurveyRow Questionnaire
        {
            get { return _questionnaireDetail; }
            set 
            {
                // Assigning the same row again raises no notification.
                if (_questionnaireDetail != value)
                {
                    _questionnaireDetail = value;
                    OnPropertyChanged(() => Questionnaire);
                }
            }
        }


        /// <summary>
        /// Default QuestionnaireSummary Constructor.
        /// </summary>
        /// <param name="questionnaire">Questionnaire</param>
        public QuestionnaireSummary(SurveyRow questionnaire)
        {
            // The row goes through the setter, so a notification is raised during construction as
            // well.
            Questionnaire = questionnaire;
        }

        /// <summary>
        /// Sets the default layout.
        /// </summary>
        /// <param name="builder">The summary layout builder.</param>
        [SummaryLayout, SummaryLayout(Name = SmallLayoutName)]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {

            builder.AddRow(
                Path((QuestionnaireSummary x) => x.Questionnaire.SurveyName)
            );
            builder.AddRow(
                Path((QuestionnaireSummary x) => x.Questionnaire.Description)
            );

            // The description is limited to two lines on the small card.
            builder.SetMaxLines(Path((QuestionnaireSummary x) => x.Questionnaire.Description), 2);
        }

        /// <summary>
        /// Sets the large layout.
        /// </summary>
        /// <param name="builder">The summary layout builder.</param>
        [SummaryLayout(Name = LargeLayoutName)]
        public static void LargeLayout(ISummaryLayoutBuilder builder)
        {

            builder.AddRow(
                Path((QuestionnaireSummary x) => x.Questionnaire.SurveyName)
            );
            builder.AddRow(
                Path((QuestionnaireSummary x) => x.Questionnaire.Description)
            );

            // The large layout allows four description lines where the default allows two.
            builder.SetMaxLines(Path((QuestionnaireSummary x) => x.Questionnaire.Description), 4);
        }
    }
}
