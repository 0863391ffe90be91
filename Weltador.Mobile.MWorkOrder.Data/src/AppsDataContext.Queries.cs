using System;
using System.Collections.Generic;
using System.Linq;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Models;

namespace Weltador.Mobile.MWorkOrder.Data {
	/// <summary>
	/// The app's own queries over its tables. Rows are read into memory first and joined there, so
	/// each query reads every table it needs once.
	/// </summary>
	public partial class AppsDataContext {

		/// <summary>
		/// The description in the user's language of a key of the given type (such as ON_HOLD_REASON), or null when the data holds none.
		/// </summary>
		public string GetLanguageDescription(string keyType, string key) {
			return LanguageDescriptions.Where(x => x.KeyType == keyType && x.KeyValue == key).Select(x => x.Description).FirstOrDefault();
		}

		#region Work tasks

		private WorkTask GetWorkTaskBaseInner(long mobileWorkOrderSeq, string userId) {
			var mobileWorkOrder = MobileWorkOrders.FirstOrDefault(x => x.MobileWorkOrderSeq == mobileWorkOrderSeq && x.UserId == userId);
			if (mobileWorkOrder == null)
				return null;
			return CreateWorkTasks(new[] { mobileWorkOrder }, userId).FirstOrDefault();
		}

		/// <summary>
		/// The user's work tasks that have an execution instance (pool tasks have none and are
		/// listed apart); with row ids given, only those whose execution instance is among them.
		/// </summary>
		private IEnumerable<WorkTask> GetWorkTasksBaseInner(string userId, IEnumerable<long> filteredEIRowIds) {
			var workTasks = CreateWorkTasks(MobileWorkOrders.Where(x => x.UserId == userId).ToArray(), userId)
				.Where(x => x.JtExecutionInstance != null).ToArray();
			if (filteredEIRowIds == null)
				return workTasks;
			var rowIds = new HashSet<long>(filteredEIRowIds);
			return workTasks.Where(x => rowIds.Contains(x.JtExecutionInstance.RowId)).ToArray();
		}

		/// <summary>
		/// One work task per mobile work order: its task, work order, execution instance and
		/// priority. A mobile work order whose task is not on the device is left out.
		/// </summary>
		private WorkTask[] CreateWorkTasks(MobileWorkOrderRow[] mobileWorkOrders, string userId) {
			var taskSeqs = mobileWorkOrders.Where(x => x.TaskSeq != null).Select(x => x.TaskSeq.Value).Distinct().ToArray();
			var tasks = JtTasks.Where(x => taskSeqs.Contains(x.TaskSeq)).ToArray();
			var instances = JtExecutionInstances.Where(x => taskSeqs.Contains(x.TaskSeq)).ToArray();
			var workOrders = ActiveWorkOrders.ToArray();
			var priorities = MaintenancePriorities.ToArray();

			var result = new List<WorkTask>();
			foreach (var mobileWorkOrder in mobileWorkOrders) {
				var task = tasks.FirstOrDefault(x => x.TaskSeq == mobileWorkOrder.TaskSeq);
				if (task == null)
					continue;
				var instance = mobileWorkOrder.ExecutionInstanceSeq == null ? null
					: instances.FirstOrDefault(x => x.TaskSeq == task.TaskSeq && x.ExecutionInstanceSeq == mobileWorkOrder.ExecutionInstanceSeq);
				var workOrder = workOrders.FirstOrDefault(x => x.WoNo == mobileWorkOrder.WoNo);
				var priority = task.PriorityId == null ? null : priorities.FirstOrDefault(x => x.PriorityId == task.PriorityId);
				result.Add(new WorkTask(mobileWorkOrder, workOrder, task, instance, priority, userId));
			}
			return result.ToArray();
		}

		/// <summary>
		/// The execution instances that belong to a mobile work order on the device.
		/// </summary>
		public IQueryable<JtExecutionInstanceRow> GetExecutionInstanceBaseQuery() {
			var keys = MobileWorkOrders.Where(x => x.ExecutionInstanceSeq != null)
				.Select(x => new { x.TaskSeq, x.ExecutionInstanceSeq }).ToArray();
			return JtExecutionInstances.ToArray()
				.Where(ei => keys.Any(k => k.TaskSeq == ei.TaskSeq && k.ExecutionInstanceSeq == ei.ExecutionInstanceSeq))
				.AsQueryable();
		}

