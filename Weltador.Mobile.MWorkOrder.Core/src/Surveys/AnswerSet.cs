/*
 * Holds survey answers in memory, keyed by question, and later turns the completed ones into
 * database update rows. Callers fill the set through SetAnswer and must call SpecifyQuestionsAsked
 * before SaveAnswersAsync, which throws if that call is missing or if the set was already saved.
 * Saving first reads starting answer and picture sequence numbers. It then walks the asked
 * questions, and for each one that qualifies, CreateAnswerUpdates builds an answer row and a
 * mobile work order row through PrepareUpdateRows, plus picture rows through CreatePictureRowAsync
 * for pictures and signatures. All rows go to one child update handler and are submitted together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using WelriVio.Framework.Data;

namespace Weltador.Mobile.MWorkOrder.Core.Surveys
{
    public class AnswerSet
    {
        private readonly IDataHandler _data;
        private readonly IUser _user;
        private readonly IPictureHandler _pictureHandler;

        public bool IsPartiallyAnswered
        {
            get { return _partiallyAnswered; }
        }

        public bool IsSaved
        {
            get { return _saved; }
        }
        
        /// <summary>
        /// A question with no entry counts as unanswered, because SetAnswer removes the key instead
        /// of storing null.
        /// </summary>
        private readonly Dictionary<QuestionData, AnswerData> _answers = new Dictionary<QuestionData, AnswerData>();
        /// <summary>
        /// Starts as true, so a set is treated as partial until SpecifyQuestionsAsked says
        /// otherwise. The flag decides which surveys are skipped, whether optional blanks still get
        /// rows, and the TempAnswer value.
        /// </summary>
        private bool _partiallyAnswered = true;
        private bool _saved;
        private List<QuestionData> _questionsAsked;
        /// <summary>
        /// Both counters run downward: each new row takes the current value and then decrements it.
        /// </summary>
        private long _nextAnswerId;
        private long _nextPictureId;

        internal AnswerSet(IDataHandler data, IUser user, IPictureHandler pictureHandler)
        {
            _data = data;
            _user = user;
            _pictureHandler = pictureHandler;
        }

        /// <summary>
        /// Passing null clears a previous answer rather than storing an empty one.
        /// </summary>
        internal void SetAnswer(QuestionData question, AnswerData answer)
        {
            if (answer == null)
            {
                _answers.Remove(question);
                return;
            }
            _answers[question] = answer;
        }

        internal AnswerData GetAnswer(QuestionData question)
        {
            AnswerData answer;
            return _answers.TryGetValue(question, out answer) ? answer : null;
        }

        internal void SpecifyQuestionsAsked(IEnumerable<QuestionData> questions, bool partiallyAnswered)
        {
            // ToList takes a snapshot, so later changes to the caller's sequence do not change
            // which questions are saved.
            _questionsAsked = questions.ToList();
            _partiallyAnswered = partiallyAnswered;
        }

        public async Task SaveAnswersAsync(SurveyEntryPoint entryPoint, IUpdateHandler updateHandler)
        {
            if (_questionsAsked == null)
            {
                throw new InvalidOperationException("Survey has not been completed yet");
            }
            if (_saved)
            {
                throw new InvalidOperationException("Answers have already been saved");
            }
            // Answer ids start one below the returned value, for example 10 gives 9, 8, 7 and so
            // on. A return of 0 starts them at -1.
            long lastAnswerId = await _data.GetNextAnswerLineNo();
            if (lastAnswerId == 0)
            {
                _nextAnswerId = -1;
            }
            else
            {
                _nextAnswerId = lastAnswerId - 1;
            }

            var workTask = await _data.GetWorkTaskDetailsAsync(entryPoint.MobileWorkOrderSeq);

            // Unlike answer ids, picture ids start at the returned value itself and count down
            // from there.
            var pictureId = await _data.GetNextPictureSeqNo();
            _nextPictureId = pictureId;

            // A child handler collects every row of this save, so they are all submitted by the
            // single SubmitChangesAsync below.
            var thisUpdateHandler = updateHandler.CreateUpdateHandler();
            // Maps each question to the answer id it received. A child survey's question can then
            // point to its parent question's id, but only if the parent came earlier in
            // _questionsAsked.
            var answerIds = new Dictionary<QuestionData, long>();
            foreach (var question in _questionsAsked)
            {
                // In a partial save, every question of a survey that disallows partial saving is
                // dropped, answered or not.
                if (_partiallyAnswered && !question.Survey.AllowPartialSave)
                {
                    continue;
                }

                AnswerData answer = GetAnswer(question);
                // An optional question left unanswered in a partial save gets a placeholder
                // completed answer with no text. For plain answer types this still writes an empty
                // answer row.
                if (question.IsOptional && answer == null && IsPartiallyAnswered)
                {
                    answer = new AnswerData { IsCompleted = true };
                }
                if (answer == null || !answer.IsCompleted)
                {
                    continue;
                }
                // Loop questions produce no rows, even when answered and completed.
                if (question.IsLoopQuestion)
                {
                    continue;
                }
                await CreateAnswerUpdates(question, answer, answerIds, thisUpdateHandler, workTask, entryPoint);
            }
            await thisUpdateHandler.SubmitChangesAsync();

            _saved = true;
        }

        private async Task CreateAnswerUpdates(QuestionData question, AnswerData answer, 
            IDictionary<QuestionData, long> answerIds, IUpdateHandler updateHandler, WorkTask wt, SurveyEntryPoint entryPoint)
        {
            // Only questions of type V with an answer type other than LOVP produce rows.
            if (question.QuestionType != QuestionType.V)
            {
                return;
            }
            if (question.AnswerType == SurveyAnswerType.LOVP)
            {
                return;
            }
            if (question.IsOptional && (answer == null && !IsPartiallyAnswered))
            {
                return;
            }
            if (question.AnswerType == SurveyAnswerType.Signature || question.AnswerType == SurveyAnswerType.Picture) 
            {
                // An optional picture or signature with no answer text or no image data writes
                // nothing. Required ones go on to the row-building code.
                if (question.IsOptional)
                {
                    if (answer.Answer == null || answer.PictureData == null || !answer.PictureData.Any())
                    {
                        return;
                    }
                }
            }

            // multiple selection lov/ lova
            if (question.AnswerType == SurveyAnswerType.MultiChoice)
            {
                // Each selected choice, matched by ItemNo, gets its own pair of rows with its own
                // answer id. A null selection list writes nothing.
                if (answer.MultiChoiceSelections != null)
                {
                    foreach (var c in question.Choices.Where(x => answer.MultiChoiceSelections.Contains(x.ItemNo)))
                    {
                        var answerRow = new SurveyAnswerRow();
                        var mobileAnswerRow = new MobileWoSurveyAnswerRow();
                        PrepareUpdateRows(question, answerRow, mobileAnswerRow, answerIds, wt, entryPoint);
                        answerRow.Answer = c.ItemNo.ToString();
                        answerRow.AlternativeId = question.AlternativeId;
                        answerRow.ItemNo = c.ItemNo;
                        updateHandler.Attach(answerRow);
                        updateHandler.Attach(mobileAnswerRow);
                    }
                }
            }
            else
            {
                string answerString = answer.Answer;
                // A row is written when there is answer text, or when an optional question is
                // blank during a partial save.
                if (!string.IsNullOrEmpty(answerString) || (question.IsOptional && string.IsNullOrEmpty(answerString) && IsPartiallyAnswered))
                {
                    var answerRow = new SurveyAnswerRow();
                    var mobileAnswerRow = new MobileWoSurveyAnswerRow();
                    long answerId = PrepareUpdateRows(question, answerRow, mobileAnswerRow, answerIds, wt, entryPoint);
                    updateHandler.Attach(answerRow);
                    updateHandler.Attach(mobileAnswerRow);
                    switch (question.AnswerType)
                    {
                        // Every picture overwrites answerRow.Answer, so the row keeps the last
                        // picture's description, or the picture marker if that picture had none.
                        // Each picture gets its own picture row linked to the same answer id.
                        case SurveyAnswerType.Picture:
                            foreach (var picData in answer.PictureData)
                            {
                                if (!string.IsNullOrEmpty(picData.Description))
                                {
                                    answerRow.Answer = picData.Description;
                                }
                                else
                                {
                                    answerRow.Answer = QuestionData.AnswerPicture;
                                    answerRow.Remark = answer.Remark;
                                }
                                var pictureRow = await CreatePictureRowAsync(answerId, picData, wt);
                                if (pictureRow != null)
                                {
                                    updateHandler.Attach(pictureRow);
                                }
                            }
                            break;
                        // Only the first image in PictureData is stored as the signature picture.
                        case SurveyAnswerType.Signature:
                            answerRow.Answer = QuestionData.AnswerSignature;
                            var signature = answer.PictureData.FirstOrDefault();
                            if (signature != null)
                            {
                                var pictureRow = await CreatePictureRowAsync(answerId, signature, wt);
                                if (pictureRow != null)
                                {
                                    updateHandler.Attach(pictureRow);
                                }
                            }
                            break;
                        // Text answers also carry the remark and the answer date.
                        default:
                            answerRow.Answer = answerString;
                            answerRow.Remark = answer.Remark;
                            answerRow.AnswerDateTime = answer.DateAnswer;
                            break;
                    }
                }
            }
        }
        
        private long PrepareUpdateRows(QuestionData question, SurveyAnswerRow answerRow, MobileWoSurveyAnswerRow mobileAnswerRow, IDictionary<QuestionData, long> answerIds, WorkTask wt, SurveyEntryPoint entryPoint)
        {
            // Example: if _nextAnswerId is -3, this row gets -3 and the field becomes -4 for the
            // next row.
            long answerId = _nextAnswerId;
            _nextAnswerId--;
            // Recorded so that questions of a child survey, processed later, can look up this id
            // as their parent answer.
            answerIds[question] = answerId;

            answerRow.AnswerId = answerId;
            answerRow.CompanyId = _user.Company;
            answerRow.EmpNo = _user.EmployeeNo;
            answerRow.SurveyId = question.Survey.SurveyId;
            answerRow.QuestionId = question.QuestionId;
            answerRow.DateCreated = DateTime.Now;


            mobileAnswerRow.AnswerId = answerId;
            mobileAnswerRow.ExecutionInstanceSeq = entryPoint.ExecutionInstanceSeq;
            mobileAnswerRow.TaskSeq = entryPoint.TaskSeq;
            // The work task's order number wins when a work task was found; otherwise the entry
            // point's number is used.
            mobileAnswerRow.WoNo = wt != null ? wt.WoNo : entryPoint.WoNo;
            mobileAnswerRow.SurveyId = question.Survey.SurveyId;
            mobileAnswerRow.MchCode = entryPoint.MchCode;
            mobileAnswerRow.MchCodeContract = entryPoint.MchCodeContract;
            mobileAnswerRow.RoundActionSeq = entryPoint.RoundActionSeq;
            // The set number is one past the survey's previous set, for example 4 gives 5. With no
            // previous set it is 0.
            mobileAnswerRow.AnswerSet = question.Survey.PreviousAnswerSet.HasValue ? (question.Survey.PreviousAnswerSet.Value + 1) : 0; ;
            mobileAnswerRow.AnswerSetLoop = question.Survey.LoopId;
            // Marks rows from a partial save as temporary answers.
            mobileAnswerRow.TempAnswer = _partiallyAnswered ? FndBoolean.True : FndBoolean.False;
            // SupAnswerId stays unset when the parent question produced no row earlier in this
            // save.
            if (question.Survey.ParentQuestion != null && answerIds.ContainsKey(question.Survey.ParentQuestion))
            {
                long surpAnswerId = answerIds[question.Survey.ParentQuestion];
                mobileAnswerRow.SupAnswerId = surpAnswerId;
            }
            //Only Set work related fields if present
            if (wt != null)
            {
                // The active work order's machine values only fill fields the entry point left
                // empty.
                if (String.IsNullOrEmpty(mobileAnswerRow.MchCode))
                {
                    mobileAnswerRow.MchCode = wt.ActiveWorkOrder.MchCode;
                }
                if (String.IsNullOrEmpty(mobileAnswerRow.MchCodeContract))
                {
                    mobileAnswerRow.MchCodeContract = wt.ActiveWorkOrder.MchCodeContract;
                }
            }
            return answerId;
        }

        private async Task<MobileWorkOrderPictureRow> CreatePictureRowAsync(long answerId, PicData picData, WorkTask wt)
        {
            // Uses the same take-then-decrement scheme as answer ids, on a separate counter.
            long pictureSequence = _nextPictureId;
            _nextPictureId--;
            var pictureRow = new MobileWorkOrderPictureRow
            {
                TaskSeq = wt == null ? null : wt.TaskSeq,
                ExecutionInstanceSeq =  wt == null ? null : wt.ExecutionInstanceSeq,
                SeqNo = pictureSequence,
                CreatedDate = DateTime.Now,
                SurveyAnswerId = answerId,
                Description = picData.Description,
                FilePath = picData.Filepath,
                NativeImageData = picData.ImageData,
            };
            if (wt != null && wt.JtExecutionInstance != null)
            {
                // The work order state is stored only when the work task has an execution
                // instance, in localised form.
                pictureRow.WoState = (wt.JtExecutionInstance.Objstate).ToLocalisedString();
            }

            //Determine what kind of image this is
            var fileType = (!String.IsNullOrEmpty(pictureRow.FilePath) &&
                            pictureRow.FilePath.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
                ? PictureFileType.PNG
                : PictureFileType.JPG;
            // A path ending in .png, in any letter case, is treated as PNG. Any other path, or an
            // empty one, is treated as JPG. The row is prepared for upload before it is returned
            // for the caller to attach.
            await _pictureHandler.PrepareForUploadAsync(pictureRow, fileType);
            return pictureRow;
        }
    }
}
