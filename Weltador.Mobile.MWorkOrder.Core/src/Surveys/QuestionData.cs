/*
 * Turns one SurveyQuestionRow into a question model, or builds a synthetic intro, loop,
 * terminating or final entry for a survey. The row constructor copies the row's fields, creates a
 * terminating question for a yes/no answer when one is configured, and resolves the alternatives
 * and defaults for a multi-choice answer. IsDependancyMetBy then checks a given AnswerData against
 * the stored dependent value. CompareTo orders entries by question number and then by part, so a
 * synthetic terminating question sorts directly after its parent.
 */
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.Framework.Parameters;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Utility;

namespace Weltador.Mobile.MWorkOrder.Core.Surveys
{
    public class QuestionData : IComparable
    {
        /// <summary>
        /// Set only by the row constructor, where it supplies the limit on selectable alternatives;
        /// the synthetic constructor leaves it null.
        /// </summary>
        private readonly IAppParameters _appParameters;
        /// <summary>
        /// These are stored as dependent values and also compared, ignoring case, with the text of
        /// a yes/no answer.
        /// </summary>
        public const string AnswerNo = "NO";
        public const string AnswerYes = "YES";
	    public const string AnswerSignature = "Signature";
        public const string AnswerPicture = "Picture";

        /// <summary>
        /// Sentinel values of _dependentValue that IsDependancyMetBy handles before it falls back
        /// to item-number or text matching.
        /// </summary>
        private const string DependentValue_NotDependent = "NOT_DEPENDENT";
        private const string DependentValue_MultipleAnswer = "MULTIPLE_ANSWER";

        /// <summary>
        /// DefaultAnswer values that UpdateMultiChoiceOptions recognises; any other value is parsed
        /// as a single item number.
        /// </summary>
        private const string DefaultAnswer_NoDefault = "No Default";
        private const string DefaultAnswer_MultipleAnswer = "Multiple Answer";

        /// <summary>
        /// Comma-separated item numbers, read only when _dependentValue is MULTIPLE_ANSWER.
        /// </summary>
        private string _dependentMultipleValues;

        // Actual question text
        public String Question { get; internal set; }

        public long? QuestionId { get; private set; }

        public string SurveyItemId { get; internal set; }

        /// <summary>
        /// Used for sorting multiple fixed part questions, ex:
        ///     3A - 3C
        ///     5
        ///     6,
        /// celaring up short-sightness.
        /// </summary>
        internal double QuestionNo { get; private set; }

        /// <summary>
        /// 0 for questions built from a row and 1 for terminating questions, so it breaks ties
        /// between entries that share a QuestionNo.
        /// </summary>
        internal int QuestionNoPart { get; private set; }

        public QuestionType QuestionType { get; private set; }

        // Kind of answer expected on this question (such as yes/no, number, text, et c)
        public SurveyAnswerType AnswerType { get; private set; }

        public SurveyRemarkReqType RemarkType { get; private set; }

        // Is this the final statement?
        public bool IsFinalStatement { get; private set; }

        // Is this question optional?
        public bool IsOptional { get; private set; }

        // Answer to be filled in when Survey is communicated with the server
        public string DefaultAnswer { get; private set; }

        // Alternative answers
		internal string AlternativeId { get; private set; }

        // Here because SurveyTerminating requires it
        private string _dependentValue;

        public bool HasParentQuestion
        {
            get
            {
                return Survey != null && Survey.ParentQuestion != null;
            }
        }

        internal string ConnectedSurveyId { get; private set; }


        /// <summary>
        /// For a terminating question this holds the parent question's number.
        /// </summary>
        internal double? DependentQuestionNo { get; set; }

        // Reference to containing Survey
        internal SurveyData Survey { get; private set; }

        internal SurveyData ConnectedSurvey { get; set; }

        // Is this the last question in a loop?
        internal bool IsLoopQuestion { get; private set; }

        // Question that optionally is created when user answers this question
        internal QuestionData TerminatingQuestion { get; private set; }

        public SurveyAltItemRow[] Choices
        {
            get; private set;
        }

        public long? MaxChoiceAnswersToSelect { get; private set; }

        public long[] DefaultMultiChoiceSelections
        {
            get; private set;
        }

        public SurveySection Section
        {
            get; private set;
        }

        /// <summary>
        /// True only for numeric and open-ended answers, the two types answered by typing.
        /// </summary>
        public bool HasFreeTypingInput
        {
            get { return AnswerType == SurveyAnswerType.Numerical || AnswerType == SurveyAnswerType.OpenEnded; }
        }

        public bool ConfirmAnswer { get; private set; }

        public long? AnswerMaskId { get; private set; }

        public string AnswerMaskFormat { get; private set; }

        public string AnswerMaskDescription { get; private set; }

        /// <summary>
        /// A mask made only of whitespace counts as no mask.
        /// </summary>
        public bool HasMask
        {
            get
            {
                return !string.IsNullOrWhiteSpace(AnswerMaskFormat);
            }
        }
        #region Constructors

