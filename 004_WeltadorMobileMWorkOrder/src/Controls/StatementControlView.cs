using Android.Content;
using Android.Support.V7.Widget;
using Android.Widget;
using Weltador.Mobile.MWorkOrder.Core.Surveys;

namespace Weltador.Mobile.MWorkOrder.Controls
{
    public class StatementControlView : SurveyQuestionView
    {
        public StatementControlView( Context context, QuestionData questionData, AnswerData previousAnswer ) : base( context, questionData, previousAnswer )
        {
        }

        /// <summary>
        /// A statement has nothing to fill in, so any call yields a completed answer, and setting
        /// Answer dims the card.
        /// </summary>
        internal override void PopulateAnswer()
        {
            Answer = new AnswerData
                         {
                             IsCompleted = true,
                         };
        }
    }
}