		/// <summary>
		/// The tasks offered in the pool, with their mobile work order, work order and priority:
		/// Pool and PoolKeep work orders without an execution instance (one with an instance is
		/// work taken or created on a device and listed as a work task).
		/// </summary>
		public IEnumerable<PoolTask> GetPoolTasks() {
			var poolWorkOrders = MobileWorkOrders.ToArray().Where(x => x.IsPool && x.ExecutionInstanceSeq == null).ToArray();
			var taskSeqs = poolWorkOrders.Where(x => x.TaskSeq != null).Select(x => x.TaskSeq.Value).ToArray();
			var tasks = JtTasks.Where(x => taskSeqs.Contains(x.TaskSeq)).ToArray();
			var workOrders = ActiveWorkOrders.ToArray();
			var priorities = MaintenancePriorities.ToArray();

			return (from mobileWorkOrder in poolWorkOrders
					join task in tasks on mobileWorkOrder.TaskSeq equals task.TaskSeq
					select new PoolTask {
						MobileWorkOrder = mobileWorkOrder,
						JtTask = task,
						ActiveWorkOrder = workOrders.FirstOrDefault(x => x.WoNo == mobileWorkOrder.WoNo),
						Priority = task.PriorityId == null ? null : priorities.FirstOrDefault(x => x.PriorityId == task.PriorityId)
					}).ToArray();
		}

		public IEnumerable<long> GetChildWorkOrderNumbers(long woNo) {
			return WorkOrderConnections.Where(x => x.WoNo == woNo).Select(x => x.ConnectedWoNo).ToArray();
		}

		/// <summary>
		/// The workflow configurations a task can fall under, the most specific (highest weight)
		/// first; WorkflowHelper checks each against the task.
		/// </summary>
		public IEnumerable<MobileWorkflowCfgFilterRow> GetWorkflowConfigurationFilters(long taskSeq) {
			return MobileWorkflowCfgFilters.ToArray().OrderByDescending(x => x.Weight ?? 0).ToArray();
		}

		#endregion

		/// <summary>
		/// Whether the server has sent its key for a row created on the device, and what it is.
		/// The key maps hold the client and server key values of each such row.
		/// </summary>
		public bool IsServerKeyReceived(string tableName, string clientKeys) {
			return GetServerKeyValue(tableName, clientKeys) != null;
		}

		public string GetServerKeyValue(string tableName, string clientKeys) {
			return ClientKeysMap.ToArray()
				.FirstOrDefault(x => string.Equals(x.TableName, tableName, StringComparison.OrdinalIgnoreCase) && x.ClientKeys == clientKeys)?.ServerKeys;
		}

		#region Materials and purchase requests

		/// <summary>
		/// The task's material lines with their part, location, reservation and related purchase
		/// request and receipt. Planned shows lines with a planned quantity, Reported lines with an
		/// issued quantity.
		/// </summary>
		public TaskMaterial[] GetTaskMaterials(long woNo, long taskSeq, MaterialView view) {
			var lines = MobileMaterialReqLines.Where(x => x.TaskSeq == taskSeq && x.WoNo == woNo).ToArray();
			if (view == MaterialView.Planned)
				lines = lines.Where(x => x.PlanQty.GetValueOrDefault() != 0).ToArray();
			else if (view == MaterialView.Reported)
				lines = lines.Where(x => x.QtyIssued.GetValueOrDefault() != 0).ToArray();

			var result = new List<TaskMaterial>();
			foreach (var material in lines.OrderBy(x => x.LineItemNo)) {
				var actSeq = material.ActivitySeq.GetValueOrDefault();
				var item = new TaskMaterial {
					Material = material,
					MaintMaterialReqLine = MaintMaterialReqLines.Where(x => x.WoNo == woNo && x.TaskSeq == taskSeq && x.LineItemNo == material.LineItemNo)
						.OrderBy(x => x.MaintMaterialOrderNo).FirstOrDefault(),
					MaterialLocation = MobileMaterialLocations.FirstOrDefault(x =>
						x.LocaNo == material.LocationNo && x.PartNo == material.PartNo && x.Contract == material.SpareContract &&
						x.LbNo == material.LotBatchNo && x.SerialNo == material.SerialNo && x.EcLevel == material.EngChgLevel &&
						x.ConfigurationId == material.ConfigurationId && x.ActivitySeq == actSeq),
					SyncPart = InventoryParts.FirstOrDefault(x => x.Contract == material.SpareContract && x.PartNo == material.PartNo),
					ConditionCode = material.ConditionCode == null ? null : ConditionCodes.FirstOrDefault(x => x.ConditionCode == material.ConditionCode),
					IsReserved = MaintMaterialAllocations.Any(x =>
						x.SpareContract == material.SpareContract && x.PartNo == material.PartNo && x.MaintMaterialOrderNo == material.MaintMaterialOrderNo &&
						x.ActivitySeq == actSeq && x.LineItemNo == material.LineItemNo && x.LocationNo == material.LocationNo &&
						x.LotBatchNo == (material.LotBatchNo ?? "*") && x.SerialNo == (material.SerialNo ?? "*") &&
						x.ConfigurationId == (material.ConfigurationId ?? "*") && x.EngChgLevel == (material.EngChgLevel ?? "1") &&
						x.WaivDevRejNo == (material.WaivDevRejNo ?? "*"))
				};
				if (item.MaintMaterialReqLine?.RequisitionNo != null) {
					item.RelatedPurchaseRequest = MobilePurchReqLines.FirstOrDefault(x =>
						x.WoNo == woNo && x.TaskSeq == taskSeq && x.RequisitionNo == item.MaintMaterialReqLine.RequisitionNo);
				}
				if (item.RelatedPurchaseRequest != null) {
					item.RelatedPoReceipt = PurchaseOrderLines.FirstOrDefault(x =>
						x.LineNo == item.RelatedPurchaseRequest.LineNo && x.OrderNo == item.RelatedPurchaseRequest.OrderNo &&
						x.ReleaseNo == item.RelatedPurchaseRequest.ReleaseNo);
				}
				result.Add(item);
			}
			return result.ToArray();
		}

