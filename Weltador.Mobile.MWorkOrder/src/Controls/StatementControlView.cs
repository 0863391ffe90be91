using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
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
        /// A statement has nothing to fill in, so it yields a completed answer at once, or on
        /// Continue for the closing statement, and setting Answer dims the card.
        /// </summary>
        internal override void PopulateAnswer()
        {
            // The closing statement waits for Continue, as the survey runner expects the
            // technician to confirm it: its text is read before the answers are saved.
            if( Question.IsFinalStatement )
            {
                ContinueButton.Enabled = true;
                ContinueButton.Visibility = ViewStates.Visible;
                ContinueButton.Click += ( sender, e ) => Answer = new AnswerData { IsCompleted = true };
                ContentLayout.AddView( ContinueButton );
                return;
            }
            Answer = new AnswerData
                         {
                             IsCompleted = true,
                         };
        }
    }
}
