/*
 * Answers lookup and yes/no questions about tasks, visit chains, item classes, equipment objects,
 * server keys and surveys from the local app data. Most public methods wrap one query in
 * WithDataContextAsync and pass their own name as the label. Equipment objects are handed out
 * through Stream instead, using a shared builder that sorts, searches and filters before batching.
 * Survey listings combine workflow entry points for a work order with one assignment entry point,
 * using GetSurveys and SurveyHelper. New survey answer ids are handed out as negative numbers
 * below every existing answer or picture id.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Services
{
    using Weltador.Mobile.MWorkOrder.Data.Interfaces;
    using Weltador.Mobile.MWorkOrder.Data.Models;
    using Weltador.Mobile.MWorkOrder.Localisation;
    using WelriVio.Data;
    using WelriVio.Framework.Data;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading.Tasks;

    public partial class DataHandler : DataAccessor<AppsDataContext>, IDataHandler
    {
        #region Helper Methods

        /// <summary>
        /// Checks if AtomicWorkTask has AtomicWorkOrderTime records.
        /// </summary>
        /// <param name="taskSeq">Task Sequence No.</param>
        /// <returns>True, if the task has time records, false if not. </returns>
        public async Task<bool> WorkTaskHasTimingsAsync(long taskSeq, long executionInstanceSeq)
        {
            return await WithDataContextAsync<bool>((ctx) =>
            {
                // A time row counts only when both the task and the execution instance match, so
                // rows from another execution instance of the same task are ignored.
                return ctx.MobileTaskTimes.Any(i => i.TaskSeq == taskSeq && i.ExecutionInstanceSeq == executionInstanceSeq);
            }, "WorkTaskHasTimingsAsync");
        }

        /// <summary>
        /// Returns true only when the task has no time rows and no clocking rows for this execution
        /// instance, and no expense rows at all; expenses are matched on the task alone, so an
        /// expense from any execution instance blocks the abort or reject.
        /// </summary>
        public async Task<bool> CanAbortReject(long taskSeq, long executionInstanceSeq)
        {
            return await WithDataContextAsync<bool>((ctx) =>
            {
                // an atomic post cannot be rejected if there are downloaded time or clockings
                if (!ctx.MobileTaskTimes.Any(i => i.TaskSeq == taskSeq && i.ExecutionInstanceSeq == executionInstanceSeq) &&
                    !ctx.MobileTaskClockings.Any(i => i.TaskSeq == taskSeq && i.ExecutionInstanceSeq == executionInstanceSeq)
                    && !ctx.MobileTaskExpenses.Any(i=>i.TaskSeq == taskSeq))
                {
                    return true;
                }

                return false;
            }, "CanAbortReject");
        }
        /// <summary>
        /// Checks if AtomicWorkTask has AtomicWorkOrderClocking records.
        /// </summary>
        /// <param name="taskSeq">Task Sequence No.</param>
        /// <returns>True, if the task has clocking records, false if not. </returns>
        public async Task<bool> WorkTaskHasClockingsAsync(long taskSeq, long executionInstanceSeq)
        {
            return await WithDataContextAsync<bool>((ctx) =>
            {
                return ctx.MobileTaskClockings.Any(i => i.TaskSeq == taskSeq && i.ExecutionInstanceSeq == executionInstanceSeq);
            }, "WorkTaskHasClockingsAsync");
        }

        #endregion

        /// <summary>
        /// A task without a visit chain always counts as satisfied; otherwise ResourceActivitySeq
        /// and VisitId are read with .Value, so both must be set when HasVisitChain is true or an
        /// InvalidOperationException is thrown.
        /// </summary>
        public async Task<bool> IsVisitChainSatisfied(WorkTask wt)
        {
            if (!wt.HasVisitChain)
            {
                return true;
            }

            return await IsVisitChainSatisfied(wt.JtExecutionInstance.ResourceActivitySeq.Value, wt.JtExecutionInstance.VisitId.Value);
        }

        public async Task<bool> IsVisitChainSatisfied(double resourceActivitySeq, long visitId)
        {
            // Only a Completed result from IsSatisfyingVisitChain gives true; any other result
            // gives false.
            return await WithDataContextAsync<bool>((ctx) =>
                (WorkExecutionIts.Completed == WorkExecutionIts.IsSatisfyingVisitChain(ctx, resourceActivitySeq, visitId)), "IsVisitChainSatisfied");
        }

       
        /// <summary>
        /// Same rule as the public check above: no visit chain means visible, and both execution
        /// instance values must be set otherwise.
        /// </summary>
        private bool IsVisitChainAssignmentVisible(AppsDataContext ctx, WorkTask wt)
        {
            if (!wt.HasVisitChain)
            {
                return true;
            }
            
            return IsVisitChainAssignmentVisible(ctx, wt.JtExecutionInstance.ResourceActivitySeq.Value, wt.JtExecutionInstance.VisitId.Value);
        }

        /// <summary>
        /// Earlier visits are those with the same resource activity and a lower VisitId; the order
        /// by VisitId does not change the result of Any or All.
        /// </summary>
        private bool IsVisitChainAssignmentVisible(AppsDataContext ctx, double resourceActivitySeq, long visitId)
        {
            var lowerAssignments = from x in ctx.JtExecutionInstances
                                   where x.ResourceActivitySeq == resourceActivitySeq
                                      && x.VisitId < visitId
                                   orderby x.VisitId
                                   select x;
            // With no earlier visits the assignment is visible; this is also what All returns on
            // an empty sequence.
            if (!lowerAssignments.Any())
            {
                return true;
            }

            // Visible only if no earlier visit is Incompleted or Cancelled. Example: visits 1, 2
            // and 3 with visit 2 Cancelled make visit 4 hidden, while visit 2 itself sees only
            // visit 1 and stays visible.
            return lowerAssignments.All((x) => 
                x.Objstate != JtExecutionInstanceStates.Incompleted
                && x.Objstate != JtExecutionInstanceStates.Cancelled);
        }

        public async Task<ItemClassRow> GetItemClassAsync(string itemClassId)
        {
            return await WithDataContextAsync<ItemClassRow>((ctx) =>
            {
                // The first match is returned, or null when no item class has this id.
                return (from x in ctx.ItemClasses
                        where x.ItemClassId == itemClassId
                        select x).FirstOrDefault();
            }, "GetItemClassAsync");
        }

        public async Task<MaintenancePerfActionRow> GetMaintenancePerfActionAsync(string performedActionId)
        {
            return await WithDataContextAsync<MaintenancePerfActionRow>((ctx) =>
            {
                return (from x in ctx.MaintenancePerfActions
                        where x.PerformedActionId == performedActionId
                        select x).FirstOrDefault();
            }, "GetMaintenancePerfActionAsync");
        }

        /// <summary>
        /// Picks the equipment object ordering: Name sorts by Contract and Description sorts by
        /// MchType.
        /// </summary>
        private enum SortType
        {
            Name,
            Description
        }
        public WelriVio.UI.Data.IDataLoader<EquipmentObjectRow> GetEquipmentObjectsBatch(string searchTerm, System.Linq.Expressions.Expression<Func<EquipmentObjectRow, bool>> filter)
        {
            // Always uses the default SortType.Name, so batches come back ordered by Contract.
            return Stream((AppsDataContext ctx) =>
                {
                    return GetEquipmentObjectsStreamOrBatchImpl(ctx, searchTerm, filter);
                }, "GetEquipmentObjectsBatch");
        }

        /// <summary>
        /// Builds the query in a fixed order of sort, search, filter and ToBatch, so the search and
        /// the caller's filter narrow an already sorted query.
        /// </summary>
        private static IEnumerable<EquipmentObjectRow> GetEquipmentObjectsStreamOrBatchImpl(AppsDataContext ctx, string searchTerm, Expression<Func<EquipmentObjectRow, bool>> filter, SortType sortType = SortType.Name)
        {
            IQueryable<EquipmentObjectRow> objects;
            
            if (sortType == SortType.Name)
            {
                objects = ctx.EquipmentObjects.OrderBy(x => x.Contract);
            }
            else
            {
                objects = ctx.EquipmentObjects.OrderBy(x => x.MchType);
            }

            // A null or empty term skips the search; otherwise WhereSearch matches the term
            // against the to and from descriptions, the name, the group description and the group
            // id.
            if (!string.IsNullOrEmpty(searchTerm))
            {
                objects = objects.WhereSearch(searchTerm, x => x.MchToDescription
                                                             , x => x.MchFromDescription
                                                             , x => x.MchName
                                                             , x => x.GroupDesc
                                                             , x => x.GroupId);
            }

            // A null filter means no extra restriction.
            if (filter != null)
            {
                objects = objects.Where(filter);
            }

            return objects.ToBatch();            
        }

        public async Task<ItemClassFunctionRow> GetItemClassFunctionAsync(string itemClassId, string functionId)
        {
            return await WithDataContextAsync<ItemClassFunctionRow>((ctx) =>
            {
                // There is always a change that none of the parameters are set.
                if (string.IsNullOrEmpty(itemClassId) || string.IsNullOrEmpty(functionId))
                {
                    return null;
                }

                return (from x in ctx.ItemClassFunctions
                        where x.ItemClassId == itemClassId && 
                              x.FunctionId == functionId
                        select x).FirstOrDefault();
            }, "GetItemClassFunctionAsync");
        }

        public async Task<bool> UserHasAccessToObjectSiteAsync(string actualOjectSite)
        {
            // A null site is refused without a query; an empty string is still looked up.
            if (actualOjectSite == null)
            {
                return false;
            }

            return await WithDataContextAsync<bool>((ctx) =>
            {
                return ctx.MobileUserAllowedSites.Any(x => x.Contract == actualOjectSite);
            }, "UserHasAccessToObjectSiteAsync");
        }

        public async Task<PoolTask> GetPoolTaskForSurvey(long? mobileWorkOrderSeq, long? taskSeq)
        {
            // Loads every pool task and filters them in memory. The result is null when
            // GetPoolTasks returns null or nothing matches, and the first match wins.
            var poolTasks = await GetPoolTasks();
            return poolTasks?.Where(x => x.MobileWorkOrder.MobileWorkOrderSeq.Equals(mobileWorkOrderSeq) && x.JtTask.TaskSeq.Equals(taskSeq)).FirstOrDefault();
        }

        public async Task<bool> IsServerKeyPresent(long clientKey)
        {
            return await WithDataContextAsync<bool>(ctx =>
            {
                // The local key is turned into a string and checked against the jt_task key map.
                return ctx.IsServerKeyReceived("jt_task", clientKey.ToString());
            }, "IsServerKeyPresent");
        }

        public async Task<string> GetWoNoServerKey(long woNo)
        {
            return await WithDataContextAsync<string>(ctx =>
            {
                // Returns the server key stored for this local work order number under
                // active_work_order.
                return ctx.GetServerKeyValue("active_work_order", woNo.ToString());
            }, "GetWoNoServerKey");
        }

        public async Task<string> GetTaskSeqServerKey(long taskSeq)
        {
            return await WithDataContextAsync<string>(ctx =>
            {
                // Returns the server key stored for this local task sequence under jt_task.
                return ctx.GetServerKeyValue("jt_task", taskSeq.ToString());
            }, "GetTaskSeqServerKey");
        }

        public async Task<IEnumerable<SelectableSurvey>> GetExecutionInstanceSurveys(long mobileWorkOrderSeq)
        {
            return await WithDataContextAsync<List<SelectableSurvey>>((ctx) =>
            {
                var result = new List<SelectableSurvey>();
                // The task is looked up for the current user; if none is found the empty list is
                // returned.
                var wo = GetWorkTask(ctx, mobileWorkOrderSeq, _userInfo.UserId);

                if(wo == null)
                {
                    return result;
                }

                // A workflow entry is offered only when SurveyHelper counts at least one survey
                // for it; such entries carry a name but no Survey.
                var workflows = Utility.SurveyHelper.GetCurrentWorkflowsForState(wo);

                foreach (var workflow in workflows)
                {
                    var entryPoint = SurveyEntryPoint.ForExecutionInstance(null, null, wo.MobileWorkOrder.MobileWorkOrderSeq, workflow);

                    if (Utility.SurveyHelper.GetSurveyCount(ctx, entryPoint, wo) > 0)
                    {
                        result.Add(new SelectableSurvey
                        {
                            EntryPoint = entryPoint,
                            Name = workflow.ToLocalisedString(ctx.Model.Source),
                        });
                    }
                }

                // The assignment entry point is keyed by execution instance and task with no work
                // order sequence, and each of its surveys becomes a separate entry named after the
                // survey.
                SurveyEntryPoint assignmentEntryPoint
                    = SurveyEntryPoint.ForExecutionInstance(
                        wo.JtExecutionInstance.ExecutionInstanceSeq,
                        wo.TaskSeq,
                        null,
                        MobileWorkflowType.WorkAssignment);
                var surveys = GetSurveys(ctx, assignmentEntryPoint, false);
                foreach (var survey in surveys)
                {
                    result.Add(new SelectableSurvey
                    {
                        EntryPoint = assignmentEntryPoint,
                        Survey = survey.Survey,
                        Name = survey.Survey.SurveyName
                    });
                }

                return result;
            }, "GetExecutionInstanceSurveys");
        }

        public async Task<long> GetNextAnswerLineNo()
        {
            return await WithDataContextAsync<long>(ctx =>
            {
                // New answer ids count down from zero. The lowest answer id is compared with the
                // lowest picture answer id, and a missing picture minimum counts as 0.
                var seqNo = ctx.SurveyAnswers.Min(a => a.AnswerId);
                var pictSeqNo = ctx.MobileWorkOrderPictures.Min(a => a.SurveyAnswerId) ?? 0;
                seqNo = Math.Min(seqNo, pictSeqNo);
                // Any positive minimum is clamped to 0, so the result is always negative. Example:
                // answer ids 5 and -3 with a picture minimum of -7 give -8, and all-positive ids
                // give -1.
                if (seqNo > 0)
                {
                    seqNo = 0;
                }

                return seqNo - 1;
            }, "GetNextAnswerLineNo");
        }

        public async Task<int> GetSurveyCountAsync(SurveyEntryPoint entryPoint)
        {
            return await WithDataContextAsync<int>((ctx) => 
                Utility.SurveyHelper.GetSurveyCount(ctx, entryPoint), "GetSurveyCountAsync");
        }

        public async Task<IEnumerable<MobileSurvey>> GetSurveysAsync(SurveyEntryPoint entryPoint, bool includeSurveyData)
        {
            return await WithDataContextAsync<List<MobileSurvey>>(ctx =>
                GetSurveys(ctx, entryPoint, includeSurveyData), "GetSurveysAsync");
        }

        public async Task<MobileSurvey> GetSurveyAsync(SurveyEntryPoint entryPoint, string surveyId, bool includeSurveyData)
        {
            // GetSurveys is narrowed by surveyId, and null is returned when no survey matches.
            return await WithDataContextAsync<MobileSurvey>(ctx =>
                GetSurveys(ctx, entryPoint, includeSurveyData, surveyId).FirstOrDefault(), "GetSurveyAsync");
        }

        /// <summary>
        /// Collects every survey reachable through Survey-type questions that have a
        /// ConnectedSurvey, going depth first. The starting survey is added only if a descendant
        /// links back to it.
        /// </summary>
        private void GetChildSurveyIds(AppsDataContext ctx, string surveyId, HashSet<string> childSurveyIds)
        {
            var childSurveyIdsArr
                = ctx.SurveyQuestions
                        .Where(x => x.SurveyId == surveyId && 
                                    x.SurveyAnswerType == SurveyAnswerType.Survey &&
                                    x.ConnectedSurvey != null)
                        .Select(x => x.ConnectedSurvey)
                        .ToArray();
            foreach (var childSurveyId in childSurveyIdsArr)
            {
                // HashSet.Add returns false for an id already collected, so cycles and repeated
                // children stop the recursion instead of looping.
                if (childSurveyIds.Add(childSurveyId))
                {
                    GetChildSurveyIds(ctx, childSurveyId, childSurveyIds);
                }
            }
        }
    }
}
