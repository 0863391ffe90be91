/*
 * Reads equipment objects, maintenance priorities, purchase parts, stock, purchase and material
 * orders, in-transit inventory and feature or action counts for the mobile work order app. Every
 * public method runs its query through WithDataContextAsync with its own name as the label, and
 * several pass that context to private helpers that work inside it. GetFindByParentObjectsAsync
 * starts from objects joined to active work orders and climbs each one's parent chain in memory.
 * The sequence helpers hand out decreasing negative numbers, and the count methods turn a null
 * count into zero. The partial class also uses the _priorities and _userInfo fields.
 */
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using WelriVio.Data;
using WelriVio.Framework.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Data.Services
{
    public partial class DataHandler : DataAccessor<AppsDataContext>, IDataHandler
    {
        /// <summary>
        /// Objects referenced by at least one active work order, matched on contract and machine
        /// code together; Distinct keeps an object once even when several work orders point at it.
        /// </summary>
        private EquipmentObjectRow[] GetObjectsInUse(AppsDataContext ctx)
        {
            return (from o in ctx.EquipmentObjects
                    join swo in ctx.ActiveWorkOrders on new { o.Contract, o.MchCode } equals new { Contract = swo.MchCodeContract, swo.MchCode }
                    select o).Distinct().ToArray();
        }

        /// <summary>
        /// The result holds each in-use object plus all of its ancestors, sorted by Contract and
        /// then MchCode.
        /// </summary>
        public async Task<IEnumerable<EquipmentObjectRow>> GetFindByParentObjectsAsync()
        {
            return await WithDataContextAsync(ctx =>
            {
                var objectsInUse = GetObjectsInUse(ctx);
                var found = new HashSet<EquipmentObjectRow>();
                // Loading the whole table once lets the parent walk below search memory instead of
                // querying for each step up the chain.
                var all = ctx.EquipmentObjects.ToArray();
                foreach (var o in objectsInUse)
                {
                    GetEquipmentObjectAndParents(all, o.Contract, o.MchCode, found);
                }
                return found.OrderBy(x => x.Contract).ThenBy(x => x.MchCode).ToArray();
            }, "GetFindByParentObjectsAsync");
        }

        /// <summary>
        /// Adds the row with this key and then its parent, recursing until a row has no parent key,
        /// the parent is not in allObjects, or the row is already in found. Because lookups always
        /// come from the same allObjects sequence, a shared ancestor yields the same instance each
        /// time, so found.Contains stops a second walk and also ends any cycle in the parent links.
        /// </summary>
        private void GetEquipmentObjectAndParents(IEnumerable<EquipmentObjectRow> allObjects, string contract, string mchCode, HashSet<EquipmentObjectRow> found)
        {
            var equipmentObjectRow = allObjects.FirstOrDefault(x => x.Contract == contract && x.MchCode == mchCode);
            if (equipmentObjectRow == null || found.Contains(equipmentObjectRow))
                return;
            found.Add(equipmentObjectRow);
            // The walk goes up only when both parent key parts are non-null.
            if (equipmentObjectRow.SupContract != null && equipmentObjectRow.SupMchCode != null)
                GetEquipmentObjectAndParents(allObjects, equipmentObjectRow.SupContract, equipmentObjectRow.SupMchCode, found);
        }

        public async Task<IEnumerable<MaintenancePriorityRow>> GetPrioritiesAsync()
        {
            return await WithDataContextAsync(ctx => GetPriorities(ctx), "GetPrioritiesAsync");
        }

        /// <summary>
        /// Each priority gets its PriorityCategory from _priorities.MapCategory by PriorityId, and
        /// the rows are then returned in descending order under Utility.PriorityComparer.
        /// </summary>
        private IEnumerable<MaintenancePriorityRow> GetPriorities(AppsDataContext ctx)
        {
            var rows = ctx.MaintenancePriorities.ToArray();
            foreach (var maintenancePriority in ctx.MaintenancePriorities.ToArray())
            {
                maintenancePriority.PriorityCategory = _priorities.MapCategory(maintenancePriority.PriorityId);
            }
            // OrderByDescending is lazy, so the sort runs when the caller enumerates the result.
            return rows.OrderByDescending(x => x, new Utility.PriorityComparer());
        }

        public async Task<PurchasePartRow> GetPurchasePartAsync(string contract, string partNo)
        {
            return await WithDataContextAsync(ctx => ctx.PurchaseParts.FirstOrDefault(x => x.Contract == contract && x.PartNo == partNo), "GetPurchasePartAsync");
        }

        /// <summary>
        /// A null or empty contract returns every purchase part instead of filtering.
        /// </summary>
        public async Task<IEnumerable<PurchasePartRow>> GetPurchasePartsAsync(string contract)
        {
            return await WithDataContextAsync(ctx =>
            {
                if (!string.IsNullOrEmpty(contract))
                    return ctx.PurchaseParts.Where(x => x.Contract == contract).ToArray();
                return ctx.PurchaseParts.ToArray();
            }, "GetPurchasePartsAsync");
        }

        /// <summary>
        /// Fills the same parts as GetObject and also TypeDesignationFields. It returns null when
        /// no equipment object matches, so no related lookups run.
        /// </summary>
        public async Task<Weltador.Mobile.MWorkOrder.Data.Models.Obj> GetObjectDetailsWithTypeDesignationAsync(string contract, string objectNumber)
        {
            return await WithDataContextAsync(ctx =>
            {
                var obj = new Weltador.Mobile.MWorkOrder.Data.Models.Obj
                {
                    EquipmentObject = ctx.EquipmentObjects.FirstOrDefault(x => x.Contract == contract && x.MchCode == objectNumber),
                };

                if (obj.EquipmentObject == null)
                {
                    return null;
                }
                // Address and criticality are found through fields of the equipment object, while
                // params, spares and test point use the contract and object number passed in.
                obj.EquipmentObjectAddress = ctx.LocationPartyAddresses.FirstOrDefault(x => x.LocationId == obj.EquipmentObject.LocationId);
                obj.EquipmentCriticality = ctx.EquipmentCriticalities.FirstOrDefault(x => x.Criticality == obj.EquipmentObject.Criticality);
                obj.EquipmentObjectParam = ctx.EquipmentObjectParams.FirstOrDefault(x => x.Contract == contract && x.MchCode == objectNumber);
                // Spares are kept as a Where query rather than an array, unlike the single-row
                // lookups around it.
                obj.EquipmentObjectSpares = ctx.EquipmentObjectSpares.Where(x => x.Contract == contract && x.MchCode == objectNumber);
                obj.EquipmentObjectTestPnt = ctx.EquipmentObjectTestPnts.FirstOrDefault(x => x.Contract == contract && x.MchCode == objectNumber);
                obj.TypeDesignationFields = GetTypeDesignation(ctx, obj.EquipmentObject);

                return obj;
            }, "GetObjectDetailsWithTypeDesignationAsync");
        }

        public async Task<Weltador.Mobile.MWorkOrder.Data.Models.Obj> GetObjectDetailsAsync(string contract, string mchCode)
        {
            return await WithDataContextAsync(ctx => GetObject(ctx, contract, mchCode), "GetObjectDetailsAsync");
        }

        /// <summary>
        /// Builds the object detail model inside the caller's data context and returns null when no
        /// equipment object matches the contract and machine code.
        /// </summary>
        private Weltador.Mobile.MWorkOrder.Data.Models.Obj GetObject(AppsDataContext ctx, string contract, string mchCode)
        {
            var obj = new Weltador.Mobile.MWorkOrder.Data.Models.Obj
            {
                EquipmentObject = ctx.EquipmentObjects.FirstOrDefault(x => x.Contract == contract && x.MchCode == mchCode),
            };

            if (obj.EquipmentObject == null)
            {
                return null;
            }
            obj.EquipmentObjectAddress = ctx.LocationPartyAddresses.FirstOrDefault(x => x.LocationId == obj.EquipmentObject.LocationId);
            obj.EquipmentCriticality = ctx.EquipmentCriticalities.FirstOrDefault(x => x.Criticality == obj.EquipmentObject.Criticality);
            obj.EquipmentObjectParam = ctx.EquipmentObjectParams.FirstOrDefault(x => x.Contract == contract && x.MchCode == mchCode);
            obj.EquipmentObjectSpares = ctx.EquipmentObjectSpares.Where(x => x.Contract == contract && x.MchCode == mchCode);
            obj.EquipmentObjectTestPnt = ctx.EquipmentObjectTestPnts.FirstOrDefault(x => x.Contract == contract && x.MchCode == mchCode);
            return obj;
        }

        public async Task<IEnumerable<PlannedIncomingTransportTaskLineRow>> GetPlannedIncomingTransportTaskLinesAsync()
        {
            return await WithDataContextAsync(ctx =>
            {
                return ctx.PlannedIncomingTransportTaskLines.ToArray();
            }, "GetPlannedIncomingTransportTaskLinesAsync");
        }

        /// <summary>
        /// A line matches only when transport task id, line number and waivDevRejNo are all equal;
        /// the first match or null is returned.
        /// </summary>
        public async Task<PlannedIncomingTransportTaskLineRow> GetPlannedIncomingTransportTaskLineAsync(long transportTaskId, long lineNo, string waivDevRejNo)
        {
            return await WithDataContextAsync(ctx =>
            {
                return ctx.PlannedIncomingTransportTaskLines.Where(x => x.LineNo == lineNo && x.TransportTaskId == transportTaskId && x.WaivDevRejNo == waivDevRejNo).FirstOrDefault();
            }, "GetPlannedIncomingTransportTaskLineAsync");
        }

        /// <summary>
        /// Returns null when no inventory part matches contract and part number, even if locations
        /// exist.
        /// </summary>
        public async Task<Weltador.Mobile.MWorkOrder.Data.Models.Stock> GetStockActionDetailsAsync(string contract, string partNumber)
        {
            return await WithDataContextAsync(ctx =>
            {
                var stock = new Weltador.Mobile.MWorkOrder.Data.Models.Stock
                {
                    MobileSyncPart = ctx.InventoryParts.FirstOrDefault(x => x.Contract == contract && x.PartNo == partNumber),
                    MobileMaterialLocation = ctx.MobileMaterialLocations.FirstOrDefault(x => x.PartNo == partNumber),
                };

                foreach (var materialLocation in ctx.MobileMaterialLocations.Where(x => x.Contract == contract && partNumber == x.PartNo))
                {
                    // Available quantity is on-hand minus reserved, with null read as zero and
                    // floored at zero. For example, locations with 10 on hand and 3 reserved, and
                    // 5 on hand and 7 reserved, give 7 + 0 = 7.
                    var availableQty = Math.Max(0, (materialLocation.QtyOnhand ?? 0) - (materialLocation.QtyReserved ?? 0));
                    // Quantity stays null when no location matches, because it is only set inside
                    // the loop.
                    stock.Quantity = (stock.Quantity ?? 0) + availableQty;
                    // SerialTracking is true when the part has either tracking flag equal to 1; it
                    // is assigned only when at least one location exists.
                    stock.SerialTracking = stock.MobileSyncPart != null && (stock.MobileSyncPart.RecIssSerialTracking == 1 || stock.MobileSyncPart.SerialTracking == 1);
                }

                return stock.MobileSyncPart == null ? null : stock;
            }, "GetStockActionDetailsAsync");
        }

        public async Task<Weltador.Mobile.MWorkOrder.Data.Models.Stock> GetStockLocationDetailsAsync(string contract, string partNumber)
        {
            return await WithDataContextAsync(ctx =>
            {
                var stock = new Weltador.Mobile.MWorkOrder.Data.Models.Stock
                {
                    MobileSyncPart = ctx.InventoryParts.FirstOrDefault(x => x.Contract == contract && x.PartNo == partNumber),
                };
                if (stock.MobileSyncPart == null)
                {
                    return null;
                }

                // The first filter runs in the query and the available-quantity check runs in
                // memory after ToArray, keeping only locations with on-hand above reserved. A
                // location with 4 on hand and 4 reserved is dropped.
                stock.MobileMaterialLocations = ctx.MobileMaterialLocations.Where(x => x.Contract == contract && x.PartNo == partNumber).ToArray()
                    .Where(x => x.QtyOnhand.GetValueOrDefault() - x.QtyReserved.GetValueOrDefault() > 0).ToArray();
                return stock;
            }, "GetStockLocationDetailsAsync");
        }

        /// <summary>
        /// Collects open orders for one part. Purchase requisition lines count as open while
        /// requested exceeds ordered, and purchase order lines while quantity exceeds receipts
        /// invoiced. Material requisition lines, matched by SpareContract, are open while planned
        /// exceeds issued, with null read as zero.
        /// </summary>
        public async Task<Weltador.Mobile.MWorkOrder.Data.Models.StockOrders> GetStockOrdersAsync(string contract, string partNo)
        {
            return await WithDataContextAsync(ctx =>
            {
                var stock = new Weltador.Mobile.MWorkOrder.Data.Models.StockOrders
                {
                    MobilePurchReqLines = ctx.MobilePurchReqLines.Where(x => x.Contract == contract && x.PartNo == partNo && (x.RequestedQty - x.OrderQty > 0)).ToArray(),
                    PurchaseOrders = ctx.PurchaseOrderLines.Where(x => x.Contract == contract && x.PartNo == partNo && (x.Qty - x.ReceiptsInvoiced > 0)).ToArray(),
                    MobileMaterialRequisitionLines = ctx.MobileMaterialReqLines.Where(x => x.SpareContract == contract && x.PartNo == partNo).ToArray()
                        .Where(x => x.PlanQty.GetValueOrDefault() - x.QtyIssued.GetValueOrDefault() > 0)
                        .Select(x => new StockMaterialReq
                        {
                            MobileMaterialReqLine = x,
                            MaintMaterialReqLine = ctx.MaintMaterialReqLines.FirstOrDefault(m => m.WoNo == x.WoNo && m.TaskSeq == x.TaskSeq && m.LineItemNo == x.LineItemNo)
                        }).ToArray()
                };

                return stock;
            }, "GetStockOrdersAsync");
        }

        /// <summary>
        /// A null contract skips the contract filter and returns rows for all contracts.
        /// </summary>
        public async Task<Weltador.Mobile.MWorkOrder.Data.Models.InventoryTransit> GetIncomingStocksAsync(string contract = null)
        {
            return await WithDataContextAsync(ctx =>
            {
                // Rows whose WhereUsed1 equals "NA" become the preceding list; the next query
                // takes the rows where it differs.
                var preceedingRows = ctx.InventoryInTransits.Where(x => x.WhereUsed1 == "NA" && (contract == null ? true : x.Contract == contract)).ToArray();
                var succeedingRows = ctx.InventoryInTransits.Where(x => x.WhereUsed1 != "NA" && (contract == null ? true : x.Contract == contract)).ToArray();

                var transitment = new InventoryTransit
                {
                    PrecedingTransitments = preceedingRows,
                    SucceedingTransitments = succeedingRows.OrderByDescending(x => x.PartDescription),
                    TotalCount = preceedingRows.Count() + succeedingRows.Count()
                };
                return transitment;
            }, "GetIncomingStocksAsync");
        }

        public async Task<InventoryInTransitRow> GetInventoryInTransitAsync(long activitySeq, string configurationId, string contract,
                                                                            string engChgLevel, string locationNo, string lotBatchNo, string partNo,
                                                                            string serialNo, string waivDevRejNo)
        {
            return await WithDataContextAsync(ctx =>
            {
                // If any of the eight string keys is null, the method returns null without
                // querying; otherwise all nine key fields must match.
                if (configurationId != null && contract != null && engChgLevel != null && locationNo != null && lotBatchNo != null && partNo != null && serialNo != null && waivDevRejNo != null)
                {
                    return ctx.InventoryInTransits.Where(x => x.ActivitySeq == activitySeq && x.ConfigurationId == configurationId && x.Contract == contract && x.EngChgLevel == engChgLevel && x.LocationNo == locationNo && x.LotBatchNo == lotBatchNo && x.PartNo == partNo && x.SerialNo == serialNo && x.WaivDevRejNo == waivDevRejNo).FirstOrDefault();
                }
                else
                {
                    return null;
                }
            }, "GetInventoryInTransitAsync");
        }

        /// <summary>
        /// Takes the line numbers of the purchase requisition lines ForTask returns for taskSeq and
        /// derives the next value from them.
        /// </summary>
        public async Task<string> GetNextTaskPurchaseRequestLineItemNo(long taskSeq)
        {
            return await WithDataContextAsync(ctx =>
            {
                var rows = ctx.MobilePurchReqLines.ForTask(ctx, taskSeq).Select(x => x.LineNo).ToArray();
                return GetNextNumericStringSequenceValue(rows);
            }, "GetNextTaskPurchaseRequestLineItemNo");
        }

        /// <summary>
        /// Same derivation as the line item number, applied to the release numbers of the task's
        /// purchase requisition lines.
        /// </summary>
        public async Task<string> GetNextTaskPurchaseRequestReleaseNo(long taskSeq)
        {
            return await WithDataContextAsync(ctx =>
            {
                var rows = ctx.MobilePurchReqLines.ForTask(ctx, taskSeq).Select(x => x.ReleaseNo)
                                                  .ToArray();
                return GetNextNumericStringSequenceValue(rows);
            }, "GetNextTaskPurchaseRequestReleaseNo");
        }

        /// <summary>
        /// Takes the first value under NumericStringComparer ordering and returns one less than it
        /// when it is negative, otherwise "-1". For example, if "-3" comes first the result is
        /// "-4", and if "2" comes first the result is "-1".
        /// </summary>
        private static string GetNextNumericStringSequenceValue(string[] previousPurchaseLineReleaseNos)
        {
            var largest = previousPurchaseLineReleaseNos.OrderBy(x => x, new NumericStringComparer()).FirstOrDefault();

            try
            {
                // An empty array makes largest null, which Convert.ToInt64 reads as 0, so the
                // result is "-1".
                long converted = Convert.ToInt64(largest);
                converted = string.IsNullOrEmpty(largest) ? -1 : converted < 0 ? --converted : -1;
                return converted.ToString();
            }
            catch (FormatException)
            {
            }

            return "-1";
        }

        /// <summary>
        /// Parses every LineNo with the invariant culture and sorts ascending. If the smallest
        /// value is zero or negative the result is one less; otherwise, or when there are no rows,
        /// it is -1. For example, {-2, 0, 3} gives -3 and {4, 7} gives -1.
        /// </summary>
        public async Task<long> GetWorkOrderPurchaseRequestRequisitionNo()
        {
            return await WithDataContextAsync(ctx =>
            {
                var previousRequisitionNos = ctx.MobilePurchReqLines.ToArray().Select(x => Convert.ToInt64(x.LineNo, System.Globalization.CultureInfo.InvariantCulture)).OrderBy(x => x).ToArray();
                return previousRequisitionNos.Length > 0 ? (previousRequisitionNos[0] <= 0 ? --previousRequisitionNos[0] : -1) : -1;
            }, "GetWorkOrderPurchaseRequestRequisitionNo");
        }

        /// <summary>
        /// Gives each requested feature type a count, with a null count stored as zero. A repeated
        /// type overwrites its own key, and no arguments give an empty dictionary.
        /// </summary>
        public async Task<IDictionary<Enumerations.AppFeatureType, int>> GetAppFeatureCounts(params Enumerations.AppFeatureType[] featureTypes)
        {
            return await WithDataContextAsync(ctx =>
            {
                var result = new Dictionary<Enumerations.AppFeatureType, int>();
                foreach (var featureType in featureTypes)
                {
                    var count = GetAppFeatureCount(ctx, featureType);
                    result[featureType] = count == null ? 0 : count.Value;
                }
                return result;
            }, "GetAppFeatureCounts");
        }

        /// <summary>
        /// Joins the task steps table to itself so that a step's TaskContract, TaskId and
        /// TaskTypeDb, together with the same operation and task order numbers, match another row's
        /// Contract, TaskName and TaskType. It counts the distinct steps of taskSeq where either
        /// row is marked "HISTORY"; a step with no matching row is never counted.
        /// </summary>
        public async Task<int> GetCompletedActiveTaskStepsCount(long taskSeq)
        {
            return await WithDataContextAsync(ctx =>
            {
                return (from step in ctx.ActiveSeparateTaskSteps
                        join stepTask in ctx.ActiveSeparateTaskSteps on new { step.OperationNo, step.TaskOrderNo, Contract = step.TaskContract, TaskName = step.TaskId, TaskType = step.TaskTypeDb } equals new { stepTask.OperationNo, stepTask.TaskOrderNo, stepTask.Contract, stepTask.TaskName, stepTask.TaskType }
                        where step.TaskSeq == taskSeq && (step.TaskComplete == "HISTORY" || stepTask.TaskComplete == "HISTORY")
                        select step).Distinct().Count();
            }, "GetCompletedActiveTaskStepsCount");
        }

        /// <summary>
        /// A null work task returns an empty dictionary without opening a data context. Otherwise
        /// each action type gets its count, with null stored as zero, and a repeated type keeps
        /// only its last count.
        /// </summary>
        public async Task<IDictionary<Enumerations.ExecutionInstanceActionType, int>> GetEIActionsMenuCounts(IEnumerable<Enumerations.ExecutionInstanceActionType> actionTypes, Models.WorkTask wt)
        {
            var result = new Dictionary<Enumerations.ExecutionInstanceActionType, int>();
            if (wt == null)
            {
                return result;
            }
            return await WithDataContextAsync(ctx =>
            {
                foreach (var action in actionTypes)
                {
                    var actionMenuCount = GetExecutionInstanceActionCount(ctx, wt, action);
                    result[action] = actionMenuCount == null ? 0 : actionMenuCount.Value;
                }
                return result;
            }, "GetEIActionsMenuCounts");
        }

        /// <summary>
        /// Returns null for a null work task; otherwise it passes on the count unchanged, which may
        /// itself be null.
        /// </summary>
        public async Task<int?> GetActionMenuCount(Enumerations.ExecutionInstanceActionType action, Models.WorkTask wt)
        {
            if (wt == null)
            {
                return null;
            }
            return await WithDataContextAsync(ctx =>
            {
                return GetExecutionInstanceActionCount(ctx, wt, action);
            }, "GetActionMenuCount");
        }

        /// <summary>
        /// Looks up the work task for this work order sequence and the current user's id, and
        /// returns null when no such task exists before any count is taken.
        /// </summary>
        public async Task<int?> GetActionMenuCount(Enumerations.ExecutionInstanceActionType action, long mobileWorkOrderSeq)
        {
            return await WithDataContextAsync(ctx =>
            {
                var workTask = GetWorkTask(ctx, mobileWorkOrderSeq, _userInfo.UserId);
                if (workTask == null)
                {
                    return null;
                }
                return GetExecutionInstanceActionCount(ctx, workTask, action);
            }, "GetActionMenuCount");
        }
    }
}