		public WoPurchaseRequest[] GetWoPurchaseRequestsFor(long taskSeq) {
			return MobilePurchReqLines.ForTask(this, taskSeq).ToArray().Select(line => new WoPurchaseRequest {
				PurchaseRequestLine = line,
				PurchasePart = PurchaseParts.FirstOrDefault(x => x.Contract == line.Contract && x.PartNo == line.PartNo),
				PurchaseRequisition = PurchaseRequisitions.FirstOrDefault(x => x.RequisitionNo == line.RequisitionNo),
				ConditionCode = line.ConditionCode == null ? null : ConditionCodes.FirstOrDefault(x => x.ConditionCode == line.ConditionCode)
			}).ToArray();
		}

		#endregion

		#region Inventory

		/// <summary>
		/// The material locations holding the filtered part with stock left, reservations taken off
		/// when the filter says so. Filter values that are not set match any location.
		/// </summary>
		public MobileMaterialLocationRow[] GetAvailableMaterialLocations(MaterialLocationFilter filter) {
			var locations = MobileMaterialLocations.Where(x => x.Contract == filter.Contract && x.PartNo == filter.PartNo).ToArray()
				.Where(x => filter.LocationNo == null || x.LocaNo == filter.LocationNo)
				.Where(x => filter.LotBatchNo == null || x.LbNo == filter.LotBatchNo)
				.Where(x => filter.SerialNo == null || x.SerialNo == filter.SerialNo)
				.Where(x => filter.ConditionCode == null || x.ConditionCode == filter.ConditionCode)
				.Where(x => filter.ConfigurationId == null || x.ConfigurationId == filter.ConfigurationId)
				.Where(x => filter.EcLevel == null || x.EcLevel == filter.EcLevel)
				.Where(x => filter.ActivitySeq == null || x.ActivitySeq == filter.ActivitySeq)
				.Where(x => filter.ProjectNo == null || x.ProjectId == filter.ProjectNo);
			if (filter.SelectedPartFilter == SelectedFilterInQuickIssue.ProjectPartsFilter || filter.SelectedPartFilter == SelectedFilterInQuickIssue.ProjectPartsFilter)
				locations = locations.Where(x => x.ProjectId != null);
			return locations.Where(x => x.QtyOnhand.GetValueOrDefault() - (filter.ExcludeReserved ? x.QtyReserved.GetValueOrDefault() : 0) > 0).ToArray();
		}

		/// <summary>
		/// The parts on stock that can be put on a transport task, one entry per location.
		/// </summary>
		public InventoryTransTask[] GetTransportTaskInventoryParts() {
			var parts = InventoryParts.ToArray();
			var inventoryLocations = InventoryLocations.ToArray();
			return MobileMaterialLocations.ToArray()
				.Where(x => x.QtyOnhand.GetValueOrDefault() - x.QtyReserved.GetValueOrDefault() > 0)
				.Select(x => new InventoryTransTask {
					PartNo = x.PartNo,
					PartDescription = parts.FirstOrDefault(p => p.Contract == x.Contract && p.PartNo == x.PartNo)?.PartDesc,
					QtyAvailable = x.QtyOnhand.GetValueOrDefault() - x.QtyReserved.GetValueOrDefault(),
					Contract = x.Contract,
					IsRemote = inventoryLocations.FirstOrDefault(l => l.Contract == x.Contract && l.LocationNo == x.LocaNo)?.IsRemote,
					LocaNo = x.LocaNo,
					LocaName = x.LocaName,
					ConditionCode = x.ConditionCode,
					ActivitySeq = x.ActivitySeq
				}).ToArray();
		}

