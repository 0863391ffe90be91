/*
 * Read queries behind the mobile work order screens: per-task counts for each execution instance
 * action, work types, inventory quantities, purchase order receipts, work order returns, equipment
 * objects and their addresses, object measurements, grouped counts for the home tiles, object
 * parameters, task steps and the cause lists for cancelling, holding or not completing a task.
 * Each public method hands a lambda to WithDataContextAsync together with a label naming the
 * method, and materializes its result with ToArray, ToList or a single-row lookup inside that
 * lambda, so callers never receive a live query. The grouping counts share the private ApplyFilter
 * and ApplyFilters helpers, which wrap the class's _eiFilter, and the document count reads the
 * class's _FALSE value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using WelriVio.Framework.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using PoReceiptData = Weltador.Mobile.MWorkOrder.Data.Models.PoReceiptData;

namespace Weltador.Mobile.MWorkOrder.Data.Services
{
    public partial class DataHandler : DataAccessor<AppsDataContext>, IDataHandler
    {
        #region Private methods
        #region ExecutionInstanceActions

        /// <summary>
        /// Counts the rows of one action type that belong to a task, matched mostly by TaskSeq and
        /// for some types also by the execution instance sequence or work order number. The types
        /// that hold an execution instance check guard against a missing one by returning 0, and
        /// any type not listed here returns null rather than a count.
        /// </summary>
        private int? GetExecutionInstanceActionCount(AppsDataContext ctx, WorkTask wt,  ExecutionInstanceActionType actionType)
        {
            switch (actionType)
            {
                case ExecutionInstanceActionType.Materials:
                    //There is no local WO Mapping for MMR anymore
                    return ctx.MobileMaterialReqLines.Where(x => x.TaskSeq == wt.TaskSeq).Count();
                case ExecutionInstanceActionType.Expenses:
                    return (from i in ctx.MobileTaskExpenses where i.TaskSeq == wt.TaskSeq select i).Count();
                case ExecutionInstanceActionType.Pictures:
                    // A picture counts for this instance when its SurveyAnswerId equals the
                    // instance sequence or is 0, so pictures stored with answer id 0 are counted
                    // for every instance of the task.
                    return ctx.MobileWorkOrderPictures.Where(x => x.TaskSeq == wt.TaskSeq && (x.SurveyAnswerId == (long?)wt.JtExecutionInstance.ExecutionInstanceSeq || x.SurveyAnswerId == (long?)0)).Count();
                case ExecutionInstanceActionType.DocumentManagement:
                    // The trailing caret ends the key: for TaskSeq 42 the key is "TASK_SEQ=42^",
                    // which does not occur inside "TASK_SEQ=421^".
                    var keyRef = string.Format("TASK_SEQ={0}^", wt.TaskSeq);
                    // Only current revisions are kept, those whose OldDocRevRec is null, equal to
                    // _FALSE or the literal text "NULL". The list is materialized before the
                    // Contains test on F1KeyRef, so that substring test runs in memory.
                    var docs = ctx.MobileDocumentRevisions.Where(x => x.OldDocRevRec == null || x.OldDocRevRec == _FALSE || x.OldDocRevRec == "NULL").ToList();
                    return docs.Where(x=>x.F1KeyRef.Contains(keyRef)).Count();
                case ExecutionInstanceActionType.Time:
                    // Only finished clockings count, those with a StopTime, so a clocking that is
                    // still running is left out.
                    return wt.JtExecutionInstance == null ? 0 : ctx.MobileTaskClockings.Where(a => a.TaskSeq == wt.TaskSeq && a.StopTime != null).Count();
                case ExecutionInstanceActionType.Questionnaires:
                    if (wt.JtExecutionInstance != null)
                    {                        
                        // The survey count is scoped to this execution instance and task through
                        // the entry point that SurveyHelper receives.
                        var surveyInfo = SurveyEntryPoint.ForExecutionInstance(wt.JtExecutionInstance.ExecutionInstanceSeq, wt.TaskSeq);
                        return SurveyHelper.GetSurveyCount(ctx, surveyInfo, wt);
                    }
                    return 0;
                case ExecutionInstanceActionType.PurchaseRequest:
                    return ctx.MobilePurchReqLines.Where(x => x.WoNo == wt.WoNo && x.TaskSeq == wt.ActiveWorkOrder.WoNo).Count();
                case ExecutionInstanceActionType.Journal:
                    return wt.JtExecutionInstance != null ? ctx.WorkOrderJournals.Where(x => x.TaskSeq == wt.TaskSeq && x.TaskResourceSeq == wt.JtExecutionInstance.ExecutionInstanceSeq).Count() : 0;
                case ExecutionInstanceActionType.Returns:
                    return ctx.MobileWorkOrderReturns.Where(x => x.WoNo == wt.WoNo && x.TaskSeq == wt.TaskSeq).Count();
                case ExecutionInstanceActionType.LinkedTasks:
                    // Linked tasks are found from the task's MobileTaskId together with its
                    // TaskSeq.
                    return ctx.MobileWorkOrders.ForLinkedTasks(wt.JtTask.MobileTaskId, wt.TaskSeq).Count();
                case ExecutionInstanceActionType.TaskSteps:
                    return ctx.JtTaskSteps.Where(a => a.TaskSeq == wt.TaskSeq).Count();
                default:
                    //WorkOrder Specific Actions
                    return null;
            }
        }

        #endregion

        #endregion

        #region WorkType
        public async Task<WorkTypeRow> GetWorkTypeAsync(string workTypeId)
        {
            return await WithDataContextAsync(ctx => ctx.WorkTypes.Where(x => x.WorkTypeId == workTypeId).FirstOrDefault(), "GetWorkTypeAsync");
        }
        #endregion

        #region Inventory Parts
        public async Task<IEnumerable<Tuple<InventoryPartRow, double?>>> GetInventoryPartsAndQuantities()
        {
            // Both tables are materialized, and the group join then pairs each part with its
            // location rows on Contract and PartNo. The quantity is null when a part has no
            // location rows at all, and otherwise the sum with missing QtyOnhand taken as 0, so
            // rows holding 3 and null give 3.0.
            return await WithDataContextAsync(ctx => (from ip in ctx.InventoryParts.ToArray()
                                                      join ii in ctx.MobileMaterialLocations.ToArray()
                                                      on new { ip.Contract, ip.PartNo } equals new { ii.Contract, ii.PartNo }
                                                      into qtyOnHand
                                                      select new Tuple<InventoryPartRow, double?>(ip, qtyOnHand.Any() ? qtyOnHand.Sum(qo => qo.QtyOnhand ?? 0) : new double?())).ToArray(), "GetInventoryPartsAndQuantities");
        }
        #endregion

        #region Purchase Order Receipts

        /// <summary>
        /// Returns one entry per purchase request line of the work order that matches an order line
        /// on OrderNo, LineNo and ReleaseNo. Request lines with no matching order line are dropped.
        /// The purchase part and inventory part are looked up per line by Contract and PartNo, and
        /// each stays null when absent.
        /// </summary>
        public async Task<IEnumerable<PoReceiptData>> GetPurchaseOrderReceiptsAsync(long? woNo)
        {
            // The order lines of the work order are those raised from its purchase requests.
            return await WithDataContextAsync(ctx =>

            (from pr in ctx.MobilePurchReqLines.Where(x => x.WoNo == woNo).ToArray()
             join pl in ctx.PurchaseOrderLines.ToArray() on new { pr.OrderNo, pr.LineNo, pr.ReleaseNo } equals new { pl.OrderNo, pl.LineNo, pl.ReleaseNo }
             select new PoReceiptData
             {
                 PoReceipt = pl,
                 PurchasePart = ctx.PurchaseParts.FirstOrDefault(x => x.Contract == pl.Contract && x.PartNo == pl.PartNo),
                 InventoryPart = ctx.InventoryParts.FirstOrDefault(x => x.Contract == pl.Contract && x.PartNo == pl.PartNo),
             }).ToArray(), "GetPurchaseOrderReceiptsAsync");
        }

        #endregion

        #region Workorder Returns

        public async Task<IEnumerable<WoReturn>> GetWorkOrderReturnsAsync(long taskSeq)
        {
            // Both joins are left joins, so a return with no matching inventory part or condition
            // code still appears with null in that field. A return whose key matches several rows
            // appears once per match. The results are ordered by LineNo.
            return await WithDataContextAsync(ctx => (from x in ctx.MobileWorkOrderReturns
                                                      where x.TaskSeq == taskSeq
                                                      join a in ctx.InventoryParts on new { x.PartNo, x.Contract } equals new { a.PartNo, a.Contract } into parts
                                                      join c in ctx.ConditionCodes on x.ConditionCode equals c.ConditionCode into conditionCodes
                                                      from p in conditionCodes.DefaultIfEmpty()
                                                      from pp in parts.DefaultIfEmpty()
                                                      orderby x.LineNo
                                                      select new WoReturn
                                                      {
                                                          Return = x,
                                                          Part = pp,
                                                          ConditionCode = p
                                                      }).ToArray(), "GetWorkOrderReturnsAsync");
        }

        public async Task<WoReturn> GetTaskReturnAsync(long taskSeq, double pdaLineNo)
        {
            return await WithDataContextAsync(ctx =>
            {
                // LineNo is matched as a double against pdaLineNo, and only the first matching row
                // of the task is used.
                var returnRow = ctx.MobileWorkOrderReturns.Where(x => x.TaskSeq == taskSeq).FirstOrDefault(a => a.LineNo == pdaLineNo);

                if (returnRow == null)
                {
                    // No row for this task and line number gives null instead of an empty
                    // WoReturn.
                    return null;
                }

                var acr = new WoReturn
                {
                    Return = returnRow,
                    Part = ctx.InventoryParts.Where(x => x.PartNo == returnRow.PartNo && x.Contract == returnRow.Contract).FirstOrDefault()
                };

                // ConditionCode is looked up only when the return has one, so it stays unset
                // otherwise.
                if (returnRow.ConditionCode != null)
                    acr.ConditionCode = ctx.ConditionCodes.Where(x => x.ConditionCode == returnRow.ConditionCode).FirstOrDefault();

                return acr;
            }, "GetTaskReturnAsync");
        }

        public async Task<long> GetNextTaskReturnLineItemNoAsync(long taskSeq)
        {
            return await WithDataContextAsync(ctx =>
            {
                // Line numbers handed out here are negative and go one below the smallest negative
                // LineNo found among the return rows. With -1 and -3 present the result is -4, and
                // with no negative line it is -1.
                var retWO = ctx.MobileWorkOrderReturns.Where(x => x.LineNo < 0L).OrderBy(x => x.LineNo).FirstOrDefault();

                if (retWO != null)
                    return retWO.LineNo - 1;
                return -1L;
            }, "GetNextTaskReturnLineItemNoAsync");
        }

        #endregion
        #region Equipment Objects
        public async Task<IEnumerable<ObjectAddress>> GetEquipmentObjectAsync(string contract = null, string createWo = "*", bool retrieveItemClass = false)
        {          
            // Both tables are materialized and object types are left-joined on MchType, so
            // equipment with no type still appears with o as null. The createWo test does not
            // depend on the row: any value other than "*", "Y" or "L" returns an empty list.
            // Results are sorted by MchCode.
            return await WithDataContextAsync(ctx =>

                (from e in ctx.EquipmentObjects.ToArray()
                 join t in ctx.EquipmentObjectTypes.ToArray() on e.MchType equals t.MchType into objectType
                 from o in objectType.DefaultIfEmpty()
                 //fetch equipments only if create work order = ALL or YES or LIST
                 where ((createWo == "*" || createWo == "Y" || createWo == "L"))
                 orderby e.MchCode ascending
                 select new ObjectAddress
                 {
                     EquipmentObject = e,
                     ObjectAddr = e.LocationId == null ? null : ctx.LocationPartyAddresses.FirstOrDefault(x => x.LocationId == e.LocationId),
                     LogicalFetchItemClassId = !retrieveItemClass ? null : e.ItemClassId ?? o?.ItemClassId,
                     LogicalFetchItemClassSource = !retrieveItemClass ? ItemClassSource.NONE
                         : e.ItemClassId != null ? ItemClassSource.EQUIPMENT : o?.ItemClassId != null ? ItemClassSource.OBJECT_TYPE : ItemClassSource.NONE
                 }).ToList(), "GetEquipmentObjectAsync");
        }

        public async Task<EquipmentObjectRow> GetEquipmentObjectFromRowKeyAsync(string rowKey)
        {
            return await WithDataContextAsync(ctx =>

                (from e in ctx.EquipmentObjects
                 where e.ObjectRowKey == rowKey
                 select e).FirstOrDefault(), "GetEquipmentObjectFromRowKeyAsync");
        }

        public async Task<IEnumerable<LocationPartyAddressRow>> GetEquipmentObjectAddressesAsync(string locationId)
        {
            return await WithDataContextAsync(ctx =>

                ctx.LocationPartyAddresses.Where(x => x.LocationId == locationId).ToArray(), "GetEquipmentObjectAddressesAsync");
        }
        #endregion
        #region Object Measurements

        public async Task<IEnumerable<ObjectMeasurement>> GetObjectMeasurementsForTaskAsync(JtTaskRow task)
        {
            // The measurements come from the GetObjectMeasurements procedure, narrowed to the
            // task's actual object site and object id. GetObjectMeasurementsAsync below calls the
            // same procedure without arguments.
            return await WithDataContextAsync(ctx => ctx.Database.ExecuteProcedure<ObjectMeasurement>(() => ctx.GetObjectMeasurements(task.ActualObjectSite, task.ActualObjectId)).ToArray(), "GetObjectMeasurementsForTaskAsync");
        }

        public async Task<IEnumerable<ObjectMeasurement>> GetObjectMeasurementsAsync()
        {
            return await WithDataContextAsync(ctx => ctx.Database.ExecuteProcedure<ObjectMeasurement>(() => ctx.GetObjectMeasurements()).ToArray(), "GetObjectMeasurementsAsync");
        }

        public async Task<IEnumerable<MobileObjectMeasurementRow>> GetMobileObjectMeasurementsAsync(string contract, string mchCode)
        {
            return await WithDataContextAsync(ctx =>
                ctx.MobileObjectMeasurements.Where(a => a.Contract == contract && a.MchCode == mchCode).ToArray(), "GetMobileObjectMeasurementsAsync");
        }

        #endregion
        #region Grouping

        /// <summary>
        /// Returns a count per display key, built either per service group resource or per group of
        /// criteria.
        /// </summary>
        public async Task<Dictionary<string, int>> GetWoCountsForGroupedDataAsync(GroupingType groupType, List<List<object>> criteria)
        {
            return await WithDataContextAsync(ctx =>
            {
                switch (groupType)
                {
                    case GroupingType.Resource:
                        // Only criteria[1] is read in this case, and its elements are cast to
                        // WorkOrderFilter, so criteria needs at least two groups and a non-filter
                        // element there makes the cast throw.
                        var filteredQuery = ApplyFilters(ctx, ctx.JtExecutionInstances, criteria[1].Cast<WorkOrderFilter>());

                        var query = ctx.Database.ExecuteProcedure<WorkOrderCountByAssignedContractService>(() => ctx.GetWoCountsForAssignedContractServices()).ToArray();


                        
                        // Counts the filtered instances flagged IsServiceGroup under their
                        // ResourceDescription. The join to the procedure rows is a left join, so
                        // an instance with no row there is still counted. An instance whose
                        // ResourceId matches several rows is counted once per match.
                        var serviceGroupCounts = from instance in filteredQuery
                                     join wr in query on instance.ResourceId equals wr.ResourceId
                                     into joinedWos
                                     where instance.IsServiceGroup
                                     from wr in joinedWos.DefaultIfEmpty()
                                     orderby instance.ResourceDescription
                                     let categoryName = instance.ResourceDescription
                                     group instance by categoryName into wos
                                     let count = wos.Count()
                                     select new { CategoryName = wos.Key, Count = count };
                        // The grouping makes each ResourceDescription a single key, so
                        // ToDictionary meets no duplicate keys.
                        return serviceGroupCounts.ToDictionary(a => a.CategoryName, a => a.Count);
                    default:
                        // The home tiles: one count per group of criteria (a row and a column
                        // criterion), keyed by the group's display texts joined with "-", as
                        // the tiles read them. A filter narrows the instances through the quick
                        // filters, a priority row to the tasks with that priority.
                        var texts = QuickFilterHelper.MakeFilterDisplayTexts(criteria);
                        var instances = ctx.GetExecutionInstanceBaseQuery();
                        // The tasks are loaded once and reused by every priority criterion below,
                        // and the Contains test then runs against a plain array of TaskSeq values.
                        var tasks = ctx.JtTasks.ToArray();
                        var result = new Dictionary<string, int>();
                        for (int i = 0; i < criteria.Count; i++)
                        {
                            // Each group starts again from the base query, so filters from one
                            // group never narrow another group's count.
                            var groupQuery = instances;
                            foreach (var criterion in criteria[i])
                            {
                                // Criteria that are neither a WorkOrderFilter nor a
                                // MaintenancePriorityRow are ignored.
                                if (criterion is WorkOrderFilter)
                                {
                                    groupQuery = ApplyFilter(ctx, groupQuery, (WorkOrderFilter)criterion);
                                }
                                var priority = criterion as MaintenancePriorityRow;
                                if (priority != null)
                                {
                                    var taskSeqs = tasks.Where(x => x.PriorityId == priority.PriorityId).Select(x => x.TaskSeq).ToArray();
                                    groupQuery = groupQuery.Where(x => taskSeqs.Contains(x.TaskSeq));
                                }
                            }
                            // texts[i] must belong to criteria[i]. A group showing "Open" and
                            // priority "1" is stored under "Open-1". Two groups with the same
                            // texts share a key, and the later count replaces the earlier one.
                            result[string.Join("-", texts[i])] = groupQuery.Count();
                        }
                        return result;
                }
            }, "GetWoCountsForGroupedDataAsync");
        }

        #endregion

        #region Private methods
        #region Workorders

        private IQueryable<JtExecutionInstanceRow> ApplyFilter(AppsDataContext ctx, IQueryable<JtExecutionInstanceRow> query, WorkOrderFilter filter)
        {
            // The condition is built by _eiFilter for this context and filter, and then composed
            // onto the query.
            return query.Where(_eiFilter.ApplyFilter(ctx, filter));
        }

        private IQueryable<JtExecutionInstanceRow> ApplyFilters(AppsDataContext ctx, IQueryable<JtExecutionInstanceRow> query, IEnumerable<WorkOrderFilter> filters)
        {
            // The filters are chained in order, so an instance must pass every one of them. An
            // empty sequence returns the query unchanged.
            return filters.Aggregate(query, (filtered, filter) => ApplyFilter(ctx, filtered, filter));
        }

        #endregion
        #endregion
        #region Manage Object Parameters
        public async Task<bool> CheckObjectHasNoTestPointParamsAsync(string contract, string mchCode)
        {
            return await WithDataContextAsync(ctx =>{
                return IsTestPointDefined(ctx , contract , mchCode);
            }, "CheckObjectHasNoTestPointParamsAsync");
        }

        private bool IsTestPointDefined(AppsDataContext ctx, string contract, string mchCode)
        {
            // True when the object, given by Contract and MchCode, has at least one parameter row
            // whose TestPointId is "*". CheckObjectHasNoTestPointParamsAsync returns this value as
            // it stands.
            return ctx.EquipmentObjectParams.Where(x => x.Contract == contract && x.MchCode == mchCode && x.TestPointId == "*").Any();
        }

        #endregion       

        #region WorkOrderTask 

        public async Task<JtTaskRow> GetTaskAsync(long taskSeq)
        {
            return await WithDataContextAsync(ctx => ctx.JtTasks.Where(x => x.TaskSeq == taskSeq).FirstOrDefault(), "GetTaskAsync");
        }

        public async Task<TaskTaskStep> GetTaskStepAsync(long taskSeq, long taskStepSeq)
        {
            // SingleOrDefault gives null when the step does not exist and throws if the query
            // returns more than one row.
            return (await GetTaskStepsAsync(taskSeq, taskStepSeq)).SingleOrDefault();
        }

        public async Task<IEnumerable<TaskTaskStep>> GetTaskStepsAsync(long taskSeq, long? taskStepSeq = null)
        {
            // TaskHelper receives the task's steps already narrowed by TaskSeq, along with the
            // optional step sequence. When taskStepSeq is null, the call asks for all of the
            // task's steps.
            return await WithDataContextAsync(ctx => TaskHelper.GetTaskStepQuery(ctx, ctx.JtTaskSteps.Where(x => x.TaskSeq == taskSeq), taskSeq, taskStepSeq), "GetTaskStepsAsync");
        }

        public async Task<IEnumerable<long>> GetTaskStepSeqsAsync(long taskSeq)
        {
            // The step sequences come back in ascending order.
            return await WithDataContextAsync(ctx => (from ExecutionInstanceSeqObject in ctx.JtTaskSteps
                                                      where ExecutionInstanceSeqObject.TaskSeq == taskSeq
                                                      orderby ExecutionInstanceSeqObject.TaskStepSeq
                                                      select ExecutionInstanceSeqObject.TaskStepSeq).ToArray(), "GetTaskStepSeqsAsync");
        }

        public async Task<JtTaskStepRow> GetTaskStepRowAsync(long taskSeq, long taskStepSeq)
        {
            return await WithDataContextAsync(ctx => ctx.JtTaskSteps.Where(x => x.TaskSeq == taskSeq && x.TaskStepSeq == taskStepSeq).FirstOrDefault(), "GetTaskStepRowAsync");
        }

        public async Task<JtTaskRow> GetTaskRowAsync(long taskSeq)
        {
            return await WithDataContextAsync(ctx => ctx.JtTasks.Where(x => x.TaskSeq == taskSeq).FirstOrDefault(), "GetTaskRowAsync");
        }

        public async Task<IEnumerable<Reason>> GetCancelTaskCausesAsync(CancelCauseFilter filter)
        {
            return await WithDataContextAsync(ctx =>
            {
                // Each cause becomes a Reason that carries its code, its stored description and
                // the translation looked up under "CANCEL_WORK_ORDER_CAUSE". Only the causes that
                // pass the converted filter are kept.
                return ctx.CancelWorkOrderCauses.ApplyFilters(filter.ToListFilter()).Select(x => Reason.Create(x.CancelWorkOrderCause, x.Description, ctx.GetLanguageDescription("CANCEL_WORK_ORDER_CAUSE", x.CancelWorkOrderCause), true)).ToArray();
            }, "GetCancelTaskCausesAsync");
        }

        public async Task<IEnumerable<Reason>> GetOnHoldTaskCausesAsync()
        {
            return await WithDataContextAsync(ctx =>
            {
                // Only on-hold reasons whose OnHoldType is "C" are offered. Their translations are
                // looked up under "ON_HOLD_REASON".
                return ctx.OnHoldReasons.Where(x => x.OnHoldType == "C").Select(x => Reason.Create(x.ReasonId, x.Description, ctx.GetLanguageDescription("ON_HOLD_REASON", x.ReasonId), true)).ToArray();
            }, "GetOnHoldTaskCausesAsync");
        }

        public async Task<IEnumerable<Reason>> GetIncompletionTaskCausesAsync()
        {
            return await WithDataContextAsync(ctx =>
            {
                // Only incompletion causes whose Method is "T" are offered. Their translations are
                // looked up under "INCOMPLETION_CAUSE".
                return ctx.IncompletionCauses.Where(x=>x.Method == "T").Select(x => Reason.Create(x.IncompletionCause, x.Description, ctx.GetLanguageDescription("INCOMPLETION_CAUSE", x.IncompletionCause), true)).ToArray();
            }, "GetIncompletionTaskCausesAsync");
        }
        #endregion
    }
}
