/*
 * Reads work order data for the mobile app from the apps data context: work tasks narrowed by
 * execution instance filters, allowed sites, keep/return and rejection state, plus equipment
 * structure trees, parent chains, journals and task expenses. Each public method runs its query as
 * a callback inside WithDataContextAsync, passing its own name. Structure navigation is driven by
 * StructureType, which selects one pair of reference fields on an equipment row. Child lookup and
 * parent lookup use the same field pairs. The recursive walks use sets of rows already seen so
 * that a loop in the references cannot recurse forever.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using WelriVio.Framework.Data;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Data.Services
{
    public partial class DataHandler : DataAccessor<AppsDataContext>, IDataHandler
    {
        private readonly IAppsDataContextProvider _db;
        private readonly ILogger _logger;
        private readonly IPerfLogger _perfLogger;
        private readonly IUser _userInfo;
        private readonly IPriorities _priorities;
        private readonly IExecutionInstanceFilter _eiFilter;
        private const string _TRUE = "TRUE";
        private const string _FALSE = "FALSE";
        /// <summary>
        /// Set once in the constructor from the permissions service, so this instance keeps the
        /// value it saw at construction.
        /// </summary>
        private bool _timeRepOpNoMandatory;

        /// <summary>Source ids of linked tasks are compared as stored.</summary>
        private static bool CaseSensitive => true;

        public string DocumentsFolderName { get; } = "WELTADORDocuments";
        public string DownloadPictureFolderName { get; } = "DownloadPictures";
        public string UploadPictureFolderName { get; } = "UploadPictures";

        /// <summary>
        /// The data context provider, logger and perf logger go to the DataAccessor base as well as
        /// into the fields. The permissions object is not kept; only the time-report flag is read
        /// from it.
        /// </summary>
        public DataHandler(IPerfLogger perfLogger, IAppsDataContextProvider db, ILogger logger, IAppPermissions permissions, IUser userInfo, IPriorities priorities, IExecutionInstanceFilter eiFilter) :
            base(db, logger, perfLogger)
        {
            _perfLogger = perfLogger;
            _db = db;
            _logger = logger;
            _userInfo = userInfo;
            _priorities = priorities;
            _eiFilter = eiFilter;
            _timeRepOpNoMandatory = permissions.IsTimeReportOperationMandatory();
        }

        public async Task<EquipmentObjectRow> GetTaskEquipmentObjectAsync(string luName, string rowKey)
        {
            return await WithDataContextAsync(ctx =>
                {
                    // Returns null when no row matches both the logical unit name and the row key.
                    return ctx.EquipmentObjects.FirstOrDefault(a => a.LuName == luName && a.ObjectRowKey == rowKey);
                },
                nameof(GetTaskEquipmentObjectAsync));
        }

        /// <summary>
        /// Keeps only tasks whose active work order's Contract is in the user's allowed sites. The
        /// mobile work order must also have KeepReturn null or Keep, and Rejected null or False.
        /// ToArray runs the query once, so the priority categories written below land on the same
        /// instances that are returned.
        /// </summary>
        private IEnumerable<WorkTask> GetAllWorkTaskDataInner(AppsDataContext ctx, string userId, IEnumerable<long> filteredEIRowIds)
        {
            var workTasks =
                ctx.GetWorkTasks(userId, filteredEIRowIds)
                    .Where(resultWorkTask => ctx.MobileUserAllowedSites.Any(x => x.Contract == resultWorkTask.ActiveWorkOrder.Contract))
                    .Where(resultWorkTask =>
                        (resultWorkTask.MobileWorkOrder.KeepReturn == null || resultWorkTask.MobileWorkOrder.KeepReturn == MobileKeepReturn.Keep) &&
                        (resultWorkTask.MobileWorkOrder.Rejected == null || resultWorkTask.MobileWorkOrder.Rejected == FndBoolean.False))
                    .ToArray();

            // Tasks without a Priority are left without a category rather than being dropped.
            foreach (var t in workTasks.Where(i => i.Priority != null))
            {
                t.Priority.PriorityCategory = _priorities.MapCategory(t.Priority.PriorityId);
            }

            return workTasks;
        }

        public async Task<IEnumerable<WorkTask>> GetAllWorkTasksMatchingWorkflowAsync(string userId, long? workflowConfigSeq)
        {
            return await WithDataContextAsync(ctx =>
                {
                    // The workflow config sequence may be null and is passed to the execution
                    // instance filter as given. Only the row ids of the resulting instances are
                    // used to select tasks.
                    var filteredEIRowIds = (_eiFilter.FilterAllExecutionInstances(userId, ctx, workflowConfigSeq)).Select(i => i.RowId).ToArray();
                    // ToList runs the whole pipeline inside the callback, before the result leaves
                    // WithDataContextAsync.
                    return GetAllWorkTaskDataInner(ctx, userId, filteredEIRowIds).ToList();
                },
                nameof(GetAllWorkTasksMatchingWorkflowAsync));
        }

        /// <summary>
        /// The result stays a lazy sequence over the in-memory task array. The priority and list
        /// filters below run when the caller enumerates it, using the captured view.
        /// </summary>
        public async Task<IEnumerable<WorkTask>> GetWorkTaskDataAsync(string identity, ExecutionInstancesNavParam view)
        {
            return await WithDataContextAsync(ctx =>
                {
                    List<WorkOrderFilter> filterOverrides;
                    // A null view or any intent other than Filter falls back to a single All
                    // filter.
                    if (view?.Type == ExecutionInstancesNavParam.IntentType.Filter)
                    {
                        filterOverrides = view.Filters.ToList();
                    }
                    else
                    {
                        filterOverrides = new List<WorkOrderFilter> {WorkOrderFilter.All};
                    }

                    var eiData = ctx.GetExecutionInstanceBaseQuery();
                    foreach (var f in filterOverrides)
                    {
                        // Filters are chained onto the same query, so each one narrows what the
                        // previous ones left.
                        eiData = ApplyFilter(ctx, eiData, f);
                    }

                    var filteredEIRowIds = eiData.Select(i => i.RowId).ToArray();

                    var ret = GetAllWorkTaskDataInner(ctx, identity, filteredEIRowIds);

                    // Applied for every intent type, including Details, whenever the view carries
                    // a non-empty priority.
                    if (!string.IsNullOrEmpty(view?.Priority))
                    {
                        var filter = new PriorityFilter(view.Priority);
                        ret = ret.Where(i => i.JtTask.PriorityId == filter.PriorityId);
                    }

                    // A null view and the Filter intent match no case here, so their results pass
                    // through unchanged.
                    switch (view?.Type)
                    {
                        case ExecutionInstancesNavParam.IntentType.Details:
                            //No further filtering applied
                            break;
                        case ExecutionInstancesNavParam.IntentType.List:
                            // When WorkTaskKeys is null every task is kept. Otherwise a task is
                            // kept if its key is the selected key or appears in the key list.
                            ret = ret.Where(i =>
                                view.WorkTaskKeys == null ||
                                i.ToKey() == view.SelectedWorkTaskKey ||
                                view.WorkTaskKeys.Contains(i.ToKey()));
                            break;
                        case ExecutionInstancesNavParam.IntentType.FindBy:
                            // FindBy always yields an empty set, whatever the filters above
                            // selected.
                            ret = new WorkTask[] { };
                            break;
                    }

                    return ret;
                },
                nameof(GetWorkTaskDataAsync));
        }

        public async Task<ObjStructureItem> GetObjectStructureTree(string contract, string mchCode,
            StructureType structureType, int maxLevel)
        {
            return await WithDataContextAsync(ctx =>
                {
                    // All equipment objects are loaded into memory because the recursive build
                    // searches the full set at every level.
                    var objects = ctx.EquipmentObjects.ToArray();

                    if (!objects.Any())
                        return null;

                    var mainObj = objects.FirstOrDefault(x => x.Contract == contract && x.MchCode == mchCode);
                    // The tree is null when the table is empty or when no object matches the
                    // contract and MchCode.
                    if (mainObj == null)
                        return null;

                    var children = new ObjStructureItem(mainObj, 0);
                    return GetObjectStructureChildren(objects, structureType, children, maxLevel);
                },
                nameof(GetObjectStructureTree));
        }

        /// <summary>
        /// Builds the subtree in place. Each child sits one level deeper than its parent, and the
        /// same tree instance is returned. The whole subtree is built: the structure screen shows
        /// the levels past its limit as counts of all children.
        /// </summary>
        private ObjStructureItem GetObjectStructureChildren(IEnumerable<EquipmentObjectRow> allObjects,
            StructureType structureType, ObjStructureItem tree, int maxLevel)
        {
            // The path starts with the root, so the root can never appear again below itself.
            return GetObjectStructureChildren(allObjects, structureType, tree, maxLevel,
                new HashSet<EquipmentObjectRow> { tree.Object });
        }

        /// <summary>
        /// The path holds the objects on the current branch only. Each object is added before
        /// descending and removed after, so an object can still appear under two different
        /// branches. Example: A lists B and B lists A. From root A the path is {A}, then {A,B} at
        /// B, where A is found in the path and skipped.
        /// </summary>
        private ObjStructureItem GetObjectStructureChildren(IEnumerable<EquipmentObjectRow> allObjects,
            StructureType structureType, ObjStructureItem tree, int maxLevel, HashSet<EquipmentObjectRow> path)
        {
            var childrenObjs = new List<ObjStructureItem>();
            var children = GetStructureTypeChildObjects(structureType, tree.Object.Contract, tree.Object.MchCode,
                allObjects);

            foreach (var cObject in children)
            {
                // An object that lists itself or an object above it in this branch as its child
                // is skipped so it does not appear under itself and a loop in the links ends.
                if (cObject != tree.Object && !path.Contains(cObject))
                {
                    var child = new ObjStructureItem(cObject, tree.Level + 1);
                    childrenObjs.Add(child);
                    path.Add(cObject);
                    GetObjectStructureChildren(allObjects, structureType, child, maxLevel, path);
                    path.Remove(cObject);
                }
            }

            // HasChildren reflects every candidate child, including skipped ones. An object that
            // lists only itself is marked as having children but gets an empty Children list.
            tree.HasChildren = children.Any();
            tree.Children = childrenObjs;
            return tree;
        }

        public async Task<ObjTree> GetStructureTypeObjectParentsAsync(string contract, string mchCode, StructureType structureType)
        {
            // Loads the objects straight from the context, with no batching or cancellation.
            return await WithDataContextAsync(ctx => GetStructureTypeObjectParents(ctx, contract, mchCode, structureType), nameof(GetStructureTypeObjectParentsAsync));
        }

        public async Task<ObjTree> GetStructureTypeObjectParentsStreamAsync(CancellationToken token, string contract, string mchCode, StructureType structureType)
        {
            return await WithDataContextAsync(ctx =>
            {
                // Parents starts empty so the loop can Concat onto it.
                var ret = new ObjTree { Parents = Enumerable.Empty<EquipmentObjectRow>() };
                /*
                 * Read these in batches
                 */
                var loader = GetEquipmentObjectsBatch(null, null);
                // The cancellation token is handed only to the loader. The wait below blocks the
                // callback until the read task finishes.
                loader.Begin(token);
                var readTask = loader.ReadAsync(int.MaxValue);
                readTask.Wait();

                // The read waits until every batch is in, so the parent chain and the children are
                // resolved among all the objects.
                var mainObj = readTask.Result.Items.FirstOrDefault(x => x.Contract == contract && x.MchCode == mchCode);
                // Each object is visited once, so a loop in the parent references ends the walk
                // instead of repeating.
                var found = new HashSet<EquipmentObjectRow>();
                while (mainObj != null)
                {
                    if (found.Contains(mainObj))
                        break;
                    found.Add(mainObj);
                    ret.Parents = ret.Parents.Concat(new[] { mainObj });
                    // StopLevel counts every object in the chain, including the main object.
                    ret.StopLevel++;
                    mainObj = GetStructureTypeParentObject(structureType, readTask.Result.Items.ToArray(), mainObj);
                }

                // The walk collects the main object first and then its ancestors. Reversing puts
                // the topmost ancestor first and the main object last. Example: M has parent P,
                // and P has parent R. The chain [M,P,R] becomes [R,P,M], StopLevel is 3, and it
                // becomes 4 if M has children.
                ret.Parents = ret.Parents.Reverse();
                // Children are matched on the given contract and MchCode, so they are filled even
                // when no main object was found and Parents stays empty.
                ret.Children = GetStructureTypeChildObjects(structureType, contract, mchCode,
                    readTask.Result.Items.ToArray());
                if (ret.Children.Any())
                    ret.StopLevel++;

                return ret;
            },
            nameof(GetStructureTypeObjectParentsStreamAsync));
        }

        /// <summary>
        /// Same parent-chain and children logic as the batched variant, but it reads the whole
        /// EquipmentObjects set directly from the context.
        /// </summary>
        private static ObjTree GetStructureTypeObjectParents(AppsDataContext ctx, string contract, string mchCode, StructureType structureType)
        {
            var ret = new ObjTree {Parents = Enumerable.Empty<EquipmentObjectRow>()};
            var objects = ctx.EquipmentObjects.ToArray();
            var mainObj = objects.FirstOrDefault(x => x.Contract == contract && x.MchCode == mchCode);
            var found = new HashSet<EquipmentObjectRow>();
            while (mainObj != null)
            {
                if (found.Contains(mainObj))
                    break;
                found.Add(mainObj);
                ret.Parents = ret.Parents.Concat(new[] {mainObj});
                ret.StopLevel++;
                mainObj = GetStructureTypeParentObject(structureType, objects, mainObj);
            }

            ret.Parents = ret.Parents.Reverse();
            ret.Children = GetStructureTypeChildObjects(structureType, contract, mchCode, objects);
            if (ret.Children.Any())
                ret.StopLevel++;
            return ret;
        }

        /// <summary>
        /// Children are rows whose reference pair for the chosen structure type points at the given
        /// contract and MchCode. Function and any unlisted value use the Sup pair. The result is
        /// materialized, so repeated Any or enumeration does not rerun the filter.
        /// </summary>
        private static IEnumerable<EquipmentObjectRow> GetStructureTypeChildObjects(StructureType structureType, string contract, string mchCode,
            IEnumerable<EquipmentObjectRow> allObjects)
        {
            switch (structureType)
            {
                case StructureType.Location:
                    return allObjects.Where(x => x.LocationContract == contract && x.LocationMchCode == mchCode).ToArray();
                case StructureType.From:
                    return allObjects.Where(x => x.FromContract == contract && x.FromMchCode == mchCode).ToArray();
                case StructureType.To:
                    return allObjects.Where(x => x.ToContract == contract && x.ToMchCode == mchCode).ToArray();
                case StructureType.Process:
                    return allObjects.Where(x => x.ProcessContract == contract && x.ProcessMchCode == mchCode).ToArray();
                case StructureType.Pipe_System:
                    return allObjects.Where(x => x.PipeContract == contract && x.PipeMchCode == mchCode).ToArray();
                case StructureType.Electrical:
                    return allObjects.Where(x => x.CircuitContract == contract && x.CircuitMchCode == mchCode).ToArray();
                case StructureType.Function:
                default:
                    return allObjects.Where(x => x.SupContract == contract && x.SupMchCode == mchCode).ToArray();
            }
        }

        /// <summary>
        /// The parent is the row whose own Contract and MchCode equal this object's reference pair
        /// for the structure type. The result is null when either half of the pair is null, when no
        /// row matches, or when the type is not listed. Unlike the child lookup, there is no
        /// fallback to the Sup pair.
        /// </summary>
        private static EquipmentObjectRow GetStructureTypeParentObject(StructureType structureType,
            IEnumerable<EquipmentObjectRow> allObjects, EquipmentObjectRow obj)
        {
            switch (structureType)
            {
                case StructureType.Location:
                    if (obj.LocationContract != null && obj.LocationMchCode != null)
                        return allObjects.FirstOrDefault(
                            x => x.Contract == obj.LocationContract && x.MchCode == obj.LocationMchCode);
                    break;
                case StructureType.From:
                    if (obj.FromContract != null && obj.FromMchCode != null)
                        return allObjects.FirstOrDefault(
                            x => x.Contract == obj.FromContract && x.MchCode == obj.FromMchCode);
                    break;
                case StructureType.To:
                    if (obj.ToContract != null && obj.ToMchCode != null)
                        return allObjects.FirstOrDefault(x => x.Contract == obj.ToContract && x.MchCode == obj.ToMchCode);
                    break;
                case StructureType.Process:
                    if (obj.ProcessContract != null && obj.ProcessMchCode != null)
                        return allObjects.FirstOrDefault(
                            x => x.Contract == obj.ProcessContract && x.MchCode == obj.ProcessMchCode);
                    break;
                case StructureType.Pipe_System:
                    if (obj.PipeContract != null && obj.PipeMchCode != null)
                        return allObjects.FirstOrDefault(
                            x => x.Contract == obj.PipeContract && x.MchCode == obj.PipeMchCode);
                    break;
                case StructureType.Electrical:
                    if (obj.CircuitContract != null && obj.CircuitMchCode != null)
                        return allObjects.FirstOrDefault(
                            x => x.Contract == obj.CircuitContract && x.MchCode == obj.CircuitMchCode);
                    break;
                case StructureType.Function:
                    if (obj.SupContract != null && obj.SupMchCode != null)
                        return allObjects.FirstOrDefault(x => x.Contract == obj.SupContract && x.MchCode == obj.SupMchCode);
                    break;
            }
            return null;
        }

        /// <summary>
        /// The checks run in a fixed order: Location, To, From, Process, Pipe_System, Electrical,
        /// and otherwise Function. An object with both To and From codes reports To. An object that
        /// is not found reports Function. Here an empty code counts as absent, while the parent
        /// lookup only rejects null.
        /// </summary>
        public async Task<StructureType> GetStructureType(string mchContract, string mchCode)
        {
            return await WithDataContextAsync(ctx =>
            {
                var obj = ctx.EquipmentObjects.FirstOrDefault(x => x.Contract == mchContract && x.MchCode == mchCode);
                if (!string.IsNullOrEmpty(obj?.LocationMchCode))
                    return StructureType.Location;
                if (!string.IsNullOrEmpty(obj?.ToMchCode))
                    return StructureType.To;
                if (!string.IsNullOrEmpty(obj?.FromMchCode))
                    return StructureType.From;
                if (!string.IsNullOrEmpty(obj?.ProcessMchCode))
                    return StructureType.Process;
                if (!string.IsNullOrEmpty(obj?.PipeMchCode))
                    return StructureType.Pipe_System;
                if (!string.IsNullOrEmpty(obj?.CircuitMchCode))
                    return StructureType.Electrical;
                return StructureType.Function;
            },
            nameof(GetStructureType));
        }

        /// <summary>
        /// Follows only Sup references. The found set is shared across the whole walk, so an object
        /// reachable along two routes appears only where it is first met. A repeat returns null and
        /// is left out of its parent's children.
        /// </summary>
        private ObjTreeNode GetObjectTree(IEnumerable<EquipmentObjectRow> allObjects, EquipmentObjectRow obj,
            HashSet<EquipmentObjectRow> found)
        {
            if (found.Contains(obj))
                return null;

            found.Add(obj);

            var ret = new ObjTreeNode {Object = obj};
            var children = new List<ObjTreeNode>();
            // The list is attached before recursion and filled in place, so the node already holds
            // its final children collection.
            ret.Children = children;

            foreach (var model in allObjects.Where(x => x.SupContract == obj.Contract && x.SupMchCode == obj.MchCode).ToArray())
            {
                var child = GetObjectTree(allObjects, model, found);
                if (child != null)
                    children.Add(child);
            }

            return ret;
        }

        /// <summary>
        /// The found set serves as both the visit guard and the result. Afterwards it holds the
        /// starting object and all of its Sup descendants, each exactly once.
        /// </summary>
        private void GetEquipmentObjectAndChildren(IEnumerable<EquipmentObjectRow> allObjects, EquipmentObjectRow obj, HashSet<EquipmentObjectRow> found)
        {
            if (found.Contains(obj))
                return;

            found.Add(obj);

            foreach (var model in allObjects.Where(x => x.SupContract == obj.Contract && x.SupMchCode == obj.MchCode).ToArray())
            {
                GetEquipmentObjectAndChildren(allObjects, model, found);
            }
        }

        public async Task<IEnumerable<WorkOrderJournalRow>> GetWorkOrderJournalAsync(long taskSeq, long eiSeq)
        {
            return await WithDataContextAsync(ctx =>
                {
                    // Journal rows must match both the task sequence and the execution instance
                    // sequence, which is compared against TaskResourceSeq.
                    return ctx.WorkOrderJournals.Where(x => x.TaskResourceSeq == eiSeq && x.TaskSeq == taskSeq).ToArray();
                },
                nameof(GetWorkOrderJournalAsync));
        }

        public async Task<IEnumerable<MobileTaskExpensesRow>> GetWorkOrderTaskExpensesAsync(long taskSeq)
        {
            return await WithDataContextAsync(ctx =>
                {
                    // Expenses are selected by task sequence alone, with no execution instance or
                    // user condition.
                    return ctx.MobileTaskExpenses.Where(i => i.TaskSeq == taskSeq).ToArray();
                },
                nameof(GetWorkOrderTaskExpensesAsync));
        }

    }
}
