using System;
using System.Collections.Generic;
using System.Linq;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Models;
using WelriVio.Framework.Parameters;

namespace Weltador.Mobile.MWorkOrder.Core.Surveys
{
    /// <summary>
    /// Builds the ordered page list for one survey or child survey pass: optional intro, the
    /// configured questions, optional loop prompt and closing page, then restores earlier answers
    /// for this loop iteration.
    /// </summary>
    public class SurveyData
    {
        /// <summary>
        /// The app params object used to switching on/off mobile ancestor
        /// visibility.
        /// </summary>
        private readonly IAppParameters _appParams;
        
        private QuestionData _triggerQuestion;
        private QuestionData _loopQuestion;
        private readonly bool _allowLooping;
        private readonly bool _answerOnce;
        private readonly bool _showIntro;
        private readonly string _introText;
        private readonly bool _showEnd;
        private readonly string _finalText;
        private Dictionary<QuestionData, long> _previousAnswerIds;
        private long? _previousSupAnswerId;
        private readonly SurveyEntryPoint _entryPoint;

        /// <summary>
        /// Gets the id of the root survey.
        /// </summary>
        /// <value>
        /// The id of the root survey.
        /// </value>
        public string SurveyId { get; private set; }
        /// <summary>
        /// Gets the id of the root survey item.
        /// </summary>
        /// <value>
        /// The id of the root survey item.
        /// </value>
        public string SurveyItemId { get; private set; }
        /// <summary>
        /// Gets the name of the survey.
        /// </summary>
        /// <value>
        /// The name of the survey.
        /// </value>
        public string Name { get; private set; }
        /// <summary>
        /// Gets the survey description.
        /// </summary>
        /// <value>
        /// The survey description.
        /// </value>
        public string Description { get; private set; }
        /// <summary>
        /// Gets a value indicating whether the survey can be auto-completed.
        /// </summary>
        public bool AllowAutoComplete { get; private set; }
        /// <summary>
        /// Gets a value indicating whether the survey can be partially
        /// answered.
        /// </summary>
        public bool AllowPartialSave { get; private set; }
        /// <summary>
        /// Gets the parent question.
        /// </summary>
        public QuestionData ParentQuestion { get; private set; }
        /// <summary>
        /// Gets the survey's questions.
        /// </summary>
        public List<QuestionData> Questions { get; private set; }
        /// <summary>
        /// Gets the answer set of the last answer.
        /// </summary>
        public long? PreviousAnswerSet { get; private set; }
        /// <summary>
        /// Gets any previous answers.
        /// </summary>
        public Dictionary<QuestionData, AnswerData> PreviousAnswers { get; private set; }
        /// <summary>
        /// Gets the text to display for the loop confirmation page.
        /// </summary>
        public string LoopText { get; private set; }
        /// <summary>
        /// Gets the loop id. The first iteration has a loop id of 1.
        /// </summary>
        public int LoopId { get; private set; }
        /// <summary>
        /// Gets a value indicating whether this survey should always be
        /// started new.
        /// </summary>
        internal bool AlwaysNew { get; private set; }
        internal MobileSurvey RootSurvey { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SurveyData"/> class.
        /// </summary>
        /// <param name="survey">The <see cref="MobileSurvey"/> instance this
        /// <see cref="SurveyData"/>.</param>
        /// <param name="entryPoint">The point that this survey entered the
        /// system. Either site or work order. This determines whether
        /// automatic questions such as supervisor signature and technician
        /// signatures appear.</param>
        /// <param name="appParams">The app parameters. This is used to
        /// determine whether to create questions on whether the mobile
        /// ancestor property is active or not.</param>
        public SurveyData(MobileSurvey survey, SurveyEntryPoint entryPoint,
            IAppParameters appParams) : this(survey, null, null, entryPoint,
            appParams) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SurveyData"/> class.
        /// </summary>
        /// <param name="rootSurvey">The root <see cref="MobileSurvey"/>.</param>
        /// <param name="childSurvey">The child <see cref="ChildSurvey"/>.</param>
        /// <param name="triggerQuestion">The <see cref="QuestionData"/> that
        /// is triggering this survey to occur.</param>
        /// <param name="entryPoint">The point that this survey entered the
        /// system. Either site or work order. This determines whether
        /// automatic questions such as supervisor signature and technician
        /// signatures appear.</param>
        /// <param name="appParams">The app parameters. This is used to
        /// determine whether to create questions based on whether the mobile
        /// ancestor property is active or not.</param>
        public SurveyData(MobileSurvey rootSurvey, ChildSurvey childSurvey,
            QuestionData triggerQuestion, SurveyEntryPoint entryPoint,
            IAppParameters appParams)
        {
            _appParams = appParams;
            _entryPoint = entryPoint;
            RootSurvey = rootSurvey;
            var survey = childSurvey == null ? rootSurvey.Survey : childSurvey.Survey;
            var surveyMd = childSurvey == null ? rootSurvey.SurveyMobileDetails
                : childSurvey.SurveyMobileDetails;
            SurveyId = survey.SurveyId;
            Name = survey.SurveyName;
            Description = survey.Description;
            _showIntro = surveyMd.ShowIntro.IsTrue();
            _introText = survey.IntroText;
            _showEnd = surveyMd.ShowEnd.IsTrue();
            _finalText = survey.FinalText;
            AlwaysNew = surveyMd.AlwaysStartNew.IsTrue();
            AllowAutoComplete = surveyMd.AutoComplete.IsTrue();
            AllowPartialSave = surveyMd.TempSave.IsTrue();
            _allowLooping = surveyMd.LoopSurvey.IsTrue();
            _triggerQuestion = triggerQuestion;
            _answerOnce = surveyMd.AnswerOnce.IsTrue();
            SurveyItemId = surveyMd.SurveyId;
            LoopText = surveyMd.LoopText;

            // The trigger question's own survey must already have run PopulatePreviousAnswers,
            // since its answer id links this child survey to the stored answers beneath it.
            if (triggerQuestion != null && triggerQuestion.Survey._previousAnswerIds
                .TryGetValue(triggerQuestion, out var val))
            {
                _previousSupAnswerId = val;
            }

            // SetupSurvey must run before CreateQuestions, because LoopId decides whether intro
            // and closing pages are added.
            SetupSurvey();
            var questions = childSurvey == null ? rootSurvey.Questions :
                childSurvey.Questions.ToArray();
            CreateQuestions(questions, rootSurvey.AlternativeItems);
            PopulatePreviousAnswers(questions);
        }

        private void SetupSurvey()
        {
            if (_triggerQuestion != null)
            {
                // A loop question re-triggers the same survey, so each pass counts up from the
                // previous one: passes 1, 2, 3 give LoopId 1, 2, 3.
                LoopId = _triggerQuestion.IsLoopQuestion
                    ? _triggerQuestion.Survey.LoopId + 1 : 1;
                // A loop pass keeps the original parent rather than the loop question, so every
                // iteration hangs off the same parent.
                ParentQuestion = _triggerQuestion.IsLoopQuestion
                    ? _triggerQuestion.Survey.ParentQuestion
                    : _triggerQuestion;
            }
            else
            {
                LoopId = 1;
            }

            if (ParentQuestion != null)
            {
                // Child surveys take these settings from the survey that owns the parent question,
                // overriding their own.
                AllowAutoComplete = ParentQuestion.Survey.AllowAutoComplete;
                AllowPartialSave = ParentQuestion.Survey.AllowPartialSave;
                PreviousAnswerSet = ParentQuestion.Survey.PreviousAnswerSet;
            }

            // Partial save is always turned off when the survey starts new or is answered once,
            // even if inherited from a parent.
            if (AlwaysNew || _answerOnce)
            {
                AllowPartialSave = false;
            }
        }
        
        private void CreateQuestions(SurveyQuestionRow[] questions,
            IDictionary<string, IEnumerable<SurveyAltItemRow>> altItems)
        {
            // Tracks the highest question number so generated pages sort after all configured
            // questions.
            double? questionCounter = 1;
            Questions = new List<QuestionData>();

            // Intro and closing pages appear only on the first pass of a loop.
            if (_showIntro && LoopId == 1)
            {
                QuestionData question = new QuestionData(this, 0, QuestionType.Intro);
                question.Question = _introText;
                Questions.Add(question);
            }

            foreach (var questionRow in questions)
            {
                var questionData = new QuestionData(this, questionRow, altItems, _appParams);
                var questionNo = questionRow.QuestionNo;
                if (questionNo > questionCounter)
                    questionCounter = questionRow.QuestionNo;
                Questions.Add(questionData);
                if (questionData.TerminatingQuestion != null)
                    Questions.Add(questionData.TerminatingQuestion);
            }

            if (_allowLooping)
            {
                // Numbers are spaced by 2: with a highest number of 5, the loop prompt gets 6, its
                // termination 8, and a closing page 11.
                questionCounter = questionCounter + 1;
                _loopQuestion = new QuestionData(this, questionCounter.Value, QuestionType.Loop);
                questionCounter = questionCounter + 1;
                Questions.Add(_loopQuestion);

                questionCounter = questionCounter + 1;
                var noQuestion = new QuestionData(this, questionCounter.Value,
                    QuestionType.QuestionTerm)
                {
                    DependentQuestionNo = _loopQuestion.QuestionNo
                };
                questionCounter = questionCounter + 1;
                Questions.Add(noQuestion);
            }

            if (_showEnd && LoopId == 1)
            {
                var finalQuestion = new QuestionData(this, questionCounter.Value + 1,
                    QuestionType.Final)
                {
                    Question = _finalText
                };
                Questions.Add(finalQuestion);
            }
            
            // Sorting places pages by question number, so the intro built with 0 comes first and
            // the closing page last.
            Questions.Sort();
        }
        
        private void PopulatePreviousAnswers(SurveyQuestionRow[] questions)
        {
            PreviousAnswers = new Dictionary<QuestionData, AnswerData>();
            _previousAnswerIds = new Dictionary<QuestionData, long>();
            // Answer set and the temporary flag are read from the first stored answer only.
            var supAnswer = RootSurvey.PreviousAnswers.FirstOrDefault();
            var isNo = false;
            if (supAnswer != null)
            {
                PreviousAnswerSet = supAnswer.MobileWoSurveyAnswer.AnswerSet;
                isNo = supAnswer.MobileWoSurveyAnswer.TempAnswer == FndBoolean.True;
            }

            // grab the answers corresponding to the top-level question
            var supAnswers = _previousSupAnswerId != null
                ? RootSurvey.PreviousAnswers
                .Where(x => x.MobileWoSurveyAnswer.SupAnswerId == _previousSupAnswerId)
                .ToArray() : RootSurvey.PreviousAnswers;

            // Only answers for this loop pass and this entry point's task are restored.
            var previousAnswers = supAnswers
                .Where(x => x.MobileWoSurveyAnswer.AnswerSetLoop == LoopId &&
                    x.MobileWoSurveyAnswer.TaskSeq == _entryPoint.TaskSeq)
                .ToArray();
            for (var i = 0; i < questions.Length; i++)
            {
                var question = questions[i];
                var questionData = Questions.SingleOrDefault(x => x.QuestionId == question.QuestionId);
                var foundAnswers = previousAnswers.Where(x => x.SurveyAnswer.QuestionId == question.QuestionId);
                if (foundAnswers.Any())
                {
                    var answer = new AnswerData() { IsCompleted = true };
                    if (question.SurveyAnswerType == SurveyAnswerType.MultiChoice)
                    {
                        answer.MultiChoiceSelections =
                            foundAnswers
                            .Where(x => x.SurveyAnswer.ItemNo != null)
                            .Select(x => x.SurveyAnswer.ItemNo.Value)
                            .ToArray();
                    }
                    if (question.SurveyAnswerType == SurveyAnswerType.Signature ||
                        question.SurveyAnswerType == SurveyAnswerType.Picture)
                    {
                        var pictures = new List<PicData>();
                        foreach (var previousAnswer in foundAnswers)
                        {
                            pictures.AddRange(previousAnswer.Pictures.Select(x => new PicData(x)));
                        }
                        answer.PictureData = pictures;
                    }
                    // Single answer fields are restored only when exactly one stored row matches;
                    // multi-row answers keep just selections or pictures.
                    if (foundAnswers.Count() == 1)
                    {
                        var el = foundAnswers.First().SurveyAnswer;
                        answer.Answer = el.Answer;
                        answer.Remark = el.Remark;
                        answer.DateAnswer = el.AnswerDateTime;
                        _previousAnswerIds[questionData] = el.AnswerId;
                    }
                    PreviousAnswers[questionData] = answer;
                    continue;
                }

                // A skipped optional question counts as completed when a later required question
                // was answered, so resume does not stop on it.
                if (question.Optional.IsTrue() && NextQuestionHasAnswer(questions, i + 1))
                {
                    PreviousAnswers[questionData] = new AnswerData() { IsCompleted = true };
                }
            }
            
            // Questions with no answer type are marked completed once any answer exists, unless
            // the temporary flag is set, in which case only information pages are marked.
            if (PreviousAnswers.Count > 0)
            {
                foreach (var questionData in Questions)
                {
                    if (questionData.AnswerType == SurveyAnswerType.No)
                    {
                        if (isNo && questionData.QuestionType != QuestionType.Intro)
                            continue;
                        if (!PreviousAnswers.ContainsKey(questionData))
                            PreviousAnswers[questionData] = new AnswerData() { IsCompleted = true };
                    }
                }
            }

            if (PreviousAnswers.Count > 0 && _allowLooping)
            {
                var loopQuestion = Questions.FirstOrDefault(x => x.IsLoopQuestion);
                // A stored answer on a later pass means the user chose to loop again, so the loop
                // prompt is restored as "YES"; otherwise "NO".
                var hasAnswerSetLoop = supAnswers.Any(x => x.MobileWoSurveyAnswer.AnswerSetLoop > LoopId);
                var loopAnswer = new AnswerData()
                {
                    Answer = hasAnswerSetLoop ? "YES" : "NO",
                    IsCompleted = true
                };
                PreviousAnswers[loopQuestion] = loopAnswer;
            }
        }

        /// <summary>
        /// Checks whether the question at the specified index has an answer
        /// associated with it. In the case where it does not have an answer,
        /// but is optional, then it will check the next value before returning.
        /// <see langword="false"/> is returned when the index is greater than
        /// the questions array.
        /// </summary>
        /// <param name="questions">The questions to check against.</param>
        /// <param name="nextIndex">The index of question to check for.</param>
        /// <returns><see langword="true"/> if the question at the index has an
        /// answer; otherwise <see langword="false"/>.</returns>
        private bool NextQuestionHasAnswer(SurveyQuestionRow[] questions, int nextIndex)
        {
            // Reaching the end of the array means no later required question exists.
            if (questions.Length == nextIndex)
                return false;

            var nextQuestion = questions[nextIndex];
            if (nextQuestion.Optional.IsTrue())
            {
                return NextQuestionHasAnswer(questions, nextIndex + 1);
            }

            // Unlike the restore step, this check ignores the task sequence and matches on loop
            // pass only.
            var supAnswers = (_previousSupAnswerId != null
                ? RootSurvey.PreviousAnswers
                .Where(x => x.MobileWoSurveyAnswer.SupAnswerId == _previousSupAnswerId)
                .ToArray() : RootSurvey.PreviousAnswers)
                .Where(x => x.MobileWoSurveyAnswer.AnswerSetLoop == LoopId).ToArray();
            var questionData = Questions.SingleOrDefault(x => x.QuestionId == nextQuestion.QuestionId);
            return supAnswers.Any(x => x.SurveyAnswer.QuestionId == nextQuestion.QuestionId);
        }

        /// <summary>
        /// Sets the survey item id. Also sets the question's survey item id.
        /// </summary>
        public void SetSurveyItemId(string surveyItemId)
        {
            SurveyItemId = surveyItemId;
            for (int i = 0; i < Questions.Count; i++)
            {
                // Ids follow list position after sorting: item "S1" gives "S1_Q0", "S1_Q1", and so
                // on.
                Questions[i].SurveyItemId = $"{surveyItemId}_Q{i}";
            }
        }
    }
}
