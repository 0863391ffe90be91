/*
 * Walks a user through one or more surveys, question by question, and collects the answers in one
 * shared answer set. Each survey gets an item id and, unless it is marked always-new, is seeded
 * with its previous answers. GetNextQuestion scans surveys in order and their questions by number,
 * skipping any that are already asked or ruled out by a dependency or an earlier terminating
 * answer. Survey-type questions open a connected survey, loaded on demand and searched
 * recursively. The ordered asked-list drives cancellation, the closing final statement, and which
 * answers are kept when the run is completed or partially saved, which succeeds at most once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Surveys;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using WelriVio.Framework.Data;
using WelriVio.Framework.Parameters;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Core.Services
{
    internal class SurveyRunner : ISurveyRunner
    {
        private readonly ILogger _logger;
        private readonly IUpdateHandler _update;
        private readonly IAppParameters _appParams;
        private readonly AnswerSet _answerSet;
        private readonly IReadOnlyList<SurveyData> _surveys;
        /// <summary>
        /// Order matters here: ShouldAskQuestion only looks at entries before the question itself,
        /// and cancellation removes entries from the end.
        /// </summary>
        private readonly List<QuestionData> _questionsAsked = new List<QuestionData>();
        /// <summary>
        /// Set once a completion succeeds; any later completion attempt throws.
        /// </summary>
        private bool _completed;
        private readonly bool _saveOnCompletion;

        public SurveyEntryPoint EntryPoint { get; }

        public SurveyRunner(ILogger logger, IDataHandler data, IUpdateHandler update, IUser user, IPictureHandler pictureHandler, SurveyEntryPoint entryPoint, IEnumerable<MobileSurvey> surveys, 
            bool saveOnCompletion, IAppParameters appParams)
        {
            _logger = logger;
            _update = update;
            EntryPoint = entryPoint;
            _saveOnCompletion = saveOnCompletion;
            _appParams = appParams;

            _answerSet = new AnswerSet(data, user, pictureHandler);

            var surveyData = new List<SurveyData>();
            int surveyNo = 0;
            foreach (var mobileSurvey in surveys)
            {
                var survey = new SurveyData(mobileSurvey, EntryPoint, _appParams);
                // Top-level surveys get ids S0, S1 and so on; a connected survey's id is its link
                // question's id with "_S_" appended.
                survey.SetSurveyItemId("S" + surveyNo);
                surveyNo++;
                CopyPreviousAnswers(survey);
                surveyData.Add(survey);
            }
            _surveys = surveyData;
        }

        private void CopyPreviousAnswers(SurveyData surveyData)
        {
            // Always-new surveys start blank; every other survey copies each of its previous
            // answers into the shared answer set.
            if (!surveyData.AlwaysNew)
            {
                foreach (var previousPair in surveyData.PreviousAnswers)
                {
                    _answerSet.SetAnswer(previousPair.Key, previousPair.Value);
                }
            }
        }

        /// <summary>
        /// Runs the same search as GetNextQuestion but records nothing. It does not count the
        /// trailing final statement that GetNextQuestion may still add after this returns false.
        /// </summary>
        public bool HasNextQuestion()
        {
            foreach (var survey in _surveys)
            {
                if (PeekUnaskedQuestion(survey) != null)
                    return true;
            }
            return false;
        }

        public QuestionData GetNextQuestion()
        {
            foreach (var survey in _surveys)
            {
                var question = GetUnaskedQuestion(survey);
                if (question != null)
                    return question;
            }
            // Once no survey has a question left, a final statement numbered one past the last
            // asked question is added; for example, a last number of 7 gives 8. If that entry
            // counts as final, the next call returns null.
            var lastQuestion = _questionsAsked.Count == 0 ? null : _questionsAsked[_questionsAsked.Count - 1];
            if (lastQuestion != null && !lastQuestion.IsFinalStatement)
            {
                var finalStatement = new QuestionData(lastQuestion.Survey, lastQuestion.QuestionNo + 1, QuestionType.FinalStatement);
                _questionsAsked.Add(finalStatement);
                return finalStatement;
            }
            return null;
        }

        private QuestionData PeekUnaskedQuestion(SurveyData survey)
        {
            // Mirrors GetUnaskedQuestion but leaves the asked-list and the answers untouched,
            // though it may still load and attach a connected survey.
            foreach (var question in survey.Questions.OrderBy(x => x.QuestionNo))
            {
                if (question.AnswerType == SurveyAnswerType.Survey)
                {
                    if (!ShouldAskQuestion(question))
                        continue;
                    if (question.ConnectedSurvey == null)
                        LoadConnectedSurvey(question);
                    // A connected survey id that cannot be resolved leaves the link unset, so the
                    // link question is skipped.
                    if (question.ConnectedSurvey == null)
                        continue;
                    var linkQuestion = PeekUnaskedQuestion(question.ConnectedSurvey);
                    if (linkQuestion != null)
                        return linkQuestion;
                }
                else if (!IsQuestionAsked(question) && ShouldAskQuestion(question))
                {
                    return question;
                }
            }
            return null;
        }

        private QuestionData GetUnaskedQuestion(SurveyData survey)
        {
            foreach (var question in survey.Questions.OrderBy(x => x.QuestionNo))
            {
                if (question.AnswerType == SurveyAnswerType.Survey)
                {
                    if (!ShouldAskQuestion(question))
                        continue;
                    // A survey-type question is recorded once, with an automatic completed answer,
                    // before its connected survey's questions are offered, so it counts as asked.
                    if (!IsQuestionAsked(question))
                    {
                        AnswerConnectedSurvey(question);
                        _questionsAsked.Add(question);
                    }
                    if (question.ConnectedSurvey == null)
                        LoadConnectedSurvey(question);
                    if (question.ConnectedSurvey == null)
                        continue;
                    var linkQuestion = GetUnaskedQuestion(question.ConnectedSurvey);
                    if (linkQuestion != null)
                        return linkQuestion;
                }
                else if (!IsQuestionAsked(question) && ShouldAskQuestion(question))
                {
                    PrepareQuestionForAsking(question);
                    _questionsAsked.Add(question);
                    return question;
                }
            }
            return null;
        }

        /// <summary>
        /// Two checks apply. First, a completed answer from an earlier asked question that meets
        /// its terminating question hides every later question except that terminating one. Second,
        /// a question with a dependency is shown only when the same survey's question with that
        /// number has a completed answer meeting it.
        /// </summary>
        private bool ShouldAskQuestion(QuestionData question)
        {
            var survey = question.Survey;

            foreach (var askedQuestion in _questionsAsked)
            {
                // Only questions asked before this one can terminate it; for a question not yet
                // asked, the whole list is scanned.
                if (askedQuestion == question)
                    break;
                if (askedQuestion.TerminatingQuestion != null && askedQuestion.TerminatingQuestion != question)
                {
                    var askedAnswer = _answerSet.GetAnswer(askedQuestion);
                    if (askedAnswer != null && askedAnswer.IsCompleted && askedQuestion.TerminatingQuestion.IsDependancyMetBy(askedAnswer))
                        return false;
                }
            }
            if (!question.DependentQuestionNo.HasValue)
                return true;

            // Question numbers are floats, so a tolerance is used for matching; a dependency on a
            // number that no question has hides the question.
            var dependentQuestion = survey.Questions.FirstOrDefault(x => Math.Abs(x.QuestionNo - question.DependentQuestionNo.Value) < float.Epsilon);
            if (dependentQuestion == null)
                return false;
            var dependentAnswer = _answerSet.GetAnswer(dependentQuestion);
            return dependentAnswer != null && dependentAnswer.IsCompleted && question.IsDependancyMetBy(dependentAnswer);
        }

        private bool IsQuestionAsked(QuestionData question)
        {
            return _questionsAsked.Contains(question);
        }

        public AnswerData GetPreviousAnswer(QuestionData question)
        {
            // Always-new surveys report no previous answer, even for answers set during this run.
            return question == null || question.Survey.AlwaysNew ? null : _answerSet.GetAnswer(question);
        }

        public bool SaveAnswer(QuestionData question, AnswerData answer)
        {
            _answerSet.SetAnswer(question, answer);
            return true;
        }

        /// <summary>
        /// Removes the last asked question and optionally clears its answer. It keeps removing
        /// while the new last entry is a survey-type link, so stepping back never lands on a link
        /// question. Any exception, such as Last on an empty list, is logged and reported as false.
        /// </summary>
        public bool CancelLastQuestion(bool removeAnswer)
        {
            try
            {
                var question = _questionsAsked.Last();
                _questionsAsked.Remove(question);
                var answer = _answerSet.GetAnswer(question);
                if (answer != null)
                {
                    if (removeAnswer)
                    {
                        _answerSet.SetAnswer(question, null);
                    }
                }
                if (_questionsAsked.Count > 0 && _questionsAsked.Last().AnswerType == SurveyAnswerType.Survey)
                {
                    CancelLastQuestion(removeAnswer);
                }
            }
            catch (Exception e)
            {
                _logger.HandleException(ExceptionType.Diagnostic, e);
                return false;
            }
            return true;
        }

        public Task<AnswerSet> CompleteSurvey()
        {
            return CompleteSurvey(false);
        }

        public async Task<AnswerSet> PartialSave()
        {
            // When partial save is not allowed, null is returned and the runner stays open.
            return IsPartialSaveAllowed() ? await CompleteSurvey(true) : null;
        }

        private async Task<AnswerSet> CompleteSurvey(bool partialSave)
        {
            if (_completed)
                throw new InvalidOperationException("Survey runner already completed");
            try
            {
                if (partialSave)
                {
                    foreach (var survey in _surveys)
                    {
                        // Questions that already have a previous answer are pulled into the
                        // asked-list one at a time so their answers are kept, stopping at the
                        // first question without one.
                        while (GetPreviousAnswer(PeekUnaskedQuestion(survey)) != null)
                        {
                            GetNextQuestion();
                        }
                    }
                }
                // Only asked questions that still pass the dependency and termination checks are
                // passed on, so answers to questions hidden by later changes are left out.
                _answerSet.SpecifyQuestionsAsked(_questionsAsked.Where(x => ShouldAskQuestion(x)), partialSave);
                if (_saveOnCompletion)
                {
                    await _answerSet.SaveAnswersAsync(EntryPoint, _update);
                }
                // Set only after saving succeeds; an exception is logged and returns null, leaving
                // the runner open for another attempt.
                _completed = true;
                return _answerSet;
            }
            catch (Exception e)
            {
                _logger.HandleException(ExceptionType.Diagnostic, e);
                return null;
            }
        }

        public bool IsAutoCompleteAllowed()
        {
            // Only the first survey decides; with no surveys, the result is false.
            return _surveys.FirstOrDefault()?.AllowAutoComplete ?? false;
        }

        public bool IsPartialSaveAllowed()
        {
            // Every survey must allow partial save, and the form capture workflow never does.
            return _surveys.All(x => x.AllowPartialSave) && EntryPoint.Workflow != MobileWorkflowType.FormCapture;
        }

        public bool AlwaysStartNew()
        {
            return _surveys.Count != 0 && _surveys[0].AlwaysNew;
        }

        /// <summary>
        /// An existing completed answer is reopened for a final statement, or for a radio question
        /// with an empty answer. Without an existing answer, a default is stored and flagged as
        /// such. It is marked completed only when the survey has no previous answers at all.
        /// </summary>
        private void PrepareQuestionForAsking(QuestionData question)
        {
            var previousAnswer = GetPreviousAnswer(question);
            if (previousAnswer != null)
            {
                if (previousAnswer.IsCompleted)
                {
                    if (question.IsFinalStatement)
                    {
                        previousAnswer.IsCompleted = false;
                    }
                    if (string.IsNullOrEmpty(previousAnswer.Answer) && question.AnswerType == SurveyAnswerType.Radio)
                    {
                        previousAnswer.IsCompleted = false;
                    }
                }
            }
            else
            {
                // If prefill is used, defaults are set but not completed
                var completeDefaults = !question.Survey.PreviousAnswers.Any();
                if (question.AnswerType == SurveyAnswerType.MultiChoice)
                {
                    if (question.DefaultMultiChoiceSelections != null && question.DefaultMultiChoiceSelections.Length > 0)
                    {
                        var answer = new AnswerData
                        {
                            MultiChoiceSelections = question.DefaultMultiChoiceSelections,
                            IsCompleted = completeDefaults,
                            IsDefaultAnswer = true
                        };
                        _answerSet.SetAnswer(question, answer);
                    }
                }
                else if (!string.IsNullOrEmpty(question.DefaultAnswer))
                {
                    var answer = new AnswerData
                    {
                        IsDefaultAnswer = true
                    };
                    // Radio defaults are upper-cased and left incomplete when a remark would be
                    // expected: always for NoSuggestion, for a No default under
                    // OptionalWithSuggestion, and for a Yes default under RequiredWithSuggestion.
                    // These checks compare the default before upper-casing.
                    if (question.AnswerType == SurveyAnswerType.Radio)
                    {
                        answer.Answer = question.DefaultAnswer.ToUpper();
                        var requiredType = question.RemarkType;
                        var completed = completeDefaults;
                        if (requiredType == SurveyRemarkReqType.NoSuggestion)
                            completed = false;
                        if (requiredType == SurveyRemarkReqType.OptionalWithSuggestion && question.DefaultAnswer == QuestionData.AnswerNo)
                            completed = false;
                        if (requiredType == SurveyRemarkReqType.RequiredWithSuggestion && question.DefaultAnswer == QuestionData.AnswerYes)
                            completed = false;
                        if (completed)
                            answer.IsCompleted = true;
                    }
                    else
                    {
                        answer.Answer = question.DefaultAnswer;
                        answer.IsCompleted = completeDefaults;
                    }
                    _answerSet.SetAnswer(question, answer);
                }
            }
        }

        private void LoadConnectedSurvey(QuestionData question)
        {
            // A link to the root survey's own id reuses the root's questions as a child; any other
            // id is looked up among the root's child surveys.
            var rootSurvey = question.Survey.RootSurvey;
            ChildSurvey surveyReference;
            if (question.ConnectedSurveyId == rootSurvey.Survey.SurveyId)
                surveyReference = new ChildSurvey {Survey = rootSurvey.Survey, SurveyMobileDetails = rootSurvey.SurveyMobileDetails, Questions = rootSurvey.Questions};
            else
                rootSurvey.ChildSurveys.TryGetValue(question.ConnectedSurveyId, out surveyReference);
            if (surveyReference != null)
            {
                var surveyData = new SurveyData(rootSurvey, surveyReference, question, EntryPoint, _appParams);
                surveyData.SetSurveyItemId(question.SurveyItemId + "_S_");
                question.ConnectedSurvey = surveyData;
                CopyPreviousAnswers(surveyData);
            }
        }

        private void AnswerConnectedSurvey(QuestionData question)
        {
            // The link question is stored as completed, with the connected survey id as its
            // answer, so it counts as answered.
            var answer = new AnswerData
            {
                IsCompleted = true,
                Answer = question.ConnectedSurveyId,
            };
            _answerSet.SetAnswer(question, answer);
        }
    }
}