        /// <summary>
        /// altItems maps an AlternativeId to its alternative rows and is consulted only when the
        /// answer type is MultiChoice.
        /// </summary>
        internal QuestionData(SurveyData survey, SurveyQuestionRow question, IDictionary<string, IEnumerable<SurveyAltItemRow>> altItems, IAppParameters appParams)
        {
            _appParameters = appParams;
            Survey = survey;
            Section = new SurveySection(survey.Name, survey.Description);

            QuestionType = QuestionType.Question;

            // FixedPartQuestion fields
            QuestionId = question.QuestionId;
            // The row must carry a question number; calling Value on a null one throws.
            QuestionNo = question.QuestionNo.Value;
            // A row with no answer type is treated as a statement, which needs no answer.
            AnswerType = question.SurveyAnswerType ?? SurveyAnswerType.Statement;
            AlternativeId = question.AlternativeId;
            _dependentValue = question.DependentValue;
            _dependentMultipleValues = question.DependentMultipleValues;
            ConnectedSurveyId = question.ConnectedSurvey;
            DefaultAnswer = question.DefaultAnswer;
            Question = question.Question;
            IsOptional = question.Optional.IsTrue();
            MaxChoiceAnswersToSelect = question.NoOfSelectableAnswers;
            IsFinalStatement = false;
            DependentQuestionNo = question.DependentQuestion;
            RemarkType = question.RemarkRequired ?? SurveyRemarkReqType.NA;
            ConfirmAnswer = question.ConfirmAnswer.HasValue && question.ConfirmAnswer.Value == FndBoolean.True;
            AnswerMaskId = question.MaskId;
            AnswerMaskFormat = question.MaskFormat;
            AnswerMaskDescription = question.MaskDescription;

            if (AnswerType == SurveyAnswerType.YesNo && 
                question.TerminatingQuestion != null && 
                question.TerminatingQuestion != SurveyTerminateQueType.NA)
            {
                // For example, question 4 with terminating type OnYes gets an entry numbered 4
                // with part 1, its own text, and a dependency on question 4 answered YES; any type
                // other than OnYes makes it depend on NO.
                TerminatingQuestion = new QuestionData(survey, question.QuestionNo.Value, QuestionType.QuestionTerm)
                {
                    Question = question.TerminatingText,
                    DependentQuestionNo = question.QuestionNo,
                    _dependentValue = question.TerminatingQuestion == SurveyTerminateQueType.OnYes ? AnswerYes : AnswerNo
                };
            }


            if (AnswerType == SurveyAnswerType.MultiChoice)
            {
                UpdateMultiChoiceOptions(altItems, question.DefaultMultipleAnswer);

                // When MaxChoiceAnswersToSelect is null the lifted comparison is false and the
                // value stays null; when it exceeds the configured limit it is replaced.
                if (_appParameters.GetSurveyAnswerAlternativesLimit() < MaxChoiceAnswersToSelect)
                {
                    IEnumerable<SurveyAltItemRow> alternatives;
                    altItems.TryGetValue(AlternativeId, out alternatives);

                    // The replacement is the number of alternatives for this question, or 1 if the
                    // question has none.
                    MaxChoiceAnswersToSelect = alternatives != null ? alternatives.Count() : 1;
                }
            }
        }

        /// <summary>
        /// Used by LoopQuestions and TerminationQuestion creation
        /// </summary>
        internal QuestionData(SurveyData survey, double questionNo, QuestionType type)
        {
            // Fields not set here keep their defaults, so _dependentValue stays null for every
            // type except Question, and _appParameters stays null for all of them.
            Survey = survey;
            Section = new SurveySection(survey.Name, survey.Description);
            QuestionType = type;
            QuestionNo = questionNo;
            RemarkType = SurveyRemarkReqType.NA;

            switch (type)
            {
                case QuestionType.Intro:
                    {
                        AnswerType = SurveyAnswerType.Statement;
                        break;
                    }

                case QuestionType.Loop:
                    {
                        AnswerType = SurveyAnswerType.YesNo;
                        IsLoopQuestion = true;
                        Question = survey.LoopText;
                        break;
                    }

                // This builds an entry whose answer type is Survey, which points ConnectedSurveyId
                // back at this survey and depends on a YES answer.
                case QuestionType.Question:
                    {
                        AnswerType = SurveyAnswerType.Survey;
                        IsLoopQuestion = true;
                        ConnectedSurveyId = survey.SurveyId;
                        _dependentValue = AnswerYes;
                        break;
                    }

                // Part 1 makes this entry sort after the row question that has the same number.
                case QuestionType.QuestionTerm:
                    {
                        AnswerType = SurveyAnswerType.Statement;
                        QuestionNoPart = 1;
                        break;
                    }

                case QuestionType.Final:
                    {
                        AnswerType = SurveyAnswerType.Statement;
                        Question = string.Empty;
                        IsFinalStatement = true;
                        break;
                    }
            }
        }

