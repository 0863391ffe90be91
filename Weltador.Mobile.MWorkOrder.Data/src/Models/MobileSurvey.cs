using System.Collections.Generic;

namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// A survey with its mobile details. Questions, alternative items, child surveys and the
    /// previous answers are filled only when the survey data is requested.
    /// </summary>
    public class MobileSurvey
    {
        public SurveyRow Survey { get; set; }
        public SurveyMobileDetailsRow SurveyMobileDetails { get; set; }
        public SurveyQuestionRow[] Questions { get; set; }
        public IDictionary<string, IEnumerable<SurveyAltItemRow>> AlternativeItems { get; set; }
        public IDictionary<string, ChildSurvey> ChildSurveys { get; set; }
        public MobileSurveyAnswer[] PreviousAnswers { get; set; }
    }
}
