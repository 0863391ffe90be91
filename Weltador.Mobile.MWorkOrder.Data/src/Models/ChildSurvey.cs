using System.Collections.Generic;

namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// A survey reached through a question of a root survey.
    /// </summary>
    public class ChildSurvey
    {
        public SurveyRow Survey { get; set; }
        public SurveyMobileDetailsRow SurveyMobileDetails { get; set; }
        public IEnumerable<SurveyQuestionRow> Questions { get; set; }
    }
}
