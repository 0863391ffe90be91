/*
 * Loads one employee's most recent saved answer set for a survey at a work order entry point, and
 * gathers answers from nested child surveys. GetPreviousAnswerSet builds one deferred joined
 * query, narrows it by whichever entry point fields are set, and keeps only the rows of the
 * highest AnswerSet number. It then attaches each row's pictures. GetPreviousChildAnswers walks
 * questions that link to child surveys and recurses level by level. NumericStringComparer orders
 * strings as 64-bit integers when both parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Database;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;

namespace Weltador.Mobile.MWorkOrder.Data.Services
{
    public partial class DataHandler : DataAccessor<AppsDataContext>, IDataHandler
    {
        #region Static methods

        static MobileSurveyAnswer[] GetPreviousAnswerSet(AppsDataContext ctx, SurveyEntryPoint entryPoint, string surveyId, string employeeId)
        {
            // Only the new work order workflow with no WoNo returns early; if a WoNo is present,
            // loading continues.
            if (entryPoint.Workflow == MobileWorkflowType.NewWorkOrder)
            {
                //Do not load answers in new WO mode, since work order data is not present yet
                if (!entryPoint.WoNo.HasValue)
                    return new MobileSurveyAnswer[0];
            }

            // The query stays deferred, so the later Where calls extend it before it runs.
            var lastAnswers = from mwsa in ctx.MobileWoSurveyAnswers
                              join sa in ctx.SurveyAnswers on mwsa.AnswerId equals sa.AnswerId
                              where sa != null && sa.SurveyId == surveyId && sa.EmpNo == employeeId
                              select new MobileSurveyAnswer { SurveyAnswer = sa, MobileWoSurveyAnswer = mwsa };

            // A null sequence leaves the query unfiltered on that column.
            if (entryPoint.ExecutionInstanceSeq != null)
                lastAnswers = lastAnswers.Where(x => x.MobileWoSurveyAnswer.ExecutionInstanceSeq == entryPoint.ExecutionInstanceSeq);

            if (entryPoint.TaskSeq != null)
                lastAnswers = lastAnswers.Where(x => x.MobileWoSurveyAnswer.TaskSeq == entryPoint.TaskSeq);

            if (entryPoint.Workflow == MobileWorkflowType.ObjectInformation)
                lastAnswers = lastAnswers.Where(x => x.MobileWoSurveyAnswer.MchCode == entryPoint.MchCode &&
                                                     x.MobileWoSurveyAnswer.MchCodeContract == entryPoint.MchCodeContract);

            // Picks the row with the largest AnswerSet, which identifies the set to load.
            var answer = lastAnswers.OrderByDescending(x => x.MobileWoSurveyAnswer.AnswerSet).FirstOrDefault();

            if (answer == null)
                return new MobileSurveyAnswer[0];

            // Keeps only rows of that set; if sets 3 and 5 match, only the rows of set 5 are
            // returned.
            lastAnswers = lastAnswers.Where(x => x.MobileWoSurveyAnswer.AnswerSet == answer.MobileWoSurveyAnswer.AnswerSet);

            var subAnswerResults = lastAnswers.ToArray();

            foreach (var subAnswer in subAnswerResults)
            {
                // Runs one picture query per answer row, matched on the answer's AnswerId.
                subAnswer.Pictures = ctx.MobileWorkOrderPictures.Where(x => x.SurveyAnswerId == subAnswer.MobileWoSurveyAnswer.AnswerId).ToList();
            }

            return subAnswerResults;
        }

        MobileSurveyAnswer[] GetPreviousChildAnswers(AppsDataContext ctx, IEnumerable<SurveyQuestionRow> questions, IEnumerable<MobileSurveyAnswer> answers, IDictionary<string, ChildSurvey> childSurveys, string employeeId)
        {
            var list = new List<MobileSurveyAnswer>();
            foreach (var question in questions)
            {
                ChildSurvey childSurvey;
                // Skips questions that are not survey-typed or whose connected survey is not a key
                // in childSurveys.
                if (question.SurveyAnswerType == SurveyAnswerType.Survey && childSurveys.TryGetValue(question.ConnectedSurvey, out childSurvey))
                {
                    // Uses only the first matching answer for this question by this employee.
                    var prevAnswer = answers.FirstOrDefault(x => x.SurveyAnswer.QuestionId == question.QuestionId && x.SurveyAnswer.EmpNo == employeeId);
                    if (prevAnswer != null)
                    {
                        var childAnswers = GetPreviousChildAnswers(ctx, prevAnswer, employeeId);
                        list.AddRange(childAnswers);
                        // Recurses into the child survey's questions with the child answers, so
                        // grandchild answers are added after their parents.
                        var deeperAnswers = GetPreviousChildAnswers(ctx, childSurvey.Questions, childAnswers, childSurveys, employeeId);
                        list.AddRange(deeperAnswers);
                    }
                }
            }
            return list.ToArray();
        }
        #endregion

        public class NumericStringComparer : IComparer<string>
        {
            public int Compare(string str1, string str2)
            {
                // Both numeric: compares as Int64, so "9" sorts before "10", where a plain string
                // order would put "10" first.
                if (IsNumeric(str1) && IsNumeric(str2))
                {
                    if (Convert.ToInt64(str1) > Convert.ToInt64(str2))
                        return 1;
                    if (Convert.ToInt64(str1) < Convert.ToInt64(str2))
                        return -1;
                    if (Convert.ToInt64(str1) == Convert.ToInt64(str2))
                        return 0;
                }

                // Numeric strings sort before non-numeric ones.
                if (IsNumeric(str1) && !IsNumeric(str2))
                    return -1;

                if (!IsNumeric(str1) && IsNumeric(str2))
                    return 1;

                // Neither string is numeric, so they are compared as text under the current
                // culture, ignoring case.
                return string.Compare(str1, str2, StringComparison.CurrentCultureIgnoreCase);
            }

            public static bool IsNumeric(object value)
            {
                // Null counts as non-numeric, so two nulls fall through to string.Compare and
                // compare equal.
                if (value == null)
                    return false;

                try
                {
                    // Text that is not an integer, such as "1.5", or is outside the Int64 range
                    // throws and is reported as non-numeric.
                    Convert.ToInt64(value.ToString());
                    return true;
                }
                catch (FormatException)
                {
                    return false;
                }
                catch (OverflowException)
                {
                    return false;
                }
            }
        }
    }
}
