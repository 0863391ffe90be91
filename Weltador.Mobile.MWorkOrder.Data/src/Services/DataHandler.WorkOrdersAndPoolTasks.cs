/*
 * Read queries for the DataHandler partial class, run against the local AppsDataContext. Each
 * public method either wraps its query in WithDataContextAsync, materializing rows before the
 * lambda returns, or builds on other DataHandler methods that do. Client-created work orders,
 * mobile work order sequences and task sequences take negative numbers that count down from -1, so
 * they stay apart from the positive values held elsewhere. Workflow permission checks are passed
 * on to WorkflowHelper. Linked-task lookups tie tasks together through a shared mobile task number
 * or source id, and resource-group selection narrows a list that has already been loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using WelriVio.Framework.Data;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Data.Services
{
    public partial class DataHandler : DataAccessor<AppsDataContext>, Interfaces.IDataHandler
    {
        /// <summary>
        /// Sorting the negative WoNo values ascending puts the lowest one first, and the result is
        /// one below it. For example, with -1 and -3 present the method returns -4, and with no
        /// negative numbers it returns -1.
        /// </summary>
        public async Task<long> GetNextClientWorkOrderNo()
        {
            return await WithDataContextAsync(ctx =>
            {
                var maxNo = ctx.ActiveWorkOrders.Where(x => x.WoNo < 0).Select(x => x.WoNo).OrderBy(x => x).FirstOrDefault();

                if (maxNo == null)
                    return -1;

                return (long)(maxNo - 1);
            }, method: "GetNextClientWorkOrderNo");
        }
        /// <summary>
        /// Uses the same downward negative numbering as GetNextClientWorkOrderNo, but over
        /// MobileWorkOrderSeq. For example, with -2 as the lowest value the method returns -3.
        /// </summary>
        public async Task<long> GetNextClientWorkOrderSequence()
        {
            return await WithDataContextAsync(ctx =>
            {
                var maxNo = ctx.MobileWorkOrders.Where(x => x.MobileWorkOrderSeq < 0).Select(x => x.MobileWorkOrderSeq).OrderBy(x => x).FirstOrDefault();

                if (maxNo == null)
                    return -1;

                return (long)(maxNo - 1);
            }, method: "GetNextClientWorkOrderSequence");
        }

        public async Task<IEnumerable<ItemClassRow>> GetItemClassAsync()
        {
            return await WithDataContextAsync(ctx =>
            {
                return ctx.ItemClasses.ToArray();
            }, method: "GetItemClassAsync");
        }

        public async Task<IEnumerable<EquipmentObjectPartyRow>> GetEquipmentObjectPartiesAsync(string currentContract, string currentMchCode)
        {
            return await WithDataContextAsync(ctx =>
            {
                return ctx.EquipmentObjectParties.Where(a => a.Contract == currentContract && a.MchCode == currentMchCode).ToArray();
            }, method: "GetEquipmentObjectPartiesAsync");
        }

        public async Task<IEnumerable<EquipmentObjectPartyRow>> GetEquipmentObjectPartiesAsync(string currentCustomerNo)
        {
            return await WithDataContextAsync(ctx =>
            {
                return ctx.EquipmentObjectParties.Where(a => a.Identity == currentCustomerNo).ToArray();
            }, method: "GetEquipmentObjectPartiesAsync");
        }

        /// <summary>
        /// Looks up whether the action is mandatory for the task's JtTask row, using the workflow
        /// rules that WorkflowHelper reads from the context.
        /// </summary>
        public async Task<bool> IsWorkflowActionMandatory(WorkTask workTask, string actionName)
        {
            return await WithDataContextAsync(ctx =>
            {
                return WorkflowHelper.IsWorkflowActionMandatory(ctx, workTask.JtTask, actionName);
            }, method: "IsWorkflowActionMandatory");
        }

        /// <summary>
        /// A null task is refused and an empty action is allowed, and both answers come back
        /// without opening a data context.
        /// </summary>
        public async Task<bool> IsActionAllowedByWorkflow(WorkTask workTask, string action)
        {
            if (workTask == null)
                return false;
            if (string.IsNullOrEmpty(action))
                return true;

            return await WithDataContextAsync(ctx =>
            {
                return WorkflowHelper.IsActionAllowedByWorkflow(ctx, workTask.JtTask, action);
            }, method: "IsActionAllowedByWorkflow");
        }

        /// <summary>
        /// The task is looked up by taskSeq. An unknown sequence gives false, the same answer as a
        /// null execution instance.
        /// </summary>
        public async Task<bool> IsActionAllowedByWorkflow(long? executionInstanceSeq, long taskSeq, string action)
        {
            if (executionInstanceSeq == null)
                return false;
            if (string.IsNullOrEmpty(action))
                return true;

            return await WithDataContextAsync(ctx =>
            {
                var task = ctx.JtTasks.FirstOrDefault(x => x.TaskSeq == taskSeq);
                if (task == null)
                    return false;

                return WorkflowHelper.IsActionAllowedByWorkflow(ctx, task, action);
            }, method: "IsActionAllowedByWorkflow");
        }

        public async Task<MobileWorkflowCfgFilterRow> GetMatchingWorkflowConfiguration(JtTaskRow jtTask)
        {
            return await WithDataContextAsync(ctx =>
                {
                    return WorkflowHelper.GetMatchingWorkflowConfigurationFilter(ctx, jtTask);
                }, method: "GetMatchingWorkflowConfiguration");
        }

        public async Task<MaintMaterialAllocationRow> GetMaterialAllocationAsync(string spareContract, string partNo, long maintMaterialOrderNo, long? activitySeq, long lineItemNo, string locationNo, string lotBatchNo, string serialNo, string configurationId, string engChgLevel, string waivDevRejNo)
        {
            return await WithDataContextAsync(ctx =>
                {
                    return GetMaterialAllocation(ctx, spareContract, partNo, maintMaterialOrderNo, activitySeq, lineItemNo, locationNo, lotBatchNo, serialNo, configurationId, engChgLevel, waivDevRejNo);
                }, method: "GetMaterialAllocationAsync");
        }

        /// <summary>
        /// Each null filter argument is replaced by the placeholder that stored rows use for
        /// "none": activitySeq becomes 0, engChgLevel becomes "1", and lot, serial, configuration
        /// and waiver become "*". This lets a caller pass null and still match those rows.
        /// </summary>
        private static MaintMaterialAllocationRow GetMaterialAllocation(AppsDataContext ctx, string spareContract, string partNo, long maintMaterialOrderNo, long? activitySeq, long lineItemNo, string locationNo, string lotBatchNo, string serialNo, string configurationId, string engChgLevel, string waivDevRejNo)
        {
            return ctx.MaintMaterialAllocations.FirstOrDefault(x =>
                        x.SpareContract == spareContract && x.PartNo == partNo && x.MaintMaterialOrderNo == maintMaterialOrderNo && x.ActivitySeq == (activitySeq ?? 0) && x.LineItemNo == lineItemNo && x.LocationNo == locationNo &&
                        x.LotBatchNo == (lotBatchNo ?? "*") && x.SerialNo == (serialNo ?? "*") && x.ConfigurationId == (configurationId ?? "*") && x.EngChgLevel == (engChgLevel ?? "1") && x.WaivDevRejNo == (waivDevRejNo ?? "*"));
        }

        /// <summary>
        /// Returns every allocation for the part at the spare contract, with no order, line or
        /// location filter.
        /// </summary>
        public async Task<IEnumerable<MaintMaterialAllocationRow>> GetMaterialAllocationsAsync(string spareContract, string partNo)
        {
            return await WithDataContextAsync(ctx =>
                ctx.MaintMaterialAllocations.Where(x =>
                    x.SpareContract == spareContract && x.PartNo == partNo).ToArray(), method: "GetMaterialAllocationsAsync");
        }

        /// <summary>
        /// Walks the spare structure depth first and keeps the contract fixed. Each row is added
        /// before its children, and a row is descended into only when HasStructure equals "YES"
        /// ignoring case, through its ComponentSpareId.
        /// </summary>
        void GetEquipRecursive(AppsDataContext ctx, string spareId, string contract, List<MobileEquipSpareStructureRow> into)
        {
            foreach (var x in ctx.MobileEquipSpareStructures.Where(a => a.SpareId == spareId && a.SpareContract == contract))
            {
                into.Add(x);
                if (x.HasStructure.ToUpper() == "YES")
                    GetEquipRecursive(ctx, x.ComponentSpareId, contract, into);
            }
        }

        /// <summary>
        /// Joins the structure rows to inventory items on contract and part number. The anonymous
        /// key types have matching property names on both sides so that they compare equal by
        /// value. A structure row with no inventory match is dropped, and a row with several
        /// matches yields one result per match.
        /// </summary>
        public async Task<IEnumerable<DetachedSparePart>> GetDetachedSpareParts(string spareId, string contract)
        {
            return await WithDataContextAsync(ctx =>
            {
                var detachedParts = new List<MobileEquipSpareStructureRow>();
                GetEquipRecursive(ctx, spareId, contract, detachedParts);

                var items = GetInventoryParts(ctx, contract, true, true, null, false);

                return detachedParts.Join(items,
                                    dp => new { ComponentSpareContract = dp.ComponentSpareContract, ComponentSpareId = dp.ComponentSpareId },
                                    inv => new { ComponentSpareContract = inv.Contract, ComponentSpareId = inv.PartNo },
                                    (detach, inv) => new DetachedSparePart(inv, detach)).ToArray();
            }, method: "GetDetachedSpareParts");
        }

        public async Task<IEnumerable<PoolTask>> GetPoolTasks()
        {
            return await GetPoolTasksWithPriorityCategories();
        }

        /// <summary>
        /// Loads the full pool-task list and filters it in memory by work order number and task
        /// sequence. The method returns null when the list is null or no entry matches.
        /// </summary>
        public async Task<PoolTask> GetPoolTask(long woNo, long taskSeq)
        {
            var tasks = await GetPoolTasks();
            return tasks?.FirstOrDefault(x => x.MobileWorkOrder.WoNo.Equals(woNo) && x.JtTask.TaskSeq.Equals(taskSeq));
        }

        public async Task<MobileWorkOrderRow> GetMobileWorkOrder(long mobileWorkOrderSeq)
        {
            return await WithDataContextAsync(ctx =>
            {
                return ctx.MobileWorkOrders.FirstOrDefault(a => a.MobileWorkOrderSeq == mobileWorkOrderSeq);
            }, method: "GetMobileWorkOrder");
        }

        public async Task<MobileWorkOrderRow> GetMobileWorkOrder(long taskSeq, long woNo)
        {
            return await WithDataContextAsync(ctx =>
            {
                return ctx.MobileWorkOrders.FirstOrDefault(a => a.TaskSeq == taskSeq && a.WoNo == woNo);
            }, method: "GetMobileWorkOrder");
        }

        public async Task<ActiveWorkOrderRow> GetActiveWorkOrder(long woNo)
        {
            return await WithDataContextAsync(ctx =>
            {
                return ctx.ActiveWorkOrders.FirstOrDefault(x => x.WoNo == woNo);
            }, method: "GetActiveWorkOrder");
        }

        /// <summary>
        /// Finds another task (taskSeq is excluded) that shares the mobile task number, and returns
        /// the active work order whose source id matches that task's source id. When CaseSensitive
        /// is false, the work order's SourceId is lowered before comparison, while the
        /// additional-data SourceId is compared as stored.
        /// </summary>
        public async Task<ActiveWorkOrderRow> GetLinkedWorkOrder(string mobileTaskNo, long taskSeq)
        {
            var workOrderRow = await WithDataContextAsync(ctx =>
            {
                _logger.Information($"GetLinkedWorkOrder: mobileTaskNo={mobileTaskNo}, taskSeq={taskSeq}");

                var query = ctx.JtTaskAdditionalData.Where(y => y.MobileTaskNo == mobileTaskNo && y.TaskSeq != taskSeq).
                    Join(ctx.ActiveWorkOrders, td => td.SourceId, waw => CaseSensitive ? waw.SourceId : waw.SourceId.ToLower(), (td, wa) => wa);

                return query.FirstOrDefault();
            }, method: "GetLinkedWorkOrder");

            return workOrderRow;
        }

        /// <summary>
        /// Returns the highest OrderNo on the work order plus one. For example, with 1, 2 and 5
        /// present it returns 6, and with no tasks it returns 1.
        /// </summary>
        public async Task<long> GetNextTaskOrderNo(long woNo)
        {
            return await WithDataContextAsync(ctx =>
            {
                var maxNo = ctx.JtTasks.Where(x => x.WoNo == woNo).OrderByDescending(x => x.OrderNo).Select(x => x.OrderNo).FirstOrDefault();

                if (maxNo == null)
                    return 1;

                return ((long)maxNo) + 1;
            }, method: "GetNextTaskOrderNo");
        }
        /// <summary>
        /// Same downward scheme over JtTask sequences. For example, with -1 and -2 present it
        /// returns -3.
        /// </summary>
        public async Task<long> GetNextClientTaskSequence()
        {
            return await WithDataContextAsync(ctx =>
            {
                var query = ctx.JtTasks.Where(x => x.TaskSeq < 0).OrderBy(x => x.TaskSeq).Select(x => x.TaskSeq);

                var maxNo = query.FirstOrDefault();

                if (maxNo == null)
                    return -1;

                return ((long)maxNo) - 1;
            }, method: "GetNextClientTaskSequence");
        }

        public async Task<JtTaskAddressRow> GetJtTaskAddressAsync(long taskSeq)
        {
            return await WithDataContextAsync(ctx =>
                {
                    return GetJtTaskAddressRow(ctx, taskSeq);
                }, method: "GetJtTaskAddressAsync");
        }

        /// <summary>
        /// SingleOrDefault throws if more than one address row exists for the task. When the row
        /// has a LocationId but is missing Address1 or Address2, the whole row is replaced by one
        /// built from the first party address of that location. The original row's other fields are
        /// not kept.
        /// </summary>
        private JtTaskAddressRow GetJtTaskAddressRow(AppsDataContext ctx, long taskSeq)
        {
            JtTaskAddressRow taskAddress = ctx.JtTaskAddresses.SingleOrDefault(x => x.TaskSeq == taskSeq);
            if (!string.IsNullOrEmpty(taskAddress?.LocationId))
            {
                if (string.IsNullOrEmpty(taskAddress.Address1) || string.IsNullOrEmpty(taskAddress.Address2))
                {
                    var positions = ctx.LocationPartyAddresses.Where(x => x.LocationId == taskAddress.LocationId).ToArray();
                    taskAddress = SetToJTTaskAddress(positions.FirstOrDefault());
                }
            }
            return taskAddress;
        }

        /// <summary>
        /// Uses the same join as GetLinkedWorkOrder but counts the matches, so a single linked
        /// active work order is enough to return true.
        /// </summary>
        public async Task<bool> DoLinkedTasksExistForThisSourceIdAsync(string mobileTaskNo, long taskSeq)
        {
            return await WithDataContextAsync(ctx =>
            {
                var cnt = ctx.JtTaskAdditionalData.Where(y => y.MobileTaskNo == mobileTaskNo && y.TaskSeq != taskSeq).
                    Join(ctx.ActiveWorkOrders, td => td.SourceId, waw => CaseSensitive ? waw.SourceId : waw.SourceId.ToLower(), (td, wa) => wa).Count();

                return cnt > 0;
            }, method: "DoLinkedTasksExistForThisSourceIdAsync");
        }

        /// <summary>
        /// taskSeq arrives as text and is parsed with long.Parse, which throws on non-numeric
        /// input. Tasks with the same source id that are assigned to the user or to nobody are
        /// kept, excluding this task. The inner joins drop tasks that lack a mobile work order or
        /// additional data. Because the mobile work order join is on WoNo alone, several mobile
        /// work orders on one work order multiply the results.
        /// </summary>
        public async Task<IEnumerable<PoolTask>> GetLinkedTasks(string sourceId, string taskSeq, string userId)
        {
            return await WithDataContextAsync(ctx =>
            {
                List<PoolTask> poolTasks = new List<PoolTask>();

                var query = from td in ctx.JtTasks.Where(x => x.SourceId == sourceId && (x.AssignedWorker == userId || x.AssignedWorker == null) && x.TaskSeq != long.Parse(taskSeq))
                            join mw in ctx.MobileWorkOrders on td.WoNo equals mw.WoNo
                            join tad in ctx.JtTaskAdditionalData on td.TaskSeq equals tad.TaskSeq
                            select new { jt = td, mw = mw, tad = tad };

                foreach (var i in query)
                {
                    var pt = new PoolTask()
                    {
                        MobileWorkOrder = i.mw,
                        JtTask = i.jt,
                        TaskAdditionalData = i.tad
                    };

                    poolTasks.Add(pt);
                }
                _logger.Information($"DataHandler - GetLinkedTasks: pt count={poolTasks.Count}");
                return poolTasks;
            }, method: "GetLinkedTasks");
        }

        public async Task<IEnumerable<MobileResourceGroupRow>> GetResourceGroupsAsync(string employeeNo, string timeTypeId, string company, string contract)
        {
            return await WithDataContextAsync(ctx =>
            {
                // An empty timeTypeId leaves the time type unfiltered.
                List<MobileResourceGroupRow> resourceGroups = new List<MobileResourceGroupRow>();

                // All matching rows are read so GetResourceGroupAsync can pick among them.
                // The contract argument is not part of the filter.
                if (string.IsNullOrEmpty(timeTypeId))
                    resourceGroups = (from resourceGroup in ctx.MobileResourceGroups
                                      where resourceGroup.EmpNo == employeeNo && resourceGroup.Company == company
                                      select resourceGroup).ToList();
                else
                    resourceGroups = (from resourceGroup in ctx.MobileResourceGroups
                                      where resourceGroup.EmpNo == employeeNo && resourceGroup.Company == company && resourceGroup.TimeTypeId == timeTypeId
                                      select resourceGroup).ToList();

                return resourceGroups;
            }, method: "GetResourceGroupsAsync");
        }

        /// <summary>
        /// Unlike GetResourceGroupsAsync, this filter includes the contract. The first matching
        /// group's ResourceSeq is returned, or null when nothing matches.
        /// </summary>
        public async Task<long?> GetEmployeeResourceSeq(string employeeNo, string company, string contract)
        {
            return ((await WithDataContextAsync(ctx =>
            (from resourceGroup in ctx.MobileResourceGroups
             where resourceGroup.EmpNo == employeeNo && resourceGroup.Company == company && resourceGroup.Contract == contract
             select resourceGroup).Distinct().FirstOrDefault(), method: "GetEmployeeResourceSeq")))?.ResourceSeq;
        }

        /// <summary>
        /// A single loaded group is returned as is. Otherwise the travel-type lookup takes
        /// precedence over the primary-parent check, and with neither flag set the result is null.
        /// With zero loaded groups, every path ends in null.
        /// </summary>
        public async Task<MobileResourceGroupRow> GetResourceGroupAsync(string employeeNo, string timeTypeId, string company, string contract, bool getDefaultTravelType, bool IsPrimaryParentResource)
        {
            var resourceGroups = await GetResourceGroupsAsync(employeeNo, timeTypeId, company, contract);

            if (resourceGroups.Count() == 1)
                return resourceGroups.FirstOrDefault();
            else if (getDefaultTravelType)
            {
                // Matches the employee's TravelResourceGroupSeq against each loaded group's
                // ResourceParentSeq. An employee number unknown to MaintPersonEmployees gives
                // null.
                return (await WithDataContextAsync(ctx =>
                {
                    // Get the maint_person detail from the employee no
                    var employee = ctx.MaintPersonEmployees.FirstOrDefault(x => x.EmpNo == employeeNo);
                    if (employee == null)
                        return null;

                    // Only the groups already loaded are searched.
                    return resourceGroups.FirstOrDefault(a => a.ResourceParentSeq == employee.TravelResourceGroupSeq);
                }, method: "GetResourceGroupAsync"));
            }
            else if (IsPrimaryParentResource)
                return resourceGroups.FirstOrDefault(x => x.IsPrimaryParentResource == _TRUE);
            else
                return null;
        }

        public async Task<IEnumerable<LocationPartyAddressRow>> GetPositionAddressesAsync()
        {
            return await WithDataContextAsync(ctx =>
            {
                // Only party addresses flagged with the _TRUE marker as position addresses are
                // returned.
                return ctx.LocationPartyAddresses.Where(x => x.PositionAddress == _TRUE).ToList();
            }, method: "GetPositionAddressesAsync");
        }

        public async Task<bool> HasTaskStepsForTaskAsync(long taskSeq)
        {
            // Any stops at the first step found, so this only checks that at least one step
            // exists.
            return await WithDataContextAsync(ctx => ctx.JtTaskSteps.Any(x => x.TaskSeq == taskSeq), "HasTaskStepsForTaskAsync");
        }

        public async Task<bool> WorkTaskHasReturnsAsync(long taskSeq)
        {
            return await WithDataContextAsync(ctx =>
            {
                return ctx.MobileWorkOrderReturns.Any(i => i.TaskSeq == taskSeq);
            }, method: "WorkTaskHasReturnsAsync");
        }

        /// <summary>
        /// Keyed by the execution instance rather than the task sequence, unlike the neighbouring
        /// checks.
        /// </summary>
        public async Task<bool> WorkTaskHasEFormAnswersAsync(long executionInstanceSeq)
        {
            return await WithDataContextAsync(ctx =>
            {
                return ctx.MobileWoSurveyAnswers.Any(i => i.ExecutionInstanceSeq == executionInstanceSeq);
            }, method: "WorkTaskHasEFormAnswersAsync");
        }

        public async Task<bool> WorkTaskHasExpensesAsync(long taskSeq)
        {
            return await WithDataContextAsync(ctx =>
            {
                return ctx.MobileTaskExpenses.Any(x => x.TaskSeq == taskSeq);
            }, method: "WorkTaskHasExpensesAsync");
        }
        /// <summary>
        /// Counts requisitions whose Buyer equals the task's assigned worker. A missing task or an
        /// unassigned task therefore gives false.
        /// </summary>
        public async Task<bool> WorkTaskHasMaterialsAsync(long taskSeq)
        {
            return await WithDataContextAsync(ctx =>
            {
                long requisitionCount = ctx.JtTasks.Where(x => (x.TaskSeq.Equals(taskSeq) && (x.AssignedWorker != null))).Join(ctx.MaintMaterialRequisitions, tsk => tsk.AssignedWorker, req => req.Buyer, (tsk, req) => req).Count();
                return requisitionCount > 0;
            }, method: "WorkTaskHasMaterialsAsync");
        }

        public async Task<bool> WorkTaskHasPicturesAsync(long taskSeq)
        {
            return await WithDataContextAsync(ctx =>
            {
                return ctx.MobileWorkOrderPictures.Any(p => p.TaskSeq == taskSeq);
            }, method: "WorkTaskHasPicturesAsync");
        }

        /// <summary>
        /// Loads the task's documents through GetTaskDocumentsAsync and reports whether the result
        /// has any entries.
        /// </summary>
        public async Task<bool> WorkTaskHasDocumentsAsync(long taskSeq)
        {
            IEnumerable<TaskDocument> documents = await GetTaskDocumentsAsync(taskSeq, false);
            return documents.Any();
        }
    }
}
