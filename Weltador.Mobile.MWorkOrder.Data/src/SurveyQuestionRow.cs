/*
 * Adds two mask properties without Column attributes or change notification, and declares the
 * row's unique QuestionId-SurveyId index.
 */
using WelriVio.Data;
using System;

namespace Weltador.Mobile.MWorkOrder.Data
{
    [Index(Name = "ix_survey_question", Unique = true, Columns = "QuestionId, SurveyId")]
    [Table]
    public partial class SurveyQuestionRow
    {
        public string MaskFormat { get; set; }
        public string MaskDescription { get; set; }
    }
}
