using System.Linq.Expressions;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Localisation;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    /// <summary>
    /// Main summary for a survey
    /// </summary>
    [Summary]
    public class SurveySummary : SummaryBase<SurveySummary>
    {
        /// <summary>
        /// Summary name for the default layout
        /// </summary>
        public const string SmallLayoutName = "";
        /// <summary>
        /// Summary name for the large layout
        /// </summary>
        public const string LargeLayoutName = "Large";

        SurveyRow _survey;
        string _name;
        string _description;

        /// <summary>
        /// survey details.
        /// </summary>
        [SummaryRowItem(IsPrimary = true)]
        public SurveyRow Survey
        {
            get { return _survey; }
            set
            {
                // Assigning the same row again raises no notification.
                if (_survey != value)
                {
                    _survey = value;
                    OnPropertyChanged(() => Survey);
                }
            }
        }

        /// <summary>
        /// The survey name
        /// </summary>
        [SummaryItem(NameResourceType = typeof(LocalisedStrings), NameResourceKey = "Name")]
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged(() => Name);
                }
            }
        }

        /// <summary>
        /// The survey description
        /// </summary>
        [SummaryItem(NameResourceType = typeof(LocalisedStrings), NameResourceKey = "Description")]
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged(() => Description);
                }
            }
        }

        /// <summary>
        /// The selected survey 
        /// </summary>
        public SelectableSurvey SelectableSurvey { get; set; }


        /// <summary>
        /// Default SurveySummary Constructor
        /// </summary>
        /// <param name="survey">The survey object get the details from</param>        
        public SurveySummary(SelectableSurvey survey)
        {
            // The survey argument must be non-null, because its members are read directly.
            SelectableSurvey = survey;
            // Survey is assigned first, because the description choice below depends on it.
            Survey = survey.Survey;
            Name = survey.Name;
            if (Survey != null)
            {
                Description = Survey.Description;
            }
            else
            {
                // With no survey row, the description falls back to the localised WorkflowEForm
                // resource.
                Description = Resources.WorkflowEForm;
            }
        }

        /// <summary>
        /// Default SurveySummary Constructor
        /// </summary>
        /// <param name="survey">The survey object get the details from</param> 
        /// <param name="entryPoint">The current survey's entry point</param>
        public SurveySummary(MobileSurvey survey, SurveyEntryPoint entryPoint)
        {
            // The survey argument must be non-null; only its inner Survey may be null.
            Survey = survey.Survey;
            // Name is null when there is no inner survey row.
            Name = survey.Survey?.SurveyName;
            // A new SelectableSurvey is built from the values already set, so Survey and Name must
            // be assigned before it.
            SelectableSurvey = new SelectableSurvey { Survey = Survey, EntryPoint = entryPoint, Name = Name };
            if (Survey != null)
            {
                Description = Survey.Description;
            }
            else
            {
                Description = Resources.WorkflowEForm;
            }
        }

        /// <summary>
        /// Sets the default layout.
        /// </summary>
        /// <param name="builder">The summary layout builder.</param>
        [SummaryLayout, SummaryLayout(Name = SmallLayoutName)]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(
                Path((SurveySummary x) => x.Name)
            );
            builder.AddRow(
                Path((SurveySummary x) => x.Description)
            );

            // Line limits are set for both the survey row description and the Description
            // property, two lines each in this layout.
            builder.SetMaxLines(Path((SurveySummary x) => x.Survey.Description), 2);
            builder.SetMaxLines(Path((SurveySummary x) => x.Description), 2);
        }

        /// <summary>
        /// Sets the large layout.
        /// </summary>
        /// <param name="builder">The summary layout builder.</param>
        [SummaryLayout(Name = LargeLayoutName)]
        public static void LargeLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(
                Path((SurveySummary x) => x.Name)
            );
            builder.AddRow(
                Path((SurveySummary x) => x.Description)
            );

            // The large layout allows four lines where the default allows two.
            builder.SetMaxLines(Path((SurveySummary x) => x.Survey.Description), 4);
            builder.SetMaxLines(Path((SurveySummary x) => x.Description), 4);
        }
    }
}
