using System;

namespace Weltador.Mobile.MWorkOrder.Core.Surveys
{
    /// <summary>
    /// Represents the result of the Survey presentation, returned and set as appropriate
    /// </summary>
    public class SurveyResult
    {
        /// <summary>
        /// Gets the answers provided from the survey
        /// </summary>
        public AnswerSet AnswerSet { get; private set; }
        /// <summary>
        /// Gets a value indicating whether the survey was cancelled
        /// </summary>
        public bool Cancelled { get; private set; }

        /// <summary>
        /// A suspended result is a cancelled one that still carries a partially answered set.
        /// </summary>
        public bool Suspended
        {
            get
            {
                return Cancelled && this.AnswerSet != null && this.AnswerSet.IsPartiallyAnswered;
            }
        }

        /// <summary>
        /// True only for the FromNoSurveys result: not cancelled and no answers.
        /// </summary>
        public bool NoSurveys
        {
            get
            {
                return !this.Cancelled && this.AnswerSet == null;
            }
        }

        private SurveyResult(AnswerSet answerSet, bool canceled)
        {
            this.AnswerSet = answerSet;
            this.Cancelled = canceled;
        }

        public static SurveyResult FromCancelled()
        {
            return new SurveyResult(null, true);
        }

        public static SurveyResult FromNoSurveys()
        {
            return new SurveyResult(null, false);
        }
        
        /// <summary>
        /// A partially answered set is reported as cancelled, which makes the result Suspended.
        /// </summary>
        public static SurveyResult FromAnswerSet(AnswerSet answerSet)
        {
            if (answerSet == null) throw new ArgumentNullException(nameof(answerSet));
            return new SurveyResult(answerSet, answerSet.IsPartiallyAnswered);
        }
    }
}
