/*
 * Read queries against the local AppsDataContext for pictures, parts, equipment technical data,
 * mobile object execution instances and lookup lists, plus a helper that copies a row. Most public
 * methods hand their query to WithDataContextAsync with their own name and turn the result into an
 * array, a count, a flag or a single row before returning. Context-taking helpers such as the
 * static GetMobileObjectEiRows query and the selectable-list builders return queries or lists that
 * other methods compose while they hold a context. Two execution instance overloads reuse the
 * public lookup by execution instance and then filter its results in memory.
 */
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Localisation;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Framework.Data;
using WelriVio.UI.Observables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Reflection;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Data.Services
{
    public partial class DataHandler : DataAccessor<AppsDataContext>, IDataHandler
    {
        #region utility
        /// <summary>
        /// Copies a row through the table metadata for T. When clearRowId is true, the copy's RowId
        /// is set to 0 and ObjId and ObjVersion are cleared, so it no longer carries the source
        /// row's identity or version. With false, the copy keeps all three values.
        /// </summary>
        public T CloneRow<T>(T row, bool clearRowId = true) where T : RowBase
        {
            T cloneRow = (T)_db.GetMetaModel().GetTable(typeof(T)).CloneRow(row);
            if (clearRowId)
            {
                // The property is looked up on RowBase, so this reflection call works for any T
                // derived from it.
                typeof(RowBase).GetRuntimeProperty("RowId").SetValue(cloneRow, 0);
                cloneRow.ObjId = null;
                cloneRow.ObjVersion = null;
            }
            return cloneRow;
        }

        /// <summary>
        /// Asks the context whether the given row differs from its stored state, and wraps the call
        /// like every other query here.
        /// </summary>
        public async Task<bool> HasRowChanged<T>(T row) where T : RowBase =>
            await WithDataContextAsync(ctx => ctx.HasRowChanged<T>(row), nameof(HasRowChanged));

        #endregion

        #region picture

        /// <summary>
        /// Retrieves the next picture sequence number. Checks if there are previously created temp sequence numbers and returns the next.
        /// </summary>
        public async Task<long> GetNextPictureSeqNo()
        {
            return await WithDataContextAsync(ctx =>
            {
                // The query takes the smallest negative SeqNo. When no negative numbers exist,
                // FirstOrDefault yields 0.
                long seq = (ctx.MobileWorkOrderPictures.Where(x => x.SeqNo < 0).Select(x => x.SeqNo)).OrderBy(x => x).FirstOrDefault();
                // Numbers count downward from -1. For example, with existing values -1 and -3, seq
                // is -3 and -4 is returned. With no negative rows, seq is 0 and -1 is returned.
                return seq >= 0 ? -1 : seq - 1;
            }, nameof(GetNextPictureSeqNo));
        }

        public async Task<WoPicture> GetWorkOrderPictureAsync(long taskSeq, long picSeqNo) =>
            await WithDataContextAsync(ctx =>
            {
                MobileWorkOrderPictureRow picture = null;
                // SingleOrDefault throws if more than one picture shares this task and sequence
                // number. It yields null when there is none.
                picture = ctx.MobileWorkOrderPictures.Where(x => x.TaskSeq == taskSeq && x.SeqNo == picSeqNo).SingleOrDefault();

                if (picture == null)
                    return null;

                var woPic = new WoPicture { Picture = picture };

                // The task step is looked up only for pictures tied to a step. If no matching step
                // row exists, TaskStep stays null while Picture is still set.
                if (picture.TaskStepSeq != null)
                    woPic.TaskStep = ctx.JtTaskSteps
                        .FirstOrDefault(x => x.TaskSeq == taskSeq && x.TaskStepSeq == picture.TaskStepSeq);

                return woPic;
            }, nameof(GetWorkOrderPictureAsync));
        #endregion

        #region organizations
        /// <summary>
        /// The Contract filter is applied even when contract is omitted. In that case it compares
        /// Contract with null rather than returning every organization.
        /// </summary>
        public async Task<IEnumerable<MaintenanceOrganizationRow>> GetMaintenanceOrganization(string contract = null) => await WithDataContextAsync(
              ctx => ctx.MaintenanceOrganizations.Where(org => org.Contract == contract).ToArray()
            , nameof(GetMaintenanceOrganization));
        #endregion

        #region mobile integrations
        /// <summary>
        /// Returns every mobile integration row, with no filter.
        /// </summary>
        public async Task<IEnumerable<MobileIntegrationRow>> GetMobileIntegrationsAsync() => await
            WithDataContextAsync(ctx => ctx.MobileIntegrations.ToArray(), nameof(GetMobileIntegrationsAsync));

        #endregion

        #region customer

        /// <summary>
        /// Customers come back sorted by Name.
        /// </summary>
        public async Task<IEnumerable<CustomerRow>> GetCustomer() => await WithDataContextAsync(
              ctx => ctx.Customers.OrderBy(cu => cu.Name).ToArray()
            , nameof(GetCustomer));

        #endregion

        #region part

        /// <summary>
        /// The database narrows the rows to lines for this task and part with a positive issued
        /// quantity. Lot batch and condition code are then checked in memory, and each is ignored
        /// when its flag is false. For example, with lotBatchTracking true and lotBatchNo "L1",
        /// only issued lines with LotBatchNo "L1" make the result true.
        /// </summary>
        public async Task<bool> IsPartIssuedAsync(long? taskSeq, string partNo, bool lotBatchTracking, bool ccUsage, string lotBatchNo = null, string conditionCode = null) => await
            WithDataContextAsync(ctx => ctx.MobileMaterialReqLines
                .Where(x => x.TaskSeq == taskSeq && x.PartNo == partNo && x.QtyIssued > 0).ToArray()
                .Any(x => (!lotBatchTracking || x.LotBatchNo == lotBatchNo) &&
                    (!ccUsage || x.ConditionCode == conditionCode)), nameof(IsPartIssuedAsync));

        /// <summary>
        /// A return counts only when its RepairPartFlag equals the _TRUE constant.
        /// </summary>
        public async Task<bool> IsPartReturnedAsync(long woNo, string partNo) => await WithDataContextAsync(ctx =>
            ctx.MobileWorkOrderReturns.Any(x => x.WoNo == woNo && x.PartNo == partNo && x.RepairPartFlag == _TRUE),
            nameof(IsPartReturnedAsync));

        /// <summary>
        /// Returns the WoNo of the first matching return, or null when none match. A null
        /// lotBatchNo also drops the lot batch condition. No ordering is applied, so when several
        /// returns match, the first one the query yields decides the result.
        /// </summary>
        public async Task<long?> GetReturnedSerialPartWoNoAsync(string partNo, string serialNo, string lotBatchNo) => await WithDataContextAsync(ctx =>
        {
            //When trking is 'Lot Batch', lotbatchNo is '*.
            //We should not use lotbatchNo for GetReturnedSerialPartWoNoAsync.
            var ignoreLotBatch = lotBatchNo == null || lotBatchNo == "*";
            return ctx.MobileWorkOrderReturns
                .Where(x => x.PartNo == partNo && x.SerialNo == serialNo && (ignoreLotBatch || x.LotBatchNo == lotBatchNo))
                .FirstOrDefault()?.WoNo;
        }, nameof(GetReturnedSerialPartWoNoAsync));

        /// <summary>
        /// Distinct makes each already received serial number appear once, however many receive
        /// rows carry it.
        /// </summary>
        public async Task<IEnumerable<string>> GetAlreadyReceivedSerialsAsync(string orderNo, string lineNo, string releaseNo) => await
            WithDataContextAsync(ctx => ctx.ReceiveSerials
                .Where(x => x.OrderNo == orderNo && x.LineNo == lineNo && x.ReleaseNo == releaseNo)
                // The filter here must exclude NULL serials to avoid pagination bug, where the scrollview scrolls infinitely. Because the list in GUI is a IsSelectable<T>
                // and NULL serial cannot be added there.
                .Where(x => x.SerialNo != null)
                .Select(x => x.SerialNo)
                .Distinct()
                .ToArray(),
                nameof(GetAlreadyReceivedSerialsAsync));
        #endregion

        #region equipment

        /// <summary>
        /// Checks existence by contract and MchCode together.
        /// </summary>
        public async Task<bool> DoesEquipmentObjectExist(string contract, string mchCode)
            => await base.WithDataContextAsync(ctx => ctx.EquipmentObjects.Any(x => x.Contract == contract && x.MchCode == mchCode), nameof(DoesEquipmentObjectExist));

        /// <summary>
        /// Reuses the context-based GetInventoryParts query for the contract, then tests whether
        /// the part number is among its rows.
        /// </summary>
        public async Task<bool> DoesInventoryPartExistInContract(string contract, string partNo)
            => await WithDataContextAsync(ctx => GetInventoryParts(ctx, contract).Any(x => x.PartNo == partNo), nameof(DoesInventoryPartExistInContract));

        /// <summary>
        /// Matching offline moves are loaded into a list, and any count above zero means the
        /// external move id is already recorded.
        /// </summary>
        public async Task<bool> DoesInventoryExternalOflineMoveIdExits(string externalOfflineMoveId)
            => await WithDataContextAsync(ctx => ctx.MobileInvPartOfflineMoves.Where(x => x.ExternalOfflineMoveId == externalOfflineMoveId).ToList().Count > 0, nameof(DoesInventoryExternalOflineMoveIdExits));

        /// <summary>
        /// Counts the parameter rows of one equipment object, identified by contract and MchCode.
        /// </summary>
        public async Task<int> GetEquipmentObjectParamsCountAsync(string contract, string mchCode)
            => await WithDataContextAsync(ctx => ctx.EquipmentObjectParams.Where(a => a.Contract == contract && a.MchCode == mchCode).Count(), nameof(GetEquipmentObjectParamsCountAsync));

        /// <summary>
        /// Returns null when the equipment object is missing. The specification values come from
        /// the object's technical object reference, when there is one.
        /// </summary>
        public async Task<ObjectTechnicalData> GetObjectTechnicalData(string contract, string objectNumber) => await WithDataContextAsync(ctx =>
        {
            var data = new ObjectTechnicalData
            {
                EquipmentObject = ctx.EquipmentObjects.FirstOrDefault(x => x.MchCode == objectNumber && x.Contract == contract)
            };
            if (data.EquipmentObject == null)
            {
                return null;
            }

            // The technical object reference matches either on the equipment's KeyRef or on its
            // TypeKeyValue against KeyValue, and the first match is used.
            data.TechnicalObject = ctx.TechnicalObjectReferences.FirstOrDefault(x =>
                x.KeyRef == data.EquipmentObject.KeyRef || x.KeyValue == data.EquipmentObject.TypeKeyValue);
            // Both attribute collections start empty, so callers get empty sequences rather than
            // unset values when there is no technical object.
            data.TechnicalAttribStd = Enumerable.Empty<TechnicalAttribStdRow>();
            data.TechnicalAttribText = Enumerable.Empty<TechnicalAttribTextRow>();

            if (data.TechnicalObject != null)
            {
                data.TechnicalSpecAlphanums = ctx.TechnicalSpecAlphanums.Where(x => x.TechnicalSpecNo == data.TechnicalObject.TechnicalSpecNo).ToArray();
                data.TechnicalSpecNumerics = ctx.TechnicalSpecNumerics.Where(x => x.TechnicalSpecNo == data.TechnicalObject.TechnicalSpecNo).ToArray();
                // Union merges attribute names from both spec kinds without duplicates. For
                // example, alphanumeric attributes {A, B} and numeric attributes {B, C} give {A,
                // B, C}.
                var attributes = data.TechnicalSpecAlphanums.Select(x => x.Attribute).Union(data.TechnicalSpecNumerics.Select(x => x.Attribute)).ToArray();
                // All standard attribute rows are loaded, then filtered in memory against the
                // merged attribute names.
                data.TechnicalAttribStd = ctx.TechnicalAttribStds.ToArray().Where(x => attributes.Contains(x.Attribute)).ToArray();
            }

            return data;
        }, nameof(GetObjectTechnicalData));

        /// <summary>
        /// Returns the first numeric spec value for this spec number and attribute, or null when
        /// none exists.
        /// </summary>
        public async Task<TechnicalSpecNumericRow> GetTechnicalDataNumericAsync(double specNo, string attribute) => await WithDataContextAsync(ctx =>
            ctx.TechnicalSpecNumerics.Where(a => a.TechnicalSpecNo == specNo && a.Attribute == attribute).FirstOrDefault(), nameof(GetTechnicalDataNumericAsync));

        /// <summary>
        /// Returns the first alphanumeric spec value for this spec number and attribute, or null
        /// when none exists.
        /// </summary>
        public async Task<TechnicalSpecAlphanumRow> GetTechnicalDataAlphaAsync(double specNo, string attribute) => await WithDataContextAsync(ctx =>
            ctx.TechnicalSpecAlphanums.Where(a => a.TechnicalSpecNo == specNo && a.Attribute == attribute).FirstOrDefault(), nameof(GetTechnicalDataAlphaAsync));

        /// <summary>
        /// Returns the text rows for one technical class and attribute.
        /// </summary>
        public async Task<IEnumerable<TechnicalAttribTextRow>> GetAttributeTextRows(string technicalclass, string attribute) => await WithDataContextAsync(ctx =>
            ctx.TechnicalAttribTexts.Where(a => a.TechnicalClass == technicalclass && a.Attribute == attribute).ToArray(), nameof(GetAttributeTextRows));

        #endregion

        #region mobile_object_ei

        /// <summary>
        /// Counts through the shared static query, so the count runs in the database without
        /// loading rows.
        /// </summary>
        public async Task<int> GetObjectRowKeyConnectedMobileObjectEisCount(string actualObjConnRowkey) =>
            await WithDataContextAsync(ctx => GetMobileObjectEiRows(ctx, actualObjConnRowkey).Count(), nameof(GetObjectRowKeyConnectedMobileObjectEisCount));

        public async Task<int> GetWorkOrderConnectedMobileObjectEisCount(long woNo, long? navigatedFromTaskSeq, long? navigatedFromExecutionInstanceSeq)
            => await WithDataContextAsync(ctx =>
            {
                var mobileEiRows = ctx.MobileObjectEis.Where(x => x.WoNo == woNo);
                // The execution instance the user navigated from is excluded only when both values
                // are given. For example, with task 5 and instance 2, the row (5, 2) is skipped,
                // while (5, 3) and (6, 2) are still counted. If only one value is given, nothing
                // is excluded.
                if (navigatedFromExecutionInstanceSeq.HasValue && navigatedFromTaskSeq.HasValue)
                    mobileEiRows =
                        mobileEiRows.Where(x =>
                            x.ExecutionInstanceSeq != navigatedFromExecutionInstanceSeq.Value ||
                            x.TaskSeq != navigatedFromTaskSeq.Value);

                return mobileEiRows.Count();
            },
             nameof(GetWorkOrderConnectedMobileObjectEisCount));

        public async Task<int> GetTaskConnectedMobileObjectEisCount(long taskSeq, long? navigatedFromExecutionInstanceSeq)
            => await WithDataContextAsync(ctx =>
            {
                var mobileEiRows = ctx.MobileObjectEis.Where(x => x.TaskSeq == taskSeq);
                // Within a single task, every row with the navigated-from execution instance
                // sequence is left out of the count.
                if (navigatedFromExecutionInstanceSeq.HasValue)
                    mobileEiRows =
                        mobileEiRows.Where(x =>
                            x.ExecutionInstanceSeq != navigatedFromExecutionInstanceSeq.Value);
                return mobileEiRows.Count();
            },
             nameof(GetTaskConnectedMobileObjectEisCount));

        /// <summary>
        /// Loads all rows of one execution instance. The two overloads that also take a task
        /// sequence build on this lookup.
        /// </summary>
        public async Task<IEnumerable<MobileObjectEiRow>> GetMobileObjectEiRows(long executionInstanceSeq)
            => await WithDataContextAsync(ctx => ctx.MobileObjectEis
                .Where(i => i.ExecutionInstanceSeq == executionInstanceSeq)
                .ToArray(), nameof(GetMobileObjectEiRows));

        public async Task<IEnumerable<MobileObjectEiRow>> GetMobileObjectEiRows(string actualObjConnRowkey)
            => await WithDataContextAsync(ctx => GetMobileObjectEiRows(ctx, actualObjConnRowkey).ToArray(), nameof(GetMobileObjectEiRows));

        /// <summary>
        /// Returns an unexecuted query, so callers can count it or materialize it inside the same
        /// context.
        /// </summary>
        static IQueryable<MobileObjectEiRow> GetMobileObjectEiRows(AppsDataContext ctx, string actualObjConnRowkey) => ctx
            .MobileObjectEis
            .Where(i => i.ActualObjConnRowkey == actualObjConnRowkey);

        /// <summary>
        /// Loads all execution instance rows of one work order.
        /// </summary>
        public async Task<IEnumerable<MobileObjectEiRow>> GetMobileObjectEiRowsForWorkOrder(long workOrder)
            => await WithDataContextAsync(ctx => ctx.MobileObjectEis
                .Where(i => i.WoNo == workOrder)
                .ToArray(), nameof(GetMobileObjectEiRowsForWorkOrder));

        /// <summary>
        /// Loads all execution instance rows of one task.
        /// </summary>
        public async Task<IEnumerable<MobileObjectEiRow>> GetMobileObjectEiRowsForTask(long taskSeq)
            => await WithDataContextAsync(ctx => ctx.MobileObjectEis
                .Where(i => i.TaskSeq == taskSeq)
                .ToArray(), nameof(GetMobileObjectEiRowsForTask));


        /// <summary>
        /// The task filter runs in memory on the rows already loaded for the execution instance.
        /// </summary>
        public async Task<IEnumerable<MobileObjectEiRow>> GetMobileObjectEiRows(long executionInstanceSeq, long taskSeq) =>
            (await GetMobileObjectEiRows(executionInstanceSeq)).Where(i => i.TaskSeq == taskSeq);

        /// <summary>
        /// Returns the first row for the execution instance and task, or null when there is none.
        /// </summary>
        public async Task<MobileObjectEiRow> GetMobileObjectEiRow(long executionInstanceSeq, long taskSeq) =>
            (await GetMobileObjectEiRows(executionInstanceSeq)).Where(i => i.TaskSeq == taskSeq).FirstOrDefault();

        #endregion

        #region misc

        /// <summary>
        /// Every menu disposition is loaded first, then the Enabled check runs in memory and only
        /// the MenuId values are kept.
        /// </summary>
        public async Task<IEnumerable<string>> GetEnabledHomeOptions() => await
            WithDataContextAsync(ctx => ctx.MtgSubMenuDispositions.ToArray().Where(m => m.Enabled).Select(m => m.MenuId).ToArray(), nameof(GetEnabledHomeOptions));

        /// <summary>
        /// Each list is sorted by description in the query. Every item's label falls back to its
        /// code when the description is null, and the item's value is always the code.
        /// </summary>
        public async Task<EiSelectableData> GetIncompletionAndCancelTaskCausesSelectableDataAsync() => await
            WithDataContextAsync(ctx => new EiSelectableData
            {
                IncompletionCause = ctx.JtIncompletionCauses.OrderBy(x => x.Description).ToArray()
                    .Select(x => new SelectableItem<string>(x.Description ?? x.IncompletionCause, x.IncompletionCause)).ToArray(),
                CancelTaskCauses = ctx.CancelTaskCauses.OrderBy(x => x.CancelTaskCauseDesc).ToArray()
                    .Select(x => new SelectableItem<string>(x.CancelTaskCauseDesc ?? x.CancelTaskCause, x.CancelTaskCause)).ToArray()
            }, nameof(GetIncompletionAndCancelTaskCausesSelectableDataAsync));

        #endregion

        #region mtg_main_menu

        static List<SelectableItem<string>> GetWorkOrderClassCodes(AppsDataContext ctx)
        {
            var workOrderClassCodes = new List<SelectableItem<string>>();
            // The first entry is a blank choice with a null value. Sorted class codes follow,
            // ordered by description and then by ErrClass.
            workOrderClassCodes.Insert(0, SelectableItem<string>.Create(string.Empty, null));
            // The label falls back to ErrClass when the description is null.
            foreach (var wc in ctx.WorkOrderClassCodes.OrderBy(x => x.Description).ThenBy(x => x.ErrClass))
            {
                workOrderClassCodes
                    .Add(new SelectableItem<string>(wc.Description ?? wc.ErrClass, wc.ErrClass));
            }
            return workOrderClassCodes;
        }

        List<SelectableItem<string>> GetSelectableWorkTypes(AppsDataContext ctx)
        {
            var workTypes = new List<SelectableItem<string>>();
            // The list starts with a blank choice with a null value. Work types follow, ordered by
            // description and then by WorkTypeId.
            workTypes.Insert(0, SelectableItem<string>.Create(string.Empty, null));
            foreach (var wt in ctx.WorkTypes.OrderBy(x => x.Description).ThenBy(x => x.WorkTypeId))
            {
                workTypes.Add(new SelectableItem<string>(wt.Description ?? wt.WorkTypeId, wt.WorkTypeId));
            }
            return workTypes;
        }

        static List<SelectableItem<string>> GetSelectableDiscoveryCodes(AppsDataContext ctx)
        {
            var discoveryCodeList = new List<SelectableItem<string>>();
            // The list starts with a blank choice. Discovery codes follow, ordered by description
            // only, with no tie-break on the code.
            discoveryCodeList.Insert(0, SelectableItem<string>.Create(string.Empty, null));
            foreach (var d in ctx.WorkOrderDiscCodes.OrderBy(x => x.Description))
            {
                discoveryCodeList
                    .Add(new SelectableItem<string>(d.Description ?? d.ErrDiscoverCode, d.ErrDiscoverCode));
            }
            return discoveryCodeList;
        }

        static List<SelectableItem<string>> GetSelectablePerformedActions(AppsDataContext ctx)
        {
            var performedActions = new List<SelectableItem<string>>();
            performedActions.Insert(0, SelectableItem<string>.Create(string.Empty, null));
            // Only performed actions in the Active state are listed, ordered by description and
            // then by PerformedActionId.
            foreach (var p in ctx.MaintenancePerfActions.Where(x => x.Objstate == MaintenancePerfActionStates.Active)
                .OrderBy(x => x.Description).ThenBy(x => x.PerformedActionId))
            {
                performedActions.Add(
                    new SelectableItem<string>(p.Description ?? p.PerformedActionId, p.PerformedActionId));
            }
            return performedActions;
        }

        List<SelectableItem<string>> GetSelectablePriorities(AppsDataContext ctx)
        {
            var priorities = new List<SelectableItem<string>>();
            priorities.Insert(0, SelectableItem<string>.Create(string.Empty, null));
            // Priorities keep the order GetPriorities returns, after the leading blank choice.
            foreach (var p in GetPriorities(ctx))
            {
                priorities.Add(
                    new SelectableItem<string>(p.Description ?? p.PriorityId, p.PriorityId));
            }
            return priorities;
        }
        #endregion

    }
}