        #endregion

        /// <summary>
        /// Sets Choices sorted by ItemNo and fills DefaultMultiChoiceSelections from the default
        /// answer; with no alternatives for AlternativeId, both arrays end up empty.
        /// </summary>
        private void UpdateMultiChoiceOptions(IDictionary<string, IEnumerable<SurveyAltItemRow>> altItems, string defaultMultipleAnswer)
        {
            IEnumerable<SurveyAltItemRow> mcAlternatives = null;
            altItems.TryGetValue(AlternativeId, out mcAlternatives);
            if (mcAlternatives != null)
            {
                Choices = mcAlternatives.OrderBy(x => x.ItemNo).ToArray();

                // set default answer
                var defaultMultipleAnswers = new List<long>();

                if (DefaultAnswer == DefaultAnswer_MultipleAnswer)
                {
                    // For example, "2,,5,x" splits into "2", "5" and "x"; "x" fails to parse and
                    // is skipped, giving the defaults {2, 5}.
                    var defMulAnswers = defaultMultipleAnswer == null ? new string[0] : defaultMultipleAnswer.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    // This is to store de default answers in a separate list
                    foreach (var m in defMulAnswers)
                    {
                        int defMulAnswer;
                        if (Int32.TryParse(m, NumberStyles.Integer, CultureInfo.InvariantCulture, out defMulAnswer))
                        {
                            defaultMultipleAnswers.Add(defMulAnswer);
                        }
                    }
                }
                else//should be set to default on the rest of the cases
                {
                    int defAns;
                    // For example, DefaultAnswer "3" gives {3}, while "No Default", null or any
                    // non-numeric text gives no defaults.
                    if (DefaultAnswer != DefaultAnswer_NoDefault && int.TryParse(DefaultAnswer, NumberStyles.Integer, CultureInfo.InvariantCulture, out defAns))
                    {
                        defaultMultipleAnswers.Add(defAns);
                    }
                }
                DefaultMultiChoiceSelections = defaultMultipleAnswers.ToArray();
            }
            else
            {
                Choices = new SurveyAltItemRow[0];
                DefaultMultiChoiceSelections = new long[0];
            }
        }

        /// <summary>
        /// Decides whether an answer satisfies this entry's stored dependency, checking the cases
        /// in order: sentinels, then yes/no text, then multiple item numbers, then a single item
        /// number, then exact text.
        /// </summary>
        internal bool IsDependancyMetBy(AnswerData answer)
        {
            // A null _dependentValue matches no case and falls through to the checks below.
            switch (_dependentValue)
            {
                case DependentValue_NotDependent:
                {
                    return true;
                }
                case AnswerNo:
                {
                    return String.Equals(answer.Answer, AnswerNo, StringComparison.OrdinalIgnoreCase);
                }

                case AnswerYes:
                {
                    return String.Equals(answer.Answer, AnswerYes, StringComparison.OrdinalIgnoreCase);
                }
            }

        	// Multi choice case
			// Any selected answer could be a match.
			var multiChoiceSelections = answer.MultiChoiceSelections;

			if (_dependentValue == DependentValue_MultipleAnswer)
			{
				// For example, "3,5" gives the item numbers {3, 5}; selections {5} match, and null
				// selections fall through to the later checks.
				var arrayOfMulChoiceOptions = _dependentMultipleValues.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				var depItemNos = arrayOfMulChoiceOptions.Select(long.Parse).ToArray();

				// Single/multi choice type answer
				if (multiChoiceSelections != null)
				{
					// This is bloody shite because we mix and match answers 
					// all to a string : /
					return multiChoiceSelections.Any(t => depItemNos.Contains(t));
				}
			}

			// single choice type answer
			if (multiChoiceSelections != null && multiChoiceSelections.Any())
			{
				// Here _dependentValue must be a numeric item number, because Int64.Parse throws
				// otherwise; "4" matches selections {2, 4}. When there are no selections, the
				// method instead compares the dependent value with the answer text exactly,
				// case-sensitively.
				var itemNo = Int64.Parse(_dependentValue);
				return multiChoiceSelections.Any(x => x == itemNo);
			}

			// Text answer (supposedly)
			return  _dependentValue == answer.Answer;
        }

        /// <summary>
        /// Orders by QuestionNo, then by QuestionNoPart; for example, (3, 0) comes before (3, 1),
        /// which comes before (4, 0). The argument must be a QuestionData, since its fields are
        /// read without a null check.
        /// </summary>
        public int CompareTo(object obj)
        {
            var questionData = obj as QuestionData;
            if (QuestionNo > questionData.QuestionNo)
                return 1;
            if (QuestionNo < questionData.QuestionNo)
                return -1;
            if (QuestionNoPart > questionData.QuestionNoPart)
                return 1;
            if (QuestionNoPart < questionData.QuestionNoPart)
                return -1;

            return 0;
        }
    }
}
