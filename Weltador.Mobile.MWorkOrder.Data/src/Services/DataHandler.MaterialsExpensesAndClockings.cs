/*
 * Reads work-order task data from the local app data context: materials, expenses, clockings, time
 * types, purchase requests, PO receipts, inventory locations and work tasks. Every public method
 * is async and runs its query inside WithDataContextAsync, which hands the lambda a context ctx;
 * results are single rows, arrays, or composite models built by chaining key lookups across
 * several tables. Several methods return the next sequence number for a new local record, and the
 * expense and measurement ones count downward from -1. Shared state read here is _userInfo
 * (employee number, user id), IsTimeClockingRoleUser, and the _TRUE/_FALSE flag strings.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Services
{
    #region Using Directives

    using Weltador.Mobile.MWorkOrder.Data.Enumerations;
    using Weltador.Mobile.MWorkOrder.Data.Interfaces;
    using Weltador.Mobile.MWorkOrder.Data.Models;
    using Weltador.Mobile.MWorkOrder.Data.Utility;
    using WelriVio.Data;
    using WelriVio.Framework.Data;
    using Unity;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    #endregion

    /// <summary>
    /// Data handler implementation for work orders
    /// </summary>
    public partial class DataHandler : DataAccessor<AppsDataContext>, IDataHandler
    {
        #region Task Expense Methods

        /// <summary>
        /// Get expense entries within the selected work task.
        /// </summary>
        /// <param name="taskSeq">Task sequence number</param>
        /// <param name="transactionId">Transaction id</param>
        /// <returns>MobileTaskExpensesRow</returns>
        public async Task<MobileTaskExpensesRow> GetWorkOrderTaskExpenseAsync(long taskSeq, long transactionId)
        {
            // Matches on both task sequence and transaction id and returns the first such expense
            // row, or null when there is none.
            return await WithDataContextAsync(ctx =>
                ctx.MobileTaskExpenses.FirstOrDefault(x => x.TaskSeq == taskSeq && x.TransactionId == transactionId));
        }

        #endregion

        #region Material Methods

        /// <summary>
        /// Get all materials associated with the work task.
        /// </summary>
        /// <param name="woNo">Work order number</param>
        /// <param name="taskSeq">Task sequence number</param>
        /// <param name="view">Material view to determine what materials to select</param>
        /// <returns>TaskMaterial list</returns>
        public async Task<IEnumerable<TaskMaterial>> GetTaskMaterialsAsync(long woNo, long taskSeq, MaterialView view)
        {
            // Which materials come back for the given view is decided by the context's
            // GetTaskMaterials query, not here.
            return await WithDataContextAsync(ctx =>
                ctx.GetTaskMaterials(woNo, taskSeq, view));
        }

        /// <summary>
        /// Builds one TaskMaterial for the mobile material request line identified by five keys,
        /// then attaches the related stock location, part, condition code, reservation state,
        /// purchase request and PO line, each of which may be null.
        /// </summary>
        public async Task<TaskMaterial> GetTaskMaterialAsync(long woNo, long taskSeq, long lineItemNo, long lineItemNoDetail, long maintMaterilaOrderNo)
        {
            return await WithDataContextAsync(ctx =>
            {
                // All five key values must match; if no line matches, the method returns null
                // before any other lookup is done.
                var material = ctx.MobileMaterialReqLines.FirstOrDefault(x =>
                    x.TaskSeq == taskSeq && x.WoNo == woNo && x.LineItemNo == lineItemNo && x.LineItemNoDetail == lineItemNoDetail &&
                    x.MaintMaterialOrderNo == maintMaterilaOrderNo);

                if (material == null)
                {
                    return null;
                }

                // This request line is matched only on work order, task and line item, not on
                // material order number; when several exist the one with the lowest
                // MaintMaterialOrderNo is used, and it is null when none exist.
                var maintMaterialReqLine = ctx.MaintMaterialReqLines.Where(x =>
                    x.WoNo == woNo && x.TaskSeq == taskSeq && x.LineItemNo == lineItemNo)
                    .OrderBy(x => x.MaintMaterialOrderNo).FirstOrDefault();

                var result = new TaskMaterial();

                // A null ActivitySeq becomes 0, so a line without an activity is compared against
                // locations whose ActivitySeq equals 0 rather than against null.
                var actSeq = material.ActivitySeq.GetValueOrDefault();

                // The stock location must agree on every identifying field (location, part, site,
                // lot/batch, serial, EC level, configuration, activity); any difference leaves
                // MaterialLocation null.
                result.MaterialLocation = ctx.MobileMaterialLocations.FirstOrDefault(x =>
                    x.LocaNo == material.LocationNo && x.PartNo == material.PartNo && x.Contract == material.SpareContract &&
                    x.LbNo == material.LotBatchNo && x.SerialNo == material.SerialNo && x.EcLevel == material.EngChgLevel &&
                    x.ConfigurationId == material.ConfigurationId && x.ActivitySeq == actSeq);

                result.Material = material;
                result.MaintMaterialReqLine = maintMaterialReqLine;

                // Both lookups use the line's spare contract and part or condition code, and yield
                // null when no row matches.
                result.SyncPart = ctx.InventoryParts.FirstOrDefault(x => x.Contract == material.SpareContract && x.PartNo == material.PartNo);
                result.ConditionCode = ctx.ConditionCodes.FirstOrDefault(x => x.ConditionCode == material.ConditionCode);

                // IsReserved is true exactly when GetMaterialAllocation finds an allocation row
                // for the same site, part, order, activity, line, location, lot, serial,
                // configuration, EC level and waiver number.
                var maintMaterialAllocationRow = GetMaterialAllocation(ctx, material.SpareContract, material.PartNo, material.MaintMaterialOrderNo, material.ActivitySeq, material.LineItemNo, material.LocationNo,
                    material.LotBatchNo, material.SerialNo, material.ConfigurationId, material.EngChgLevel, material.WaivDevRejNo);

                result.IsReserved = maintMaterialAllocationRow != null;

                // The purchase request lookup runs only when a request line was found and it
                // carries a requisition number; otherwise RelatedPurchaseRequest stays null.
                if (result?.MaintMaterialReqLine?.RequisitionNo != null)
                {
                    result.RelatedPurchaseRequest = ctx.MobilePurchReqLines.FirstOrDefault(x =>
                        x.WoNo == woNo && x.TaskSeq == taskSeq && x.RequisitionNo == result.MaintMaterialReqLine.RequisitionNo);
                }

                // The PO line is reached through the purchase request's order, line and release
                // numbers, so RelatedPoReceipt stays null whenever no purchase request was found.
                if (result.RelatedPurchaseRequest != null)
                {
                    result.RelatedPoReceipt = ctx.PurchaseOrderLines.FirstOrDefault(x =>
                        x.LineNo == result.RelatedPurchaseRequest.LineNo && x.OrderNo == result.RelatedPurchaseRequest.OrderNo &&
                        x.ReleaseNo == result.RelatedPurchaseRequest.ReleaseNo);
                }

                return result;
            });
        }


        /// <summary>
        /// Calculate the next allocated line number (LINE_ITEM_NO).
        /// </summary>
        /// <param name="taskSeq">Task sequence number</param>
        /// <returns>Line number</returns>
        public async Task<long> GetNextTaskMaterialLineNo(long taskSeq)
        {
            return await WithDataContextAsync(ctx =>
            {
                // The numbering rule for the next LINE_ITEM_NO within the task is in the context's
                // GetNextMobileMaterialLineItemNo.
                return ctx.GetNextMobileMaterialLineItemNo(taskSeq);
            });
        }

        /// <summary>
        /// Calculate the next allocated line number (MAINT_MATERIAL_ORDER_NO).
        /// </summary>
        /// <returns>Next Maint Material Order No.</returns>
        public async Task<long> GetNextMaintMaterialOrderNoAsync()
        {
            return await WithDataContextAsync(ctx =>
            {
                // The context method's result is returned straight from the lambda.
                return ctx.GetNextMaintMaterialOrderNoAsync();
            });
        }

        /// <summary>
        /// Calculate the next allocated LINE_ITEM_NO_DETAIL
        /// </summary>
        public async Task<long> GetNextMobileMaterialMaterialLineItemNoDetailAsync(long taskSeq, long woNo, long maintMaterialOrderNo, long lineItemNo)
        {
            return await WithDataContextAsync(ctx =>
            {
                // The next detail number is scoped to the combination of task, work order,
                // material order number and line item.
                return ctx.GetNextMobileMaterialReqLineLineItemNoDetail(taskSeq, woNo, maintMaterialOrderNo, lineItemNo);
            });
        }

        #endregion

        #region Work Task Clocking

        /// <summary>
        /// Retrieve the next task clocking sequence number
        /// </summary>
        public async Task<long> GetNextTaskClockingSequence()
        {
            return await WithDataContextAsync(ctx =>
            {
                // How the next clocking sequence is chosen is left to the context method.
                return ctx.GetNextTaskClockingSequence();
            });
        }

        #endregion Work Task Clocking

        #region Work-order Expenses

        /// <summary>
        /// Retrive a unique transaction id for a new expense report entry
        /// </summary>
        /// <param name="taskSeq">Task sequence number</param>
        /// <returns>Task expense transaction Id</returns>
        public async Task<long> GetNextWorkOrderExpenseRowNo(long taskSeq)
        {
            // Finds the lowest negative transaction id among all expense rows, whatever their
            // task, and returns one below it; positive ids are ignored. Example: existing ids 5,
            // -1 and -3 give lowest -3, so -4 is returned; with no negative ids the result is -1.
            return await WithDataContextAsync(ctx =>
            {
                var taskExpense = ctx.MobileTaskExpenses
                    .Where(i => i.TransactionId < 0)
                    .OrderBy(x => x.TransactionId)
                    .FirstOrDefault();

                // Also covers an empty table, which starts the negative sequence at -1.
                if (taskExpense == null)
                {
                    return -1;
                }

                return taskExpense.TransactionId - 1;
            });
        }

        #endregion

        #region Framework Methods
        /// <summary>
        /// Retrive a unique transaction id for a new measurement entry.
        /// </summary>
        /// <returns>Work order measurement value seq</returns>
        public async Task<long> GetNextWorkOrderMeasurementValueSeq()
        {
            // Takes the measurement row with the lowest ValuesSeq in the whole table. Example:
            // lowest -5 returns -6; lowest 0 or 7 returns -1; an empty table also returns -1. The
            // result is therefore always negative and below every existing negative value.
            return await WithDataContextAsync(ctx =>
            {
                var objectMeasurement = ctx.MobileObjectMeasurements.OrderBy(x => x.ValuesSeq)
                    .FirstOrDefault();

                if (objectMeasurement != null)
                {
                    if (objectMeasurement.ValuesSeq >= 0)
                    {
                        return -1;
                    }
                    return objectMeasurement.ValuesSeq - 1;
                }
                return -1;

            });
        }
        #endregion

        #region Purchase Requests

        /// <summary>
        /// Get all mobile purchase requests.
        /// </summary>
        /// <returns>IEnumerable<WoPurchaseRequest> list of wo purchase request type</returns>
        public async Task<IEnumerable<WoPurchaseRequest>> GetMobilePurchaseRequestsAsync(long taskSeq)
        {
            // Building the purchase request models for the task is done by the context's
            // GetWoPurchaseRequestsFor.
            return await WithDataContextAsync(ctx =>
                ctx.GetWoPurchaseRequestsFor(taskSeq));
        }

        /// <summary>
        /// Gets a mobile purchase request. and it's data
        /// </summary>
        /// <returns>WOPURCHASEREQUEST</returns>
        public async Task<WoPurchaseRequest> GetMobilePurchaseRequestAsync(long taskSeq, string lineNo, string releaseNo, string requisitionNo)
        {
            return await WithDataContextAsync(ctx =>
            {
                // ForTask narrows the lines to the given task before matching line, release and
                // requisition numbers; no match returns null.
                var prl = ctx.MobilePurchReqLines.ForTask(ctx, taskSeq).FirstOrDefault(x =>
                            x.LineNo == lineNo && x.ReleaseNo == releaseNo && x.RequisitionNo == requisitionNo);

                if (prl == null)
                {
                    return null;
                }

                // Purchase part is matched by site and part, the requisition by its number; either
                // may be null if missing.
                var result = new WoPurchaseRequest
                {
                    PurchaseRequestLine = prl,
                    PurchasePart = ctx.PurchaseParts.FirstOrDefault(x => x.Contract == prl.Contract && x.PartNo == prl.PartNo),
                    PurchaseRequisition = ctx.PurchaseRequisitions.FirstOrDefault(x => x.RequisitionNo == prl.RequisitionNo)
                };

                // The condition code is looked up only when the line has one, so ConditionCode
                // stays null otherwise.
                if (prl.ConditionCode != null)
                {
                    result.ConditionCode = ctx.ConditionCodes.FirstOrDefault(x => x.ConditionCode == prl.ConditionCode);
                }

                return result;

            });
        }
        #endregion

        #region PO Receipt

        /// <summary>
        /// Gets PoReceipt
        /// </summary>
        public async Task<PoReceiptData> GetPoReceiptAsync(string orderNo, string lineNo, string releaseNo)
        {
            return await WithDataContextAsync(ctx =>
            {
                // The PO line must match order, line and release numbers; when absent the method
                // returns null and no other lookup runs.
                var purchaseOrderLineNew = ctx.PurchaseOrderLines.FirstOrDefault(x => x.OrderNo == orderNo && x.LineNo == lineNo && x.ReleaseNo == releaseNo);

                if (purchaseOrderLineNew == null)
                {
                    return null;
                }

                var result = new PoReceiptData { PoReceipt = purchaseOrderLineNew };

                // Part details are fetched only for lines with a part number; purchase and
                // inventory part use the same site and part keys.
                if (purchaseOrderLineNew.PartNo != null)
                {
                    result.PurchasePart =
                        ctx.PurchaseParts.FirstOrDefault(
                            x => x.Contract == purchaseOrderLineNew.Contract && x.PartNo == purchaseOrderLineNew.PartNo);

                    result.InventoryPart =
                        ctx.InventoryParts.FirstOrDefault(
                            x => x.Contract == purchaseOrderLineNew.Contract && x.PartNo == purchaseOrderLineNew.PartNo);
                }

                if (purchaseOrderLineNew.ConditionCode != null)
                {
                    result.ConditionCode = ctx.ConditionCodes.FirstOrDefault(x => x.ConditionCode == purchaseOrderLineNew.ConditionCode);
                }

                // When the PO line has no location, a default is chosen: PICKING when the line has
                // a part and its InventoryPartDb equals _TRUE, otherwise ARRIVAL.
                if (purchaseOrderLineNew.LocationNo == null)
                {
                    bool pickLocation = ((purchaseOrderLineNew.PartNo != null) && (purchaseOrderLineNew.InventoryPartDb == _TRUE));

                    var locationType = pickLocation ? "PICKING" : "ARRIVAL";

                    // Take(2) is enough to tell whether the site has exactly one location of that
                    // type; zero or several leave both LocationNo and Location null.
                    var locations = ctx.InventoryLocations.Where(x => x.Contract == purchaseOrderLineNew.Contract && x.LocationType == locationType).Take(2).ToArray();

                    if (locations.Length == 1)
                    {
                        // The chosen number is written onto the PO line object held in the result,
                        // so callers see it on PoReceipt as well as in Location.
                        purchaseOrderLineNew.LocationNo = locations[0].LocationNo;
                        result.Location = locations[0];
                    }
                }
                else
                {
                    // With a location already set, it is resolved within the line's site; a
                    // missing row leaves Location null.
                    result.Location = ctx.InventoryLocations.FirstOrDefault(x => x.Contract == purchaseOrderLineNew.Contract && x.LocationNo == purchaseOrderLineNew.LocationNo);
                }

                return result;

            });
        }

        public async Task<InventoryLocationRow> GetInventoryLocationAsync(string contract, string locationNo)
        {
            // Returns null when no location has this site and location number.
            return await WithDataContextAsync(ctx =>
                            ctx.InventoryLocations.FirstOrDefault(x => x.Contract == contract && x.LocationNo == locationNo));
        }

        /// <summary>
        /// Get a list of InventoryLocations
        /// </summary>
        public async Task<IEnumerable<InventoryLocationRow>> GetInventoryLocationsAsync(string contract, string locationType)
        {
            // A null locationType disables the type filter and returns every location of the site.
            return await WithDataContextAsync(ctx =>
                ctx.InventoryLocations.Where(x => x.Contract == contract && (locationType == null || x.LocationType == locationType)).ToArray());
        }

        #endregion

        #region Inventory

        /// <summary>
        /// Gets all transport task parts for Issue Part(only transport tasks).
        /// </summary>
        public async Task<IEnumerable<InventoryTransTask>> GetTransportTaskPartsAsync()
        {
            // Which parts count as transport-task parts is decided by the context method.
            return await WithDataContextAsync(ctx => ctx.GetTransportTaskInventoryParts());
        }

        #endregion

        /// <summary>
        /// Get warehouse locations
        /// </summary>
        public async Task<IEnumerable<InventoryLocationRow>> GetWarehouseLocationsAsync(string contract, bool isRemoteWarehouse)
        {
            return await WithDataContextAsync(ctx =>
            {
                // The boolean is turned into the _TRUE/_FALSE flag string that IsRemote is
                // compared against.
                string isRemote = isRemoteWarehouse ? _TRUE : _FALSE;
                // A null or empty contract drops the site filter and returns matching locations of
                // every site; Distinct removes duplicate rows from either query.
                if (!string.IsNullOrEmpty(contract))
                {
                    return ctx.InventoryLocations.Where(x => x.Contract == contract && x.IsRemote == isRemote).Distinct().ToArray();
                }
                return ctx.InventoryLocations.Where(x => x.IsRemote == isRemote).Distinct().ToArray();
            });
        }

        /// <summary>
        /// Gets all task clockings for a object
        /// For Available Resource Availability setting is true users do not have to enter a Time type ID, other wise he/she has to. So we use
        /// the same method for both wotask clocking and job task clocking.
        /// </summary>
        public async Task<IEnumerable<TaskTimeReport>> GetTaskClockingsAsync(long mobileWorkOrderSeq)
        {
            // IsTimeClockingRoleUser is passed through so the context query can depend on the
            // current user's clocking role.
            return await WithDataContextAsync(ctx =>
                ctx.GetTaskClockingsFor(mobileWorkOrderSeq, IsTimeClockingRoleUser));
        }

        /// <summary>
        /// Get detailed work task clocking time report object.
        /// </summary>
        public async Task<TaskTimeReport> GetTaskClockingAsync(string company,
            string contract, double clockingSeq, string timeTypeId)
        {
            // The clocking is found by company, contract and clocking sequence.
            return await WithDataContextAsync(ctx =>
                ctx.GetTaskClocking(company, contract, clockingSeq));
        }

        /// <summary>
        /// Get a set of wo clockings for a wo task
        /// </summary>
        public async Task<IEnumerable<MobileTaskClockingRow>> GetTaskClockingRowsAsync(long taskSeq)
        {
            // Materialized with ToArray so the rows are read while the context is still available.
            return await WithDataContextAsync(ctx =>
                            ctx.MobileTaskClockings.Where(x => x.TaskSeq == taskSeq).ToArray());
        }

        /// <summary>
        /// Get time type for a given time type Id.
        /// </summary>
        public async Task<MobileTimeTypeRow> GetTimeTypeAsync(string company, string timeTypeId)
        {
            // Returns null when the company has no time type with this id.
            return await WithDataContextAsync(ctx =>
                ctx.MobileTimeTypes.FirstOrDefault(x => x.Company == company && x.TimeTypeId == timeTypeId));
        }

        /// <summary>
        /// Return a set of time types for a given employee number.
        /// </summary>
        /// <param name="employeeNo">Employee number</param>
        /// <returns>TimeTypeDetail list</returns>
        public async Task<IEnumerable<MobileTimeTypeRow>> GetTimeTypesForEmployee(string company, string employeeNo, string contract)
        {
            // Availability of time types for the employee depends on the context query and the
            // current user's role flag.
            return await WithDataContextAsync(ctx =>
                ctx.GetTimeTypesAvailableForEmployeeBasedOnResourceAvailability(company, contract, employeeNo, IsTimeClockingRoleUser));
        }

        /// <summary>
        /// Set the defaults for a new task clocking report.
        /// </summary>
        public async Task<bool> SetDefaultTaskClockingRowAsync(WorkTask wt, TaskTimeReport woTimeReport)
        {
            // Replaces any existing TaskClocking on the passed report with a new row, then lets
            // TimeReportHelper fill defaults from the work task's JT execution instance and task
            // and the current user; the caller's object is changed in place and true is returned
            // once the helper returns.
            return await WithDataContextAsync(ctx =>
            {
                woTimeReport.TaskClocking = new MobileTaskClockingRow();
                TimeReportHelper.SetTaskTimeReportDefaults(ctx, wt.JtExecutionInstance, wt.JtTask, woTimeReport, _userInfo,
                            null, false);

                return true;

            });
        }

        #region Time Type Roles

        /// <summary>
        /// Get allocated time type roles for a given user, and if specified by a contract site
        /// </summary>
        /// <param name="company">Employing company code</param>
        /// <param name="contract">Contract code for the site</param>
        /// <returns>TimeTypeUserRole list</returns>
        public async Task<IEnumerable<TimeTypeUserRole>> GetTimeTypeRolesForUserAsync(string company, string contract = null)
        {
            // A null or empty company yields null. Otherwise roles and resource groups are
            // filtered by company and, when given, by contract.
            return await WithDataContextAsync(ctx =>
            {
                if (!string.IsNullOrEmpty(company))
                {
                    IEnumerable<MobileTimeTypeRoleRow> timeTypeRoles = ctx.MobileTimeTypeRoles
                        .Where(x => x.Company == company);

                    IEnumerable<MobileResourceGroupRow> resourceGroups = ctx.MobileResourceGroups
                        .Where(x => x.Company == company);

                    if (timeTypeRoles != null && contract != null)
                    {
                        timeTypeRoles = timeTypeRoles.Where(x => x.Contract == contract);
                    }

                    if (resourceGroups != null && contract != null)
                    {
                        resourceGroups = resourceGroups.Where(x => x.Contract == contract);
                    }

                    if (timeTypeRoles != null)
                    {
                        // With an employee number, each resource group is joined to roles whose
                        // ResourceSeq equals its ResourceParentSeq, and only groups of the current
                        // employee are kept; one result is produced per matching pair, so a role
                        // reached through several groups appears more than once.
                        if (!string.IsNullOrEmpty(_userInfo.EmployeeNo) && resourceGroups != null)
                        {
                            return resourceGroups
                                .Join(timeTypeRoles,
                                    resourceGroup => resourceGroup.ResourceParentSeq,
                                    timeTypeRole => timeTypeRole.ResourceSeq,
                                    (resourceGroup, timeTypeRole) => new { resourceGroup, timeTypeRole })
                                .Where(a => a.resourceGroup.EmpNo == _userInfo.EmployeeNo)
                                .Select(a => new TimeTypeUserRole { MobileTimeTypeRole = a.timeTypeRole })
                                .ToArray();
                        }

                        // Without an employee number every role of the company (and contract, if
                        // given) is returned, with no per-user filtering.
                        return timeTypeRoles.Select(x => new TimeTypeUserRole { MobileTimeTypeRole = x }).ToArray();
                    }
                }

                return null;
            });
        }

        /// <summary>
        /// Get an employee record for a contract and employee number combination.
        /// </summary>
        /// <param name="contract">Contract</param>
        /// <param name="employeeNo">Employee number</param>
        public async Task<MaintEmployeeRow> GetEmployeeAsync(string contract, string employeeNo)
        {
            // Returns null when no employee matches both contract and employee number.
            return await WithDataContextAsync(ctx =>
                            ctx.MaintEmployees.FirstOrDefault(x => x.Contract == contract && x.EmpNo == employeeNo));
        }

        #endregion

        #region Jt-Task Related

        /// <summary>
        /// Retrieves Work Task object for the given mobile work order sequence
        /// </summary>
        public async Task<WorkTask> GetWorkTaskDetailsAsync(long? mobileWorkOrderSeq)
        {
            return await WithDataContextAsync(ctx =>
            {
                // A null sequence returns null without calling GetWorkTask.
                if (mobileWorkOrderSeq == null)
                {
                    return null;
                }

                // The current user's id from _userInfo is passed to GetWorkTask together with the
                // sequence.
                return GetWorkTask(ctx, mobileWorkOrderSeq.Value, _userInfo.UserId);

            });
        }
        #endregion
    }
}