		/// <summary>
		/// The outgoing transport task lines not yet executed.
		/// </summary>
		public InventoryTransit GetOutgoingTransportTasks() {
			return new InventoryTransit { OutgoingTasks = OutgoingTransportTaskLines.ToArray().Where(x => x.TransportTaskStatusDb != "EXECUTED").ToArray() };
		}

		#endregion

		#region Time reports

		/// <summary>
		/// The time reports of the mobile work order's execution instance, newest first. Users who
		/// clock by role see the reports of their resource groups' time types; others see all.
		/// </summary>
		public TaskTimeReport[] GetTaskClockingsFor(long mobileWorkOrderSeq, bool isTimeClockingRoleUser) {
			var mobileWorkOrder = MobileWorkOrders.FirstOrDefault(x => x.MobileWorkOrderSeq == mobileWorkOrderSeq);
			if (mobileWorkOrder == null)
				return new TaskTimeReport[0];
			var clockings = MobileTaskClockings.Where(x => x.TaskSeq == mobileWorkOrder.TaskSeq && x.ExecutionInstanceSeq == mobileWorkOrder.ExecutionInstanceSeq).ToArray();
			if (isTimeClockingRoleUser) {
				var roleTimeTypes = MobileTimeTypeRoles.Select(x => x.TimeTypeId).ToArray();
				clockings = clockings.Where(x => x.TimeTypeId == null || roleTimeTypes.Contains(x.TimeTypeId)).ToArray();
			}
			return clockings.OrderByDescending(x => x.StartTime).Select(CreateTimeReport).ToArray();
		}

		public TaskTimeReport GetTaskClocking(string company, string contract, double clockingSeq) {
			var clocking = MobileTaskClockings.FirstOrDefault(x => x.Company == company && x.Site == contract && x.ClockingSeq == clockingSeq);
			return clocking == null ? null : CreateTimeReport(clocking);
		}

		private TaskTimeReport CreateTimeReport(MobileTaskClockingRow clocking) {
			return new TaskTimeReport {
				TaskClocking = clocking,
				ClockingSeq = clocking.ClockingSeq,
				Employee = MaintEmployees.FirstOrDefault(x => x.Company == clocking.Company && x.EmpNo == clocking.EmployeeId),
				ResourceGroup = clocking.ResourceGroupSeq == null ? null : MobileResourceGroups.FirstOrDefault(x => x.ResourceParentSeq == clocking.ResourceGroupSeq && x.EmpNo == clocking.EmployeeId),
				TimeType = clocking.TimeTypeId == null ? null : MobileTimeTypes.FirstOrDefault(x => x.Company == clocking.Company && x.TimeTypeId == clocking.TimeTypeId)
			};
		}

		/// <summary>
		/// The time types the employee can report on the site. A user who clocks by role gets the
		/// time types with a role on the resource of one of the employee's resource groups.
		/// </summary>
		public MobileTimeTypeRow[] GetTimeTypesAvailableForEmployeeBasedOnResourceAvailability(string company, string contract, string employeeNo, bool isTimeClockingRoleUser) {
			var timeTypes = MobileTimeTypes.Where(x => x.Company == company).ToArray()
				.Where(x => contract == null || x.Contract == null || x.Contract == contract).ToArray();
			if (!isTimeClockingRoleUser)
				return timeTypes;

			var parentResources = MobileResourceGroups.Where(x => x.Company == company && x.EmpNo == employeeNo).ToArray()
				.Where(x => contract == null || x.Contract == contract)
				.Select(x => x.ResourceParentSeq).ToArray();
			var roleTimeTypes = MobileTimeTypeRoles.Where(x => x.Company == company).ToArray()
				.Where(x => parentResources.Contains(x.ResourceSeq))
				.Select(x => x.TimeTypeId).ToArray();
			return timeTypes.Where(x => roleTimeTypes.Contains(x.TimeTypeId)).ToArray();
		}

		#endregion
	}
}
