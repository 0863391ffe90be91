/*
 * Answers read queries for surveys, work tasks, the equipment structure, time types and
 * quick-issue material locations. Most methods run their query inside
 * AttributeProcessor.ExecuteWithContext, which supplies the context ctx; the survey and equipment
 * methods call the Inner helpers instead. GetEquipmentObjectsTowardsLocation builds on
 * GetEqObjsBelowObj and GetEqObjsAboveObj, walking the structure one level at a time and tagging
 * each object with its signed level.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using WelriVio.Common;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Framework.Data;
using WelriVio.UI.Utility.Logging;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using Weltador.Mobile.MWorkOrder.Data.Utility.Permission;
#endregion

namespace Weltador.Mobile.MWorkOrder.Data.Services
{
    /// <summary> 
    /// Data Handler. 
    /// </summary> 
    public partial class DataHandler : DataAccessor<AppsDataContext>, IDataHandler     
    {
        #region Survey Handling 

        public IList<SurveyAltItemRow> GetSurveyAltItemRows()
        {
            // Groups the rows by SurveyAltItemGroupId and sorts each group by ItemNo.
            var obj = GetSurveyAltItemRowsInner().GroupBy(x => x.SurveyAltItemGroupId).Select(x => x.OrderBy(y => y.ItemNo).ToArray().AsEnumerable()).ToArray();
            // Only the first group produced is returned, and the result is null rather than empty
            // when there are no rows.
            return obj.Length == 0 ? null : obj[0].ToArray();
        }

        public IEnumerable<SurveyQuestionRow> GetSurveyQuestionRows()
        {
            // The filter is lazy, so rows without a MaskId are dropped each time the caller
            // enumerates the result.
            return GetSurveyQuestionRowsInner().Where(i => i.MaskId != null);
        }

        #endregion

        #region Task Handling
        public List<WorkTask> GetAllWorkTaskData(string userId, long? workflowConfigSeq)
        {
            return AttributeProcessor.ExecuteWithContext(ctx =>
            {
                var resultData = new List<WorkTask>();
                foreach (var i in GetAllWorkTaskDataInner(ctx, userId, null))
                {
                    // A task is kept when its matching filter's ConfigurationSeq equals
                    // workflowConfigSeq, or when no filter matches and workflowConfigSeq is null.
                    // For example, with workflowConfigSeq 5, a task matched to seq 5 is kept and a
                    // task with no filter is dropped.
                    var matchingWorkflowConfigurationFilter =
                        WorkflowHelper.GetMatchingWorkflowConfigurationFilter(ctx, i.JtTask);
                    if (matchingWorkflowConfigurationFilter == null)
                    {
                        if (workflowConfigSeq == null)
                            resultData.Add(i);
                    }
                    else if (matchingWorkflowConfigurationFilter.ConfigurationSeq == (workflowConfigSeq))
                        resultData.Add(i);
                }
                return resultData;
            });
        }

        #endregion

        #region Equipment Object Handling
        // Get all equipment objects located below any of the given parent objects in the structure.
        public IEnumerable<EquipmentObjectRow> GetEqObjsBelowObj(IEnumerable<EquipmentObjectRow> eqObjs)
        {
            IList<EquipmentObjectRow> resultData = new List<EquipmentObjectRow>();
            foreach (var obj in eqObjs)
            {
                // Children are the rows whose SupContract and SupMchCode equal this parent's
                // Contract and MchCode.
                var rows =
                    GetEquipmentObjectRowsInner()
                        .Where(x => x.SupContract == obj.Contract && x.SupMchCode == obj.MchCode)
                        .AsEnumerable();
                // Union drops rows already collected from an earlier parent, using the row type's
                // equality.
                resultData = resultData.Union(rows).ToList();
            }
            return resultData;
        }

        // Get all equipment objects located above any of the given objects in the structure.
        public IEnumerable<EquipmentObjectRow> GetEqObjsAboveObj(IEnumerable<EquipmentObjectRow> eqObjs)
        {
            IList<EquipmentObjectRow> resultData = new List<EquipmentObjectRow>();
            foreach (var obj in eqObjs)
            {
                // Finds each object's parent: the row whose Contract and MchCode equal the
                // object's SupContract and SupMchCode.
                resultData = resultData.Union(GetEquipmentObjectRowsInner().Where(x => x.Contract == obj.SupContract && x.MchCode == obj.SupMchCode).AsEnumerable()).ToList();
            }

            return resultData;
        }

        public IEnumerable<EquipmentObjectInfo> GetEquipmentObjectsTowardsLocation(IEnumerable<EquipmentObjectRow> eqObjs, IEnumerable<InventoryLocationRow> invLocats, string contract, double naviLevelBelow, double naviLevelAbove)
        {
            var resultData = new List<EquipmentObjectInfo>();
            // An empty list comes back when either input is empty.
            if (!eqObjs.Any() || !invLocats.Any())
                return resultData;

            // Materializes once so the later passes do not enumerate the source again.
            var eqObjsBelowObj = eqObjs as EquipmentObjectRow[] ?? eqObjs.ToArray();
            // The start objects are tagged "0".
            resultData.AddRange(eqObjsBelowObj.Select(row => new EquipmentObjectInfo(row, "0")));

            if (naviLevelBelow > 0)
            {
                IEnumerable<EquipmentObjectRow> eqObjsBelow = eqObjsBelowObj.ToList(),
                    bufferEqObjs = eqObjsBelowObj.ToList();
                // j is compared with a double, so a limit of 2.5 walks levels 1 and 2.
                for (var j = 1; j <= naviLevelBelow; j++)
                {
                    // Except against every object already visited keeps objects from being added
                    // twice and stops a loop in the structure from repeating.
                    var objsBelow = GetEqObjsBelowObj(bufferEqObjs).Except(eqObjsBelow).ToList();
                    if (!objsBelow.Any())
                        break;

                    // Levels below are tagged negatively: from A with child B and grandchild C and
                    // a limit of 2, the tags are A "0", B "-1", C "-2".
                    resultData.AddRange(objsBelow.Select(row => new EquipmentObjectInfo(row, string.Format("-{0}", j))));
                    // Only the newly found objects become the next level's parents.
                    bufferEqObjs = objsBelow;
                    eqObjsBelow = eqObjsBelow.Union(objsBelow).ToList();
                }
            }

            // A zero limit skips the upward walk; a negative limit would skip it anyway because
            // the loop never runs.
            if (naviLevelAbove == 0)
                return resultData;

            // The upward walk starts again from the start objects with its own visited set.
            IEnumerable<EquipmentObjectRow> eqObjsAbove = eqObjsBelowObj.ToList(),
                bufferObjs = eqObjsBelowObj.ToList();
            for (var j = 1; j <= naviLevelAbove; j++)
            {
                var objsAbove = GetEqObjsAboveObj(bufferObjs).Except(eqObjsAbove).ToList();
                if (!objsAbove.Any())
                    break;

                // Levels above are tagged positively, "1", "2" and so on.
                resultData.AddRange(objsAbove.Select(row => new EquipmentObjectInfo(row, j.ToString())));
                bufferObjs = objsAbove;
                eqObjsAbove = eqObjsAbove.Union(objsAbove).ToList();
            }
            return resultData;
        }
        #endregion

        #region Time Types
        public List<MobileTimeTypeRow> GetTimeTypes(string company, string contract, string employeeNo)
        {
            return AttributeProcessor.ExecuteWithContext(ctx =>
            {
                // Every time type for the company and contract is the fallback result.
                var timeTypes = ctx.MobileTimeTypes.Where(x => x.Company == company && x.Contract == contract).Distinct().ToList();
                if (!string.IsNullOrEmpty(employeeNo))
                {
                    // Collects time type ids from roles whose ResourceSeq equals the
                    // ResourceParentSeq of a resource group the employee belongs to.
                    var ttIds = (from mttr in ctx.MobileTimeTypeRoles
                                 join rg in ctx.MobileResourceGroups
                                     on new { empNo = employeeNo, mttr.Company, mttr.Contract }
                                     equals new { empNo = rg.EmpNo, rg.Company, rg.Contract }
                                 where mttr.ResourceSeq == rg.ResourceParentSeq && mttr.Company == company && mttr.Contract == contract && rg.EmpNo == employeeNo
                                 select mttr.TimeTypeId).Distinct().ToList();
                    // The list is narrowed only when the role lookup yields at least one time
                    // type; an employee with no role time types gets the full list.
                    if (ttIds != null && ttIds.Any())
                    {
                        var roleTimeTypes = timeTypes.Where(x => ttIds.Any(y => y == x.TimeTypeId)).Distinct().ToList();
                        if (roleTimeTypes.Count > 0)
                            return roleTimeTypes;
                    }
                }
                return timeTypes;
            });
        }
        #endregion

        #region QuickIssue
        #region (Get)Masks
        /// <summary>
        /// Get all mask
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, MaterialLocationViewMask> GetAllMasks()
        {
            // Delegates to MaskPersister.
            return this.MaskPersister.GetAllMasks();
        }

        #endregion

        #region Locations

        public string GetDefaultLocationNo(string contract)
        {
            return AttributeProcessor.ExecuteWithContext(ctx =>
            {
                // Looks up the current user's default warehouse for the contract; with none, there
                // is no default location.
                var warehouse = ctx.UserWarehouseConnections.FirstOrDefault(x => x.Contract == contract && x.DefaultWarehouse == FndBoolean.True && x.UserId == _userInfo.UserId);
                if (warehouse == null)
                    return null;

                var locations = ctx.InventoryLocations.Where(x => x.Contract == contract && x.Warehouse == warehouse.WarehouseId).Select(x => x.LocationNo).Distinct().ToArray();
                // A location is returned only when the warehouse has exactly one distinct
                // location; none or several give null.
                if (locations.Length == 0 || locations.Length > 1)
                    return null;

                return locations[0];
            });
        }

        public MobileMaterialLocationRow[] GetMaterialLocations(MaterialLocationFilter filter)
        {
            return AttributeProcessor.ExecuteWithContext(ctx =>
            {
                // A new part gets every location of the contract, ignoring all other filters and
                // quantities.
                if (filter.IsNewPart)
                    return ctx.MobileMaterialLocations.Where(x => x.Contract == filter.Contract).ToArray();

                // Each optional filter below applies only when set; ProjectNo is also skipped when
                // empty.
                var query = ctx.MobileMaterialLocations.Where(x => x.Contract == filter.Contract && x.PartNo == filter.PartNo);
                if (filter.LocationNo != null)
                    query = query.Where(x => x.LocaNo == filter.LocationNo);
                if (filter.LotBatchNo != null)
                    query = query.Where(x => x.LbNo == filter.LotBatchNo);
                if (filter.SerialNo != null)
                    query = query.Where(x => x.SerialNo == filter.SerialNo);
                if (filter.EcLevel != null)
                    query = query.Where(x => x.EcLevel == filter.EcLevel);
                if (filter.ConditionCode != null)
                    query = query.Where(x => x.ConditionCode == filter.ConditionCode);
                if (filter.ConfigurationId != null)
                    query = query.Where(x => x.ConfigurationId == filter.ConfigurationId);
                if (!string.IsNullOrEmpty(filter.ProjectNo))
                    query = query.Where(x => x.ProjectId == filter.ProjectNo);

                // The project filter with an ActivitySeq keeps that activity; the all-parts filter
                // keeps ActivitySeq 0 only when no ActivitySeq is given and otherwise adds no
                // activity limit; any other case keeps ActivitySeq 0.
                if (filter.SelectedPartFilter == SelectedFilterInQuickIssue.ProjectPartsFilter && filter.ActivitySeq.HasValue)
                {
                    query = query.Where(x => x.ActivitySeq == filter.ActivitySeq);
                }
                else if (filter.SelectedPartFilter == SelectedFilterInQuickIssue.AllPartsFilter)
                {
                    if (!filter.ActivitySeq.HasValue)
                        query = query.Where(x => x.ActivitySeq == 0);
                }
                else
                {
                    query = query.Where(x => x.ActivitySeq == 0);
                }

                // With ExcludeReserved, the quantity not reserved must be positive: on hand 5 with
                // 5 reserved is excluded, while without the flag it stays.
                if (filter.ExcludeReserved)
                    query = query.Where(x => x.QtyOnhand - x.QtyReserved > 0);
                else
                    query = query.Where(x => x.QtyOnhand > 0);

                return query.ToArray();
            });
        }

        #endregion

        #region Sugestions

        public MobileWorkOrderPictureRow[] GetMobileWorkOrderPictures(long? taskSeq)
        {
            // With a task sequence, only that task's pictures not tied to a survey answer (null or
            // 0) are returned; without one, all pictures are.
            return AttributeProcessor.ExecuteWithContext(ctx => taskSeq.HasValue ? ctx.MobileWorkOrderPictures.Where(x => (x.TaskSeq == taskSeq.Value) && ((x.SurveyAnswerId == null) || (x.SurveyAnswerId == 0))).ToArray() : ctx.MobileWorkOrderPictures.ToArray());
        }

        #endregion
        #endregion
    }
}
