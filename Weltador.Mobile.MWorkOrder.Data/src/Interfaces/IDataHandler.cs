using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using WelriVio.Data;
using WelriVio.UI.Data;
using WelriVio.UI.Observables;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Data.Interfaces
{
   public interface IDataHandler
   {
      #region Folders

      /// <summary>
      /// Folder name for documents, exposed as a read-only string.
      /// </summary>
      string DocumentsFolderName { get; }

      /// <summary>
      /// Folder for downloaded pictures. It is kept separate from the upload folder below.
      /// </summary>
      string DownloadPictureFolderName { get; }

      /// <summary>
      /// Folder for pictures waiting to be uploaded.
      /// </summary>
      string UploadPictureFolderName { get; }

      #endregion

      #region Task Offline

      #region Task List

      /// <summary>
      /// Returns a list of WorkTask objects based on the options defined in the 
      /// ExecutionInstanceNavParam object.
      /// 
      /// Options include Filtering, Sorting and Grouping
      /// 
      /// If any of the above options are not specified then defaults will apply when filtering, grouping and sorting.
      /// 
      /// Grouping is default by Planned Start Date i.e. task/WO's within a 28 day period
      /// 
      /// The returned result is an IEnumerable of <see cref="WorkTask"/>
      /// 
      /// To apply filtering set <see cref="ExecutionInstancesNavParam.Filters"/> with a FilterData object for each filter expression you want to apply.
      /// 
      /// To apply grouping set <see cref="ExecutionInstancesNavParam.GroupType"/>
      /// 
      /// To apply sorting set <see cref="ExecutionInstancesNavParam.SortColumns"/> with a SortData object for each sort expression you want to apply.
      /// 
      /// To apply a specific view set <see cref="ExecutionInstancesNavParam.View"/>
      /// 
      /// Filter data set in the <see cref="ExecutionInstancesNavParam.Filters"/> property is cumulative e.g. Filter data of
      /// 
      /// new FilterData { FilterColumn = "Priority", FilterValue = "1"}
      /// new FilterData { FilterColumn = "Priority", FilterValue = "2"}
      /// 
      /// will result in only tasks with priority of 1 or 2 being returned.
      /// 
      /// Filter data with FilterOnKey set to true will have the specified filter expression applied to the record key of the records e.g.
      /// 
      /// new FilterData { FilterColumn = "Statement", FilterValue = "TASK", FilterOnKey = true}
      /// 
      /// will result in only tasks with a rowkey containing the word "TASK" being returned.
      /// 
      /// The enumeration ExecutionInstanceView is used to set if you want a simple type back (equivalent of a record summary) or 
      /// a full fat implementation with all properties available.  If you only require access to a few columns then use the simple
      /// type as its more efficient. The ExecutionInstanceView property in the navparam should be set to leverage the different
      /// implementations in the data source.
      /// 
      /// Typical usage is detailed below
      /// 
      /// var navParam = new ExecutionInstancesNavParam {  View = ExecutionInstanceView.Simple, Filters = filterData, GroupType = GroupType.Fortnight, SortColumns = sortData };
      /// IEnumerable<WorkTask> result = await uma.Data.GetWorkTaskDataAsync(identity, navParam);
      /// 
      /// </summary>
      /// <param name="identity"></param>
      /// <param name="view"></param>
      /// <returns></returns>
      Task<IEnumerable<WorkTask>> GetWorkTaskDataAsync(string identity, ExecutionInstancesNavParam view);

      /// <summary>
      /// workflowConfigSeq is nullable, so the call can be made without naming a configuration.
      /// </summary>
      Task<IEnumerable<WorkTask>> GetAllWorkTasksMatchingWorkflowAsync(string userId, long? workflowConfigSeq);

      /// <summary>
      /// Looked up by logical unit name and row key, like GetObjectViaLuRowKeyAsync.
      /// </summary>
      Task<EquipmentObjectRow> GetTaskEquipmentObjectAsync(string luName, string rowKey);
      #endregion

      #region Task Details

      /// <summary>
      /// Returns all expenses for one task sequence.
      /// </summary>
      Task<IEnumerable<MobileTaskExpensesRow>> GetWorkOrderTaskExpensesAsync(long taskSeq);

      /// <summary>
      /// One expense is addressed by task sequence plus transaction id.
      /// </summary>
      Task<MobileTaskExpensesRow> GetWorkOrderTaskExpenseAsync(long taskSeq, long transactionId);

      /// <summary>
      /// Scoped by work order number, while the expense lookups above are keyed by task sequence.
      /// </summary>
      Task<long> GetNextWorkOrderExpenseRowNo(long woNo);

      /// <summary>
      /// The task sequence is passed as a string here, while most task lookups in this interface
      /// take a long.
      /// </summary>
      Task<IEnumerable<PoolTask>> GetLinkedTasks(string sourceId, string taskSeq, string userId);

      /// <summary>
      /// The view argument selects the shape of the materials returned.
      /// </summary>
      Task<IEnumerable<TaskMaterial>> GetTaskMaterialsAsync(long woNo, long taskSeq, MaterialView view);

      /// <summary>
      /// All five keys are needed to identify one material line.
      /// </summary>
      Task<TaskMaterial> GetTaskMaterialAsync(long woNo, long taskSeq, long lineItemNo, long lineItemNoDetail, long maintMaterilaOrderNo);

      /// <summary>
      /// Scoped by task sequence only, while GetTaskMaterialAsync also needs the work order and
      /// material order numbers.
      /// </summary>
      Task<long> GetNextTaskMaterialLineNo(long taskSeq);

      /// <summary>
      /// Keyed by contract and part number only.
      /// </summary>
      Task<IEnumerable<MaintMaterialAllocationRow>> GetMaterialAllocationsAsync(string contract, string partNo);

      /// <summary>
      /// The allocation key has eleven parts. activitySeq is the only nullable one, so every string
      /// part must be supplied as stored to match a row.
      /// </summary>
      Task<MaintMaterialAllocationRow> GetMaterialAllocationAsync(string spareContract, string partNo, long maintMaterialOrderNo, long? activitySeq, long lineItemNo, string locationNo, string lotBatchNo, string serialNo, string configurationId, string engChgLevel, string waivDevRejNo);

      /// <summary>
      /// Keyed by work order number.
      /// </summary>
      Task<ActiveWorkOrderRow> GetActiveWorkOrder(long woNo);

      /// <summary>
      /// Keyed by both task and execution instance sequences.
      /// </summary>
      Task<IEnumerable<WorkOrderJournalRow>> GetWorkOrderJournalAsync(long taskSeq, long eiSeq);

      /// <summary>
      /// Takes no scope argument, so answer line numbers are not scoped to a task or survey by this
      /// signature.
      /// </summary>
      Task<long> GetNextAnswerLineNo();

      /// <summary>
      /// Takes no scope argument, so the sequence is not scoped to an object or test point by this
      /// signature.
      /// </summary>
      Task<long> GetNextWorkOrderMeasurementValueSeq();

      /// <summary>
      /// isTaskStep selects whether the documents come from the task or from a task step.
      /// </summary>
      Task<IEnumerable<TaskDocument>> GetTaskDocumentsAsync(long taskSeq, bool isTaskStep);

      /// <summary>
      /// Keyed by work order number, while GetTaskReturnAsync is keyed by task sequence.
      /// </summary>
      Task<IEnumerable<WoReturn>> GetWorkOrderReturnsAsync(long woNo);

      /// <summary>
      /// lineNo is a double here, while the other line numbers in this interface are longs. Callers
      /// must convert to match.
      /// </summary>
      Task<WoReturn> GetTaskReturnAsync(long taskSeq, double lineNo);

      /// <summary>
      /// Scoped by task sequence, matching the key of GetTaskReturnAsync.
      /// </summary>
      Task<long> GetNextTaskReturnLineItemNoAsync(long taskSeq);

      #endregion

      #region Purchase Request

      /// <summary>
      /// Returns all purchase requests for one task.
      /// </summary>
      Task<IEnumerable<WoPurchaseRequest>> GetMobilePurchaseRequestsAsync(long taskSeq);

      /// <summary>
      /// The request is keyed by task plus three string parts. All four must be given to identify
      /// one request.
      /// </summary>
      Task<WoPurchaseRequest> GetMobilePurchaseRequestAsync(long taskSeq, string lineItemNo, string releaseNo, string requisitionNo);

      /// <summary>
      /// Returned as a string, not a long, to match the string lineItemNo key of
      /// GetMobilePurchaseRequestAsync.
      /// </summary>
      Task<string> GetNextTaskPurchaseRequestLineItemNo(long taskSeq);

      /// <summary>
      /// Returned as a string to match the string releaseNo key used by
      /// GetMobilePurchaseRequestAsync.
      /// </summary>
      Task<string> GetNextTaskPurchaseRequestReleaseNo(long taskSeq);

      #endregion

      #region Find by object / Object structure

      #region Find by Related Object

      #region Find by Object
      /// <summary>
      /// Gets a list of all objects associated with tasks that are stored locally on the device.
      /// </summary>
      /// <returns></returns>
      Task<IEnumerable<EquipmentObjectRow>> GetFindByObjectsAsync();
      #endregion

      #region Find by Parent Object

      /// <summary>
      /// Gets a list of all objects and their ancestor objects associated which make up the object structures of tasks that are stored locally on the device.
      /// </summary>
      /// <returns></returns>
      Task<IEnumerable<EquipmentObjectRow>> GetFindByParentObjectsAsync();

      #endregion

      #endregion

      #region Object Structures

      /// <summary>
      /// Performs a get request on the ObjectStructures action of the server data source returning an ObjStructureItem object
      /// that represents the structure for the object / topParent etc passed in
      /// </summary>
      /// <param name="contract"></param>
      /// <param name="mchCode"></param>
      /// <param name="structureType"></param>
      /// <param name="maxLevel"></param>
      /// <returns>Top level node</returns>
      Task<ObjStructureItem> GetObjectStructureTree(string contract, string mchCode, StructureType structureType, int maxLevel);
      /// <summary>
      /// Gets object parents for StreamList
      /// </summary>
      /// <param name="contract"></param>
      /// <param name="mchCode"></param>
      /// <param name="structureType"></param>
      /// <returns></returns>
      Task<ObjTree> GetStructureTypeObjectParentsAsync(string contract, string mchCode, StructureType structureType);
      /// <summary>
      /// Object parents for stream and allow cacelling
      /// </summary>
      /// <param name="token"></param>
      /// <param name="contract"></param>
      /// <param name="mchCode"></param>
      /// <param name="structureType"></param>
      /// <returns></returns>
      Task<ObjTree> GetStructureTypeObjectParentsStreamAsync(CancellationToken token, string contract, string mchCode, StructureType structureType);

      /// <summary>
      /// Task is object child
      /// </summary>
      /// <param name="taskSeq"></param>
      /// <returns></returns>
      Task<JtTaskRow> GetTaskRowAsync(long taskSeq);
      /// <summary>
      /// Returns the Structure type for this task
      /// </summary>
      /// <param name="mchContract"></param>
      /// <param name="mchCode"></param>
      /// <returns></returns>
      Task<StructureType> GetStructureType(string mchContract, string mchCode);

      #endregion


      #endregion


      #region EquipmentObjects

      /// <summary>
      /// Retrieves an object given its RowKey and name of the LU it belongs to
      /// </summary>
      /// <param name="luName"></param>
      /// <param name="rowKey"></param>
      /// <returns>EquipmentObject object</returns>
      Task<EquipmentObjectRow> GetObjectViaLuRowKeyAsync(string luName, string rowKey);

      /// <summary>
      /// Retrieves an object given its contract and mchCode
      /// </summary>
      /// <param name="contract"></param>
      /// <param name="mchCode"></param>
      /// <returns>EquipmentObject object</returns>
      Task<EquipmentObjectRow> GetObjectAsync(string contract, string mchCode);

      /// <summary>
      /// Gets a CustomerRow with the specified customerId, null if not found
      /// </summary>
      /// <param name="customerId"></param>
      /// <returns></returns>
      Task<CustomerRow> GetCustomerAsync(string customerId);

      /// <summary>
      /// Retrieves the test point for the specified object
      /// </summary>
      /// <param name="contract"></param>
      /// <param name="mchCode"></param>
      /// <returns>IEnumerable<EquipmentObjectTestPntRow> object</returns>
      Task<IEnumerable<EquipmentObjectTestPntRow>> GetObjectsTestPointsAsync(string contract, string mchCode);

      /// <summary>
      /// Checks the specified object if it has no test point parameters present
      /// </summary>
      /// <param name="contract"></param>
      /// <param name="mchCode"></param>
      /// <returns></returns>
      Task<bool> CheckObjectHasNoTestPointParamsAsync(string contract, string mchCode);

      /// <summary>
      /// Retrieves the parameters for the specified object with specified testpointid
      /// </summary>
      /// <param name="contract"></param>
      /// <param name="mchCode"></param>
      /// <param name="testPointId"></param>
      /// <returns></returns>
      Task<IEnumerable<ObjParameter>> GetObjectsParametersAsync(string contract, string mchCode, string testPointId);

      #endregion
      #region MobileWorkOrder

      /// <summary>
      /// woNo is nullable but taskSeq is not, so a task must always be given.
      /// </summary>
      Task<MobileWorkOrderRow> GetOriginatingPoolKeepMobileWorkOrder(long? woNo, long taskSeq);

      /// <summary>
      /// The sequence is nullable, so a caller may pass null rather than a value.
      /// </summary>
      Task<WorkTask> GetWorkTaskDetailsAsync(long? mobileWorkOrderSeq);

      /// <summary>
      /// Gets the Task level details for a task in an execution instance
      /// </summary>
      /// <param name="mobileWorkOrderSeq"></param>
      /// <param name="taskSeq"></param>
      /// <returns></returns>
      Task<TaskData> GetTaskDataDetailAsync(long mobileWorkOrderSeq, long taskSeq);

      #endregion

      #region Execution Instace Details

      #region Contact

      /// <summary>
      /// Gets the Execution Instance level contact object
      /// </summary>
      /// <param name="mobileWorkOrderSeq"></param>
      /// <returns></returns>
      Task<EiContact> GetExecutionInstanceContactAsync(long mobileWorkOrderSeq);
      /// <summary>
      /// Gets the Task level contact object
      /// </summary>
      /// <param name="mobileWorkOrderSeq"></param>
      /// <param name="taskSeq"></param>
      /// <returns></returns>
      Task<EiContact> GetTaskContactAsync(long mobileWorkOrderSeq, long taskSeq);

      #endregion

      #region Detail

      /// <summary>
      /// Keyed by execution instance and task together.
      /// </summary>
      Task<EiDetail> GetTaskDetailItemAsync(long mobileWorkOrderSeq, long taskSeq);

      /// <summary>
      /// The source id is the mobile task number string, paired with the long task sequence.
      /// </summary>
      Task<bool> DoLinkedTasksExistForThisSourceIdAsync(string mobileTaskNo, long taskSeq);

      #endregion

      #region Object

      /// <summary>
      /// Execution instance level only. Use GetTaskObjectAsync for a single task.
      /// </summary>
      Task<TaskObject> GetExecutionInstanceObjectAsync(long mobileWorkOrderSeq);

      /// <summary>
      /// workTaskKeys is optional and defaults to null.
      /// </summary>
      Task<IEnumerable<TaskObject>> GetTaskObjectsAsync(string userId, IEnumerable<WorkTaskKey> workTaskKeys = null);

      /// <summary>
      /// Keyed by user id only, with no task key filter.
      /// </summary>
      Task<IEnumerable<TaskObject>> GetTaskObjectsListAsync(string userId);

      /// <summary>
      /// Addressed by execution instance plus task sequence.
      /// </summary>
      Task<TaskObject> GetTaskObjectAsync(long mobileWorkOrderSeq, long taskSeq);          
            


      #endregion

      #region Planning

      /// <summary>
      /// Execution instance level planning.
      /// </summary>
      Task<EiPlanning> GetExecutionInstancePlanningAsync(long mobileWorkOrderSeq);

      /// <summary>
      /// Task level planning within an execution instance.
      /// </summary>
      Task<EiPlanning> GetTaskPlanningAsync(long mobileWorkOrderSeq, long taskSeq);

      #endregion

      #region Report In

      /// <summary>
      /// Gets the Execution Instance level report in object
      /// </summary>
      /// <param name="mobileWorkOrderSeq"></param>
      /// <returns></returns>
      Task<EiReportIn> GetExecutionInstanceReportInAsync(long mobileWorkOrderSeq);

      /// <summary>
      /// Gets the Task level report in object
      /// </summary>
      /// <param name="mobileWorkOrderSeq"></param>
      /// <param name="taskSeq"></param>
      /// <returns></returns>
      Task<EiReportIn> GetTaskReportInAsync(long mobileWorkOrderSeq, long taskSeq);

      #endregion

      #region Survey

      /// <summary>
      /// Returns surveys for one execution instance.
      /// </summary>
      Task<IEnumerable<SelectableSurvey>> GetExecutionInstanceSurveys(long mobileWorkOrderSeq);

      #endregion

      #endregion

      /// <summary>
      /// Maps a contract to its company string.
      /// </summary>
      Task<string> GetCompanyForContract(string contract);
      #endregion

      #region Object
      /// <summary>
      /// Retrieves the object details for the overview screen
      /// </summary>
      /// <param name="contract"></param>
      /// <param name="mchCode"></param>
      /// <returns></returns>
      Task<Obj> GetObjectDetailsAsync(string contract, string mchCode);

      /// <summary>
      /// Retrieves the object details with type and designation for the overview screen
      /// </summary>
      /// <param name="contract"></param>
      /// <param name="mchCode"></param>
      /// <returns></returns>
      Task<Obj> GetObjectDetailsWithTypeDesignationAsync(string contract, string mchCode);

      /// <summary>
      /// Keyed by contract and object number.
      /// </summary>
      Task<ObjectTechnicalData> GetObjectTechnicalData(string contract, string objectNumber);
      #endregion

      #region Work Order       

      /// <summary>
      /// Get Active (Server) Work Order for source ID/task seq
      /// </summary>
      /// <param name="mobileTaskNo"></param>
      /// <param name="taskSeq"></param>
      /// <returns></returns>
      Task<ActiveWorkOrderRow> GetLinkedWorkOrder(string mobileTaskNo, long taskSeq);
 
      #endregion

      #region Tech Spec     
      /// <summary>
      /// specNo is a double, not a long. The spec number and attribute together select one numeric
      /// value.
      /// </summary>
      Task<TechnicalSpecNumericRow> GetTechnicalDataNumericAsync(double specNo, string attribute);

      /// <summary>
      /// Same key shape as the numeric lookup, but returns the alphanumeric form of the attribute.
      /// </summary>
      Task<TechnicalSpecAlphanumRow> GetTechnicalDataAlphaAsync(double specNo, string attribute);

      /// <summary>
      /// Keyed by technical class and attribute, not by spec number.
      /// </summary>
      Task<IEnumerable<TechnicalAttribTextRow>> GetAttributeTextRows(string technicalclass, string attribute);

      #endregion

      #region Project

      #region Incoming Transport Task

      /// <summary>
      /// Gets all planned incoming transport task lines
      /// </summary>
      /// <returns></returns>
      Task<IEnumerable<PlannedIncomingTransportTaskLineRow>> GetPlannedIncomingTransportTaskLinesAsync();

      /// <summary>
      /// Gets the PlannedIncomingTransportTaskLineRow for the specifed transport task / Line No combination
      /// </summary>
      /// <param name="transportTaskId"></param>
      /// <param name="lineNo"></param>
      /// <param name="waivDevRejNo"></param>
      /// <returns></returns>
      Task<PlannedIncomingTransportTaskLineRow> GetPlannedIncomingTransportTaskLineAsync(long transportTaskId, long lineNo, string waivDevRejNo);

      /// <summary>
      /// Shares the contract and part key with GetStockLocationDetailsAsync and
      /// GetStockOrdersAsync. Each returns a different view.
      /// </summary>
      Task<Stock> GetStockActionDetailsAsync(string contract, string partNo);

      /// <summary>
      /// Same key as GetStockActionDetailsAsync. The difference between the two lies in the
      /// returned Stock content.
      /// </summary>
      Task<Stock> GetStockLocationDetailsAsync(string contract, string partNo);

      /// <summary>
      /// Returns orders for one contract and part pair.
      /// </summary>
      Task<StockOrders> GetStockOrdersAsync(string contract, string partNo);

      /// <summary>
      /// Gets the next client WO no to use
      /// </summary>
      /// <returns></returns>
      Task<long> GetNextClientWorkOrderNo();

      /// <summary>
      /// Gets incoming stock
      /// </summary>
      /// <param name="contract"></param>
      /// <returns></returns>
      Task<InventoryTransit> GetIncomingStocksAsync(string contract = null);

      /// <summary>
      /// Gets inventory in transit data for specified keys
      /// </summary>
      /// <param name="activitySeq"></param>
      /// <param name="configurationId"></param>
      /// <param name="contract"></param>
      /// <param name="engChgLevel"></param>
      /// <param name="locationNo"></param>
      /// <param name="lotBatchNo"></param>
      /// <param name="partNo"></param>
      /// <param name="serialNo"></param>
      /// <param name="waivDevRejNo"></param>
      /// <returns></returns>
      Task<InventoryInTransitRow> GetInventoryInTransitAsync(long activitySeq, string configurationId, string contract, string engChgLevel, string locationNo, string lotBatchNo, string partNo, string serialNo, string waivDevRejNo);
      #endregion

      #region Utility

      /// <summary>
      /// Gets a list of task Cancel reasons
      /// </summary>
      /// <returns></returns>
      Task<IEnumerable<Reason>> GetCancelTaskCausesAsync(CancelCauseFilter filter);

      /// <summary>
      /// Gets a list of task On Hold reasons
      /// </summary>
      /// <returns></returns>
      Task<IEnumerable<Reason>> GetOnHoldTaskCausesAsync();

      /// <summary>
      /// Gets a list of task Incompletion reasons
      /// </summary>
      /// <returns></returns>
      Task<IEnumerable<Reason>> GetIncompletionTaskCausesAsync();
      #endregion

      #region Outgoing Transport Task

      /// <summary>
      /// Gets OutgoingTransportTaskLineRow for specified transport task id/line no
      /// </summary>
      /// <param name="lineNo"></param>
      /// <param name="transportTaskId"></param>
      /// <returns></returns>
      Task<OutgoingTransportTaskLineRow> GetOutgoingTransportTaskAsync(long lineNo, long transportTaskId);

      #endregion

      #region Inventory Parts

      /// <summary>
      /// overrideZeroStockForItemsWithStructure defaults to false, so existing callers keep their
      /// behaviour unless they opt in. activitySeq is nullable and may be left unset.
      /// </summary>
      Task<IEnumerable<InventoryPartRow>> GetInventoryPartsAsync(string contract, bool requireQuantityOnHand, bool excludeReserved, long? activitySeq, bool overrideZeroStockForItemsWithStructure = false);

      /// <summary>
      /// Restricts the parts by project number within a contract.
      /// </summary>
      Task<IEnumerable<InventoryPartRow>> GetInventoryPartsForProjectAsync(string contract, string projectNo);

      /// <summary>
      /// Keyed by contract and part number.
      /// </summary>
      Task<InventoryPartRow> GetInventoryPartAsync(string contract, string partNo);

      #endregion

      #region Cost Category   

      /// <summary>
      /// Gets all cost categories
      /// </summary>
      /// <returns></returns>
      Task<IEnumerable<JtCostCategoryRow>> GetCostCategoriesAsync(string site);

      /// <summary>
      /// A category is keyed by site and category id together.
      /// </summary>
      Task<JtCostCategoryRow> GetCostCategoryAsync(string site, string costCategoryId);

      #endregion

      #region MobileSyncPart
      /// <summary>
      /// Looked up by catalog number rather than part number.
      /// </summary>
      Task<InventoryPartRow> GetMobileSyncPartAsync(string contract, string catalogNo);
      #endregion

      #region Mobile inventory transit
      /// <summary>
      /// Takes no arguments.
      /// </summary>
      Task<InventoryTransit> GetOutgoingTransportTasksAsync();

      #endregion

      #endregion

      #region Maintenance Admin

      #region Condition Code

      /// <summary>
      /// Looks up one condition code.
      /// </summary>
      Task<ConditionCodeRow> GetConditionCodeAsync(string conditionCode);

      /// <summary>
      /// Returns all condition codes.
      /// </summary>
      Task<IEnumerable<ConditionCodeRow>> GetConditionCodesAsync();

      #endregion

      #region Maint Employee

      /// <summary>
      /// Gets a list of maintemployees
      /// </summary>
      /// <returns></returns>
      Task<IEnumerable<MaintEmployeeRow>> GetEmployeesAsync(string company);

      /// <summary>
      /// Gets a list of maintenance employees for a specified contract
      /// </summary>
      /// <returns></returns>
      Task<IEnumerable<MaintEmployeeRow>> GetEmployeesForContractAsync(string contract);

      /// <summary>
      /// Gets maintenance employee for a specified contract
      /// </summary>
      /// <param name="contract"></param>
      /// <param name="employeeNo"></param>
      /// <returns></returns>
      Task<MaintEmployeeRow> GetEmployeeAsync(string contract, string employeeNo);

      #endregion

      /// <summary>
      /// Gets default warehouse location for the specified contract
      /// </summary>
      /// <param name="contract"></param>
      /// <returns> warehouse default location no</returns>
      Task<string> GetDefaultWarehouseLocationNo(string contract);
      #endregion

      #region Purchase Part

      /// <summary>
      /// Keyed by contract and part number.
      /// </summary>
      Task<PurchasePartRow> GetPurchasePartAsync(string contract, string partNo);

      /// <summary>
      /// Returns all purchase parts for a contract.
      /// </summary>
      Task<IEnumerable<PurchasePartRow>> GetPurchasePartsAsync(string contract);

      #endregion

      #region Error Codes      

      #region FaultAnalysis
      /// <summary>
      /// Returns details on the class symptom, types, causes and description attributes asynchronously.
      /// Expand into ClassErrorSymptomExtensions as required
      /// </summary>
      /// <param name="itemClassId"></param>
      /// <param name="symptom"></param>
      /// <param name="errType"></param>
      /// <returns></returns>
      Task<EiSelectableData> GetFaultAnalysisDataAsync(string itemClassId, string symptom, string errType = null);

      /// <summary>
      /// Gets description attributes for Symptom
      /// </summary>
      /// <param name="itemClassId"></param>
      /// <param name="symptom"></param>
      /// <param name="errType"></param>
      /// <returns>EiSelectableData </returns>
      Task<EiSelectableData> GetFaultAnalysisSymptomDataAsync(string itemClassId, string symptom, string errType);
      #endregion

      #region AnalyzeSymptom
      /// <summary>
      /// Gets failing component for class/symptom
      /// </summary>
      /// <param name="itemClassId"></param>
      /// <param name="selectedSymptom"></param>
      /// <returns></returns>
      Task<SelectableItem<string>> GetClassErrorSymptom(string itemClassId, string selectedSymptom);

      /// <summary>
      /// Gets all errortypes from symptom
      /// </summary>
      /// <param name="itemClassId"></param>
      /// <param name="selectedSymptom"></param>
      /// <param name="functionId"></param>
      /// <returns></returns>
      Task<IEnumerable<FaultTypeRow>> GetErrorTypesFromSymptom(string itemClassId, string selectedSymptom, string functionId);

      /// <summary>
      /// A fault type is keyed by item class, error type and function id together.
      /// </summary>
      Task<FaultTypeRow> GetFaultType(string itemClassId, string errorType, string functionId);

      /// <summary>
      /// Gets all the causes for type
      /// </summary>
      /// <param name="itemClassId"></param>
      /// <param name="errorType"></param>
      /// <param name="functionId"></param>
      /// <param name="failingComponent"></param>
      /// <returns></returns>
      Task<IEnumerable<CauseRow>> GetErrorCausesFromType(string itemClassId, string errorType, string functionId, string failingComponent);
      #endregion

      #region AnalyzeCode
      /// <summary>
      /// Keyed by the cause string alone.
      /// </summary>
      Task<MaintenanceCauseCodeRow> GetMaintenanceCauseDetailAsync(string errorCause);

      /// <summary>
      /// Narrows fault types by item class, symptom and cause.
      /// </summary>
      Task<IEnumerable<FaultTypeRow>> GetFaultTypes(string itemClassId, string selectedSymptom, string selectedCause);

      /// <summary>
      /// All five keys together decide whether children exist.
      /// </summary>
      Task<bool> ItemClassHasErrorTypeChildren(string itemClassId, string errorType, string errorSymptom, string errorCause, string functionId);
      #endregion

      #region Error Symptoms and Causes

      /// <summary>
      /// Returns causes for an item class and error type.
      /// </summary>
      Task<IEnumerable<CauseRow>> GetErrCausesAsync(string itemClassId, string errType);

      /// <summary>
      /// This overload has no function id. The next one narrows the result by function.
      /// </summary>
      Task<IEnumerable<SymptomRow>> GetErrSymptomsAsync(string itemClassId, string errType);

      /// <summary>
      /// Adds the function id to the symptom filter.
      /// </summary>
      Task<IEnumerable<SymptomRow>> GetErrSymptomsAsync(string itemClassId, string errType, string functionId);

      /// <summary>
      /// One symptom is addressed by four keys.
      /// </summary>
      Task<SymptomRow> GetErrSymptomAsync(string itemClassId, string errType, string errSymptom, string functionId);

      /// <summary>
      /// One cause is addressed by five keys, including the failing component.
      /// </summary>
      Task<CauseRow> GetCauseDetailAsync(string itemClassId, string errCause, string errType, string functionId, string failingComponent);

      #endregion

      #region IncompleteTask     

      /// <summary>
      /// Gets all task Cancel cause data for combobox
      /// </summary>
      /// <returns></returns>
      Task<EiSelectableData> GetIncompletionAndCancelTaskCausesSelectableDataAsync();

      /// <summary>
      /// Gets all task error class and action data
      /// </summary>
      /// <returns></returns>
      Task<EiSelectableData> GetErrorClassesAndPerformedActionsDataAsync();

      /// <summary>
      /// Gets all task worktype, priority and discover data
      /// </summary>
      /// <returns></returns>
      Task<EiSelectableData> GetWorkTypesPrioritiesDiscoveriesDataAsync();

      #endregion

      #region Maintenance Priority

      /// <summary>
      /// Gets a list of maintenance priorities
      /// </summary>
      /// <returns></returns>
      Task<IEnumerable<MaintenancePriorityRow>> GetPrioritiesAsync();
      #endregion

      #region Wotype

      /// <summary>
      /// Gets the specified work type
      /// </summary>
      /// <param name="workTypeId"></param>
      /// <returns></returns>
      Task<WorkTypeRow> GetWorkTypeAsync(string workTypeId);

      #endregion

      #region ItemClass      

      /// <summary>
      /// Gets the error symptom and error type phrases from the server/database asynchronously
      /// </summary>
      /// <param name="itemClassId">itemclass for symptom, use null when examining Maint. Assembly symptom</param>
      /// <returns></returns>
      Task<EiSelectableData> GetWorkTypesPrioritiesDiscoveriesSymptomsDataAsync(string itemClassId = null);

      #endregion     

      #endregion

      #region Equipment Object    

      /// <summary>
      /// Each tuple pairs a part row with a nullable double, so the quantity can be absent for a
      /// part. Callers must handle null separately from zero.
      /// </summary>
      Task<IEnumerable<Tuple<InventoryPartRow, double?>>> GetInventoryPartsAndQuantities();

      #endregion

      Task<IEnumerable<PoReceiptData>> GetPurchaseOrderReceiptsAsync(long? woNo);

      #region Object Address   

      /// <summary>
      /// Returns a count as an int rather than the parameter rows.
      /// </summary>
      Task<int> GetEquipmentObjectParamsCountAsync(string contract, string mchCode);

      /// <summary>
      /// Looks up by row key alone, without a logical unit name.
      /// </summary>
      Task<EquipmentObjectRow> GetEquipmentObjectFromRowKeyAsync(string rowKey);

      /// <summary>
      /// Gets the equipment objects
      /// </summary>
      /// <returns></returns>
      Task<IEnumerable<ObjectAddress>> GetEquipmentObjectAsync(string contract = null, string createWo = "*", bool retrieveItemClass = false);

      /// <summary>
      /// Unlike its neighbours, this returns an IDataLoader at once rather than a Task. The filter
      /// is an expression tree, not a delegate, so the data source receives it as an expression
      /// tree over EquipmentObjectRow rather than as compiled code.
      /// </summary>
      IDataLoader<EquipmentObjectRow> GetEquipmentObjectsBatch(string searchTerm, Expression<Func<EquipmentObjectRow, bool>> filter);

      /// <summary>
      /// Keyed by location id.
      /// </summary>
      Task<IEnumerable<LocationPartyAddressRow>> GetEquipmentObjectAddressesAsync(string locationId);

      #endregion

      #region Object Measurement

      /// <summary>
      /// Gets a list of measurement attributes for the current equipment object
      /// </summary>
      /// <returns></returns>
      Task<IEnumerable<ObjectMeasurement>> GetObjectMeasurementsAsync();

      /// <summary>
      /// Takes a full task row rather than its keys.
      /// </summary>
      Task<IEnumerable<ObjectMeasurement>> GetObjectMeasurementsForTaskAsync(JtTaskRow task);

      /// <summary>
      /// Keyed by contract and object code.
      /// </summary>
      Task<IEnumerable<MobileObjectMeasurementRow>> GetMobileObjectMeasurementsAsync(string contract, string mchCode);

      #endregion

      #region Object Party       

      /// <summary>
      /// This overload filters by object contract and code. The next one filters by customer
      /// number.
      /// </summary>
      Task<IEnumerable<EquipmentObjectPartyRow>> GetEquipmentObjectPartiesAsync(string currentContract, string currentMchCode);

      /// <summary>
      /// Filters by customer number.
      /// </summary>
      Task<IEnumerable<EquipmentObjectPartyRow>> GetEquipmentObjectPartiesAsync(string currentCustomerNo);

      #endregion
      /// <summary>
      /// This overload takes a parameter code plus test point and value sequences.
      /// </summary>
      Task<MeasurementData> GetMeasurementData(string parameterCode, long testPntSeq, long valueSeq);

      /// <summary>
      /// The argument order here is value sequence then test point, the reverse of the other
      /// overload. Check positions when switching between them.
      /// </summary>
      Task<MeasurementData> GetMeasurementData(long valueSeq, long testPntSeq);

      #region Organisation Contract Site  

      /// <summary>
      /// contract is optional and defaults to null.
      /// </summary>
      Task<IEnumerable<MaintenanceOrganizationRow>> GetMaintenanceOrganization(string contract = null);

      /// <summary>
      /// Takes no arguments.
      /// </summary>
      Task<IEnumerable<CustomerRow>> GetCustomer();

      #endregion

      #region Lists

      /// <summary>
      /// Gets the work order count information for specified groupingtype and filter
      /// </summary>
      /// <param name="groupType">Grouping type</param>
      /// <param name="criteria">Filter criteria to apply</param>
      /// <returns></returns>
      Task<Dictionary<string, int>> GetWoCountsForGroupedDataAsync(GroupingType groupType, List<List<object>> criteria);

      /// <summary>
      /// Counts surveys for one entry point without loading them.
      /// </summary>
      Task<int> GetSurveyCountAsync(SurveyEntryPoint entryPoint);

      /// <summary>
      /// includeSurveyData lets list screens fetch surveys without their data payload.
      /// </summary>
      Task<IEnumerable<MobileSurvey>> GetSurveysAsync(SurveyEntryPoint entryPoint, bool includeSurveyData);

      /// <summary>
      /// A survey is addressed by entry point plus survey id.
      /// </summary>
      Task<MobileSurvey> GetSurveyAsync(SurveyEntryPoint entryPoint, string surveyId, bool includeSurveyData);

      #endregion

      /// <summary>
      /// Scoped by work order number.
      /// </summary>
      Task<long> GetNextTaskOrderNo(long woNo);

      /// <summary>
      /// The params array lets a caller ask for one feature, several features or none. The result
      /// is keyed by AppFeatureType, so each requested type appears at most once as a key even if
      /// it is passed twice.
      /// </summary>
      Task<IDictionary<AppFeatureType, int>> GetAppFeatureCounts(params AppFeatureType[] featureType);

      #region Task

      /// <summary>
      /// Gets row for specified task sequence
      /// </summary>
      /// <param name="taskSeq"></param>
      /// <returns></returns>
      Task<JtTaskRow> GetTaskAsync(long taskSeq);

      #endregion

      #region TaskStep

      /// <summary>
      /// taskStepSeq is optional and defaults to null.
      /// </summary>
      Task<IEnumerable<TaskTaskStep>> GetTaskStepsAsync(long taskSeq, long? taskStepSeq = null);

      /// <summary>
      /// One step is addressed by task and step sequence.
      /// </summary>
      Task<TaskTaskStep> GetTaskStepAsync(long taskSeq, long taskStepSeq);

      /// <summary>
      /// Gets row for specified task sequence / task step sequence
      /// </summary>
      /// <param name="taskSeq"></param>
      /// <param name="taskStepSeq"></param>
      /// <returns></returns>
      Task<JtTaskStepRow> GetTaskStepRowAsync(long taskSeq, long taskStepSeq);

      /// <summary>
      /// Returns only the step sequences, not full step rows.
      /// </summary>
      Task<IEnumerable<long>> GetTaskStepSeqsAsync(long taskSeq);
      #endregion

      #region MobileMaterialLocations  
      /// <summary>
      /// Gets a list of mobilematerial locations that match the filter sent in
      /// </summary>
      /// <param name="filter"></param>
      /// <returns></returns>
      Task<IEnumerable<MobileMaterialLocationRow>> GetAvailableMaterialLocationsAsync(MaterialLocationFilter filter);

      /// <summary>
      /// Gets a list of partidentifiers that are for the parts in contract for the listed issued parts
      /// contract / partn / lbno
      /// </summary>
      /// <param name="contract"></param>
      /// <param name="partNo"></param>
      /// <param name="lbNo"></param>
      /// <returns></returns>
      Task<IEnumerable<IPartIdentity>> GetReturnableSerialTrackedPartIdentities(string contract, string partNo, string lbNo);

      #endregion

      #region MobileUserAllowedSite      

      /// <summary>
      /// Keyed by company.
      /// </summary>
      Task<IEnumerable<MobileUserAllowedSiteRow>> GetLocationSitesAsync(string company);

      #endregion

      #region TaskClocking

      #region HandleTimeReport      

      /// <summary>
      /// Sets Default values for new task clocking
      /// </summary>
      /// <param name="wo"></param>
      /// <param name="woTimeReport"></param>
      /// <returns></returns>
      Task<bool> SetDefaultTaskClockingRowAsync(WorkTask wo, TaskTimeReport woTimeReport);

      #endregion

      /// <summary>
      /// Keyed by execution instance, while GetTaskClockingRowsAsync is keyed by task sequence.
      /// </summary>
      Task<IEnumerable<TaskTimeReport>> GetTaskClockingsAsync(long mobileWorkOrderSeq);

      /// <summary>
      /// clockingSeq is a double. The clocking is keyed by company, contract, sequence and time
      /// type together.
      /// </summary>
      Task<TaskTimeReport> GetTaskClockingAsync(string company, string contract, double clockingSeq, string timeTypeId);

      /// <summary>
      /// Keyed by task sequence, unlike GetTaskClockingsAsync.
      /// </summary>
      Task<IEnumerable<MobileTaskClockingRow>> GetTaskClockingRowsAsync(long taskSeq);

      #endregion


      #region Task

      /// <summary>
      /// Retrieves an external task address on the server data sourceusing the WOAddress row
      /// associated with this unit of work instance
      /// </summary>
      /// <returns></returns>
      Task<JtTaskAddressRow> GetJtTaskAddressAsync(long taskSeq);

      #endregion

      #region Time Rules

      /// <summary>
      /// Keyed by company and time type id.
      /// </summary>
      Task<MobileTimeTypeRow> GetTimeTypeAsync(string company, string timeTypeId);

      /// <summary>
      /// Gets a collection of time type ids ordered by user role ranking
      /// Lowest value has the highest priority i.e. 
      /// MAINT_PROFESSIONAL = 1
      /// MAINT_TECHNICIAN = 2
      /// </summary>
      /// <returns></returns>
      Task<IEnumerable<TimeTypeUserRole>> GetTimeTypeRolesForUserAsync(string company, string contract = null);

      /// <summary>
      /// contract is required here, unlike GetTimeTypeRolesForUserAsync.
      /// </summary>
      Task<IEnumerable<MobileTimeTypeRow>> GetTimeTypesForEmployee(string company, string employeeNo, string contract);

      #endregion


      #region UploadPicture

      #region MobileUploadPicture      

      /// <summary>
      /// Takes no scope argument, so picture numbers are not scoped to a task by this signature.
      /// </summary>
      Task<long> GetNextPictureSeqNo();

      /// <summary>
      /// A picture is keyed by task sequence plus picture sequence number.
      /// </summary>
      Task<WoPicture> GetWorkOrderPictureAsync(long taskSeq, long picSeqNo);

      #endregion

      #region MobileUploadPicture      
      /// <summary>
      /// Takes no arguments.
      /// </summary>
      Task<IEnumerable<MobileIntegrationRow>> GetMobileIntegrationsAsync();
      #endregion

      #endregion

      #region Utility

      /// <summary>
      /// taskSeq is nullable. lotBatchNo and conditionCode are optional and default to null. The
      /// two boolean flags come before them and must always be passed.
      /// </summary>
      Task<bool> IsPartIssuedAsync(long? taskSeq, string partNo, bool lotBatchTracking, bool cCUsage, string lotBatchNo = null, string conditionCode = null);

      /// <summary>
      /// Keyed by work order number, while IsPartIssuedAsync takes a task sequence.
      /// </summary>
      Task<bool> IsPartReturnedAsync(long woNo, string partNo);

      /// <summary>
      /// Returns a nullable work order number, so callers must handle no value.
      /// </summary>
      Task<long?> GetReturnedSerialPartWoNoAsync(string partNo, string serialNo, string lotBatchNo);

      /// <summary>
      /// All three keys are strings, unlike the numeric keys used elsewhere.
      /// </summary>
      Task<PoReceiptData> GetPoReceiptAsync(string orderNo, string lineNo, string releaseNo);
      #endregion

      #region InventoryLocation
      /// <summary>
      /// One location is keyed by contract and location number.
      /// </summary>
      Task<InventoryLocationRow> GetInventoryLocationAsync(string contract, string locationNo);

      /// <summary>
      /// Filters by contract and location type.
      /// </summary>
      Task<IEnumerable<InventoryLocationRow>> GetInventoryLocationsAsync(string contract, string locationType);
      #endregion

      #region Mobile inventory transit

      /// <summary>
      /// Takes no arguments.
      /// </summary>
      Task<IEnumerable<InventoryTransTask>> GetTransportTaskPartsAsync();

      #endregion

      #region Mobile PO receipt
      /// <summary>
      /// Gets a list of warehouse locations, empty warehouse not included
      /// </summary>
      /// <returns></returns>
      Task<IEnumerable<InventoryLocationRow>> GetWarehouseLocationsAsync(string contract, bool isRemoteWarehouse);

      /// <summary>
      /// Uses the same string order, line and release keys as GetPoReceiptAsync.
      /// </summary>
      Task<IEnumerable<string>> GetAlreadyReceivedSerialsAsync(string orderNo, string lineNo, string releaseNo);
      #endregion


      #region Checks
      /// <summary>
      /// Existence check on the contract and object code pair.
      /// </summary>
      Task<bool> DoesEquipmentObjectExist(string contract, string mchCode);

      /// <summary>
      /// Existence check on the contract and part number pair.
      /// </summary>
      Task<bool> DoesInventoryPartExistInContract(string contract, string partNo);

      /// <summary>
      /// The id is a string. The method name is used as it stands.
      /// </summary>
      Task<bool> DoesInventoryExternalOflineMoveIdExits(string externalOfflineMoveId);
      #endregion

      #region ObjectSpare

      /// <summary>
      /// Returns all spares for one object.
      /// </summary>
      Task<IEnumerable<EquipmentObjectSpareRow>> GetObjectSparePartsAsync(string contract, string mchCode);

      /// <summary>
      /// Looks up one spare by contract and part number.
      /// </summary>
      Task<EquipmentObjectSpareRow> GetObjectSparePartAsync(string contract, string partNo);

      #endregion

      #region MobileObjectEi

      #region Basic retrieval
      /// <summary>
      /// Gets the execution instance
      /// </summary>
      /// <param name="executionInstanceSeq"></param>
      /// <returns></returns>
      Task<IEnumerable<MobileObjectEiRow>> GetMobileObjectEiRows(long executionInstanceSeq);

      /// <summary>
      /// Gets the Execution Instance / Task
      /// </summary>
      /// <param name="executionInstanceSeq"></param>
      /// <param name="taskSeq"></param>
      /// <returns></returns>	
      Task<IEnumerable<MobileObjectEiRow>> GetMobileObjectEiRows(long executionInstanceSeq, long taskSeq);

      /// <summary>
      /// Gets the execution instance
      /// </summary>
      /// <param name="workOrder"></param>
      /// <returns></returns>
      Task<IEnumerable<MobileObjectEiRow>> GetMobileObjectEiRowsForWorkOrder(long workOrder);

      /// <summary>
      /// Gets the execution instance
      /// </summary>
      /// <param name="taskSeq"></param>
      /// <returns></returns>
      Task<IEnumerable<MobileObjectEiRow>> GetMobileObjectEiRowsForTask(long taskSeq);

      /// <summary>
      /// Gets the execution instance list that relate to the supplied object row key
      /// </summary>
      /// <param name="actualObjConnRowkey"></param>
      /// <returns></returns>
      Task<IEnumerable<MobileObjectEiRow>> GetMobileObjectEiRows(string actualObjConnRowkey);
      #endregion

      /// <summary>
      /// Returns a single row for one execution instance and task pair. The GetMobileObjectEiRows
      /// overloads return sequences.
      /// </summary>
      Task<MobileObjectEiRow> GetMobileObjectEiRow(long executionInstanceSeq, long taskSeq);

      /// <summary>
      /// Counts execution instances connected to one object row key.
      /// </summary>
      Task<int> GetObjectRowKeyConnectedMobileObjectEisCount(string objectRowKey);

      /// <summary>
      /// Both navigated-from sequences are nullable, so each can be left unset independently.
      /// </summary>
      Task<int> GetWorkOrderConnectedMobileObjectEisCount(long woNo, long? navigatedFromTaskSeq, long? navigatedFromExecutionInstanceSeq);

      /// <summary>
      /// The navigated-from execution instance sequence is nullable.
      /// </summary>
      Task<int> GetTaskConnectedMobileObjectEisCount(long taskSeq, long? navigatedFromExecutionInstanceSeq);

      #endregion

      #region generic
      /// <summary>
      /// Copies a row of any RowBase type. clearRowId defaults to true, so a caller who wants the
      /// copy to keep the source row id must pass false.
      /// </summary>
      T CloneRow<T>(T row, bool clearRowId = true) where T : RowBase;

      /// <summary>
      /// Generic over RowBase, so any row type can be checked. The result comes back as a task, so
      /// a caller must await it before deciding whether to save.
      /// </summary>
      Task<bool> HasRowChanged<T>(T row) where T : RowBase;
      #endregion



      /// <summary>
      /// Gets the Execution Instance level detail object
      /// </summary>
      /// <param name="mobileWorkOrderSeq"></param>
      /// <returns></returns>
      Task<EiDetail> GetExecutionInstanceDetailAsync(long mobileWorkOrderSeq);


      #region Home screen
      /// <summary>
      /// Provides access to the enabled home screen options that can be displayed in the UI. Includes extra items for developers based on the developer mode setting
      /// </summary>
      /// <returns></returns>
      Task<IEnumerable<string>> GetEnabledHomeOptions();
      #endregion
      /// <summary>
      /// Returns an untyped dictionary keyed by parameter name string.
      /// </summary>
      Task<IDictionary<string, object>> GetExecutionInstanceIntegrationParametersAsync(long mobileWorkOrderSeq);
      /// <summary>
      /// A document is addressed by task sequence plus row id.
      /// </summary>
      Task<TaskDocument> GetTaskDocumentAsync(long taskSeq, long rowId);
      /// <summary>
      /// Returns all document classes exposed for upload.
      /// </summary>
      Task<IEnumerable<MobileDocClassRow>> GetUploadMobileDocClass();

      /// <summary>
      /// Looks up one document class by its key string.
      /// </summary>
      Task<MobileDocClassRow> GetDocumentClassAsync(string docClass);

      /// <summary>
      /// Takes no arguments and returns a single document class row.
      /// </summary>
      Task<MobileDocClassRow> GetDefaultDocumentClassAsync();


      /// <summary>
      /// Takes no arguments.
      /// </summary>
      Task<IEnumerable<EdmApplicationRow>> GetEDMApplicationsAsync();
      /// <summary>
      /// Takes the report object as an argument and returns a bool, so the result is reported
      /// through that argument plus the flag.
      /// </summary>
      Task<bool> GetExecutionInstanceReportObject(long executionInstanceSeq, long taskSeq, EiReportObject woReportObject);

      /// <summary>
      /// mobSignatureLineNo is nullable, so the signature line number can be left unset.
      /// </summary>
      Task<MobileTaskSignatureRow> GetMobileTaskSignatureRow(long executionIndexSeq, long taskSeq, MobileTaskSignatureType signatureType, long? mobSignatureLineNo);

      /// <summary>
      /// Line numbers are scoped by execution instance, task and signature type, so each signature
      /// type has its own numbering.
      /// </summary>
      Task<long> GetNextTaskSignatureLineNo(long executionIndexSeq, long taskSeq, MobileTaskSignatureType mobileSignatureType);

      /// <summary>
      /// Returns the next clientWO to use
      /// </summary>
      /// <returns></returns>
      Task<long> GetNextClientWorkOrderSequence();

      /// <summary>
      /// Takes no arguments, so the sequence is not scoped to a work order by its signature.
      /// </summary>
      Task<long> GetNextClientTaskSequence();
      /// <summary>
      /// Takes no arguments, so the material order number is not scoped to a task or work order by
      /// its signature.
      /// </summary>
      Task<long> GetNextMaintMaterialOrderNoAsync();

      /// <summary>
      /// The detail number is scoped by task, work order, material order and line item. All four
      /// must identify the same parent line for the number to be meaningful.
      /// </summary>
      Task<long> GetNextMobileMaterialMaterialLineItemNoDetailAsync(long taskSeq, long woNo, long maintMaterialOrderNo, long lineItemNo);
      /// <summary>
      /// Returns a transport task id for the outgoing line table, separate from the line number
      /// sequence below.
      /// </summary>
      Task<long> GetNextOutgoingTransportTaskLineTransportTaskId();


      /// <summary>
      /// transportTaskId is optional and nullable, so the call can be made without naming a
      /// transport task.
      /// </summary>
      Task<long> GetNextOutgoingTransportTaskLineNo(long? transportTaskId = null);
      /// <summary>
      /// Gets the next taskclocking seq
      /// </summary>
      /// <returns>next task clocking seq</returns>
      Task<long> GetNextTaskClockingSequence();

      /// <summary>
      /// The requisition number is returned as a long. The line item and release numbers for
      /// purchase requests are strings.
      /// </summary>
      Task<long> GetWorkOrderPurchaseRequestRequisitionNo();

      /// <summary>
      /// Gets a list of all pictures attached to a task or all tasks if not set 
      /// </summary>
      /// <param name="taskSeq"></param>
      /// <returns></returns>
      Task<IEnumerable<MobileWorkOrderPictureRow>> GetPictureRowsAsync(long? taskSeq = null);
      /// <summary>
      /// Gets a workorder / task pciture for the specified tasksq
      /// </summary>
      /// <param name="taskSeq"></param>
      /// <returns></returns>
      Task<IEnumerable<WoPicture>> GetTaskPictureAsync(long taskSeq);

      /// <summary>
      /// taskStepSeq is nullable, so the step can be left unset.
      /// </summary>
      Task<IEnumerable<WoPicture>> GetTaskStepPictureAsync(long taskSeq, long? taskStepSeq);
      /// <summary>
      /// Gets count of items based on passed in execution instance action type
      /// </summary>
      /// <param name="action"></param>
      /// <param name="wt"></param>
      /// <returns></returns>
      Task<int?> GetActionMenuCount(ExecutionInstanceActionType action, WorkTask wt);
      /// <summary>
      /// Gets count of items based on passed in execution instance action type
      /// </summary>
      /// <param name="action"></param>
      /// <param name="mobileWorkOrderSeq"></param>
      /// <returns></returns>
      Task<int?> GetActionMenuCount(ExecutionInstanceActionType action, long mobileWorkOrderSeq);
      /// <summary>
      /// Returns a dictionary of counts for a list of execution instance action menu types
      /// </summary>
      /// <param name="actions"></param>
      /// <param name="wt"></param>
      /// <returns></returns>
      Task<IDictionary<ExecutionInstanceActionType, int>> GetEIActionsMenuCounts(IEnumerable<ExecutionInstanceActionType> actions, WorkTask wt);
      #region Item Class

      /// <summary>
      /// Takes no arguments. An overload below takes an item class id.
      /// </summary>
      Task<IEnumerable<ItemClassRow>> GetItemClassAsync();

      #endregion

      /// <summary>
      /// Returns a list of inventory parts for the specified company based on criteria sent in
      /// </summary>
      /// <param name="company"></param>
      /// <param name="requireQuantityOnHand"></param>
      /// <param name="excludeReserved"></param>
      /// <param name="activitySeq"></param>
      /// <returns></returns>
      Task<IEnumerable<InventoryPartRow>> GetInventoryPartsForCompanyAsync(string company, bool requireQuantityOnHand, bool excludeReserved, long? activitySeq);

      /// <summary>
      /// Takes the client task sequence and returns a string, so the server key is not assumed to
      /// be numeric.
      /// </summary>
      Task<string> GetTaskSeqServerKey(long taskSeq);

      /// <summary>
      /// Same as the task key lookup, but for a work order number.
      /// </summary>
      Task<string> GetWoNoServerKey(long woNo);

      /// <summary>
      /// Takes the work task and an item name string.
      /// </summary>
      Task<bool> IsWorkflowActionMandatory(WorkTask wo, string itemName);

      /// <summary>
      /// Is the specified action allowed by the workflow for the specified execution instance and task sequence
      /// </summary>
      /// <param name="executionInstanceSeq">execution instance</param>
      /// <param name="taskSeq">task sequence</param>
      /// <param name="action">action enquired about</param>
      /// <returns>true or false based on workflow acions update</returns>
      Task<bool> IsActionAllowedByWorkflow(long? executionInstanceSeq, long taskSeq, string action);
      /// <summary>
      /// Is the specified action allowed by the workflow for the specified wo
      /// </summary>
      /// <param name="workTask">WorkTask to test</param>
      /// <param name="action">action enquired about</param>
      /// <returns>true or false based on workflow acions update</returns>
      Task<bool> IsActionAllowedByWorkflow(WorkTask workTask, string action);

      /// <summary>
      /// Gets the completed active tasks count for active wo passed in
      /// </summary>
      /// <param name="woNo"></param>
      /// <returns></returns>
      Task<int> GetCompletedActiveTaskStepsCount(long woNo);
      /// <summary>
      /// Gets the workflow configuration that matches the jtTask definition
      /// </summary>
      /// <param name="jtTask"></param>
      /// <returns></returns>
      Task<MobileWorkflowCfgFilterRow> GetMatchingWorkflowConfiguration(JtTaskRow jtTask);
      /// <summary>
      /// Get the detached spares based on the contract and spare id (master object maintoject)
      /// </summary>
      /// <param name="spareId"></param>
      /// <param name="contract"></param>
      /// <returns></returns>
      Task<IEnumerable<DetachedSparePart>> GetDetachedSpareParts(string spareId, string contract);

      /// <summary>
      /// Gets a list of pool tasks
      /// </summary>
      /// <returns></returns>
      Task<IEnumerable<PoolTask>> GetPoolTasks();

      /// <summary>
      /// A pool task is addressed by work order number plus task sequence.
      /// </summary>
      Task<PoolTask> GetPoolTask(long woNo, long taskSeq);




      #region mobileWorkOrder

      /// <summary>
      /// This overload takes one execution instance sequence. The other takes a task sequence and a
      /// work order number.
      /// </summary>
      Task<MobileWorkOrderRow> GetMobileWorkOrder(long mobileWorkOrderSeq);

      /// <summary>
      /// The argument order is task sequence then work order number. Both overloads take long
      /// arguments, so the count and order of arguments decide which one is called.
      /// </summary>
      Task<MobileWorkOrderRow> GetMobileWorkOrder(long taskSeq, long woNo);
      #endregion

      #region position
      /// <summary>
      /// Gets a list of position addresses
      /// </summary>
      /// <returns></returns>
      Task<IEnumerable<LocationPartyAddressRow>> GetPositionAddressesAsync();

      #endregion

      #region resource
      /// <summary>
      /// Returns a nullable sequence, so an employee may have no resource sequence.
      /// </summary>
      Task<long?> GetEmployeeResourceSeq(string employeeNo, string company, string contract);

      #endregion
      #region resourceGroup

      /// <summary>
      /// Gets a list of resource groups for user and timetype
      /// </summary>
      /// <param name="userId"></param>
      /// <param name="timeTypeId"></param>
      /// <param name="company"></param>
      /// <param name="contract"></param>
      /// <returns></returns>
      Task<IEnumerable<MobileResourceGroupRow>> GetResourceGroupsAsync(string userId, string timeTypeId, string company, string contract);

      /// <summary>
      /// Gets the resource group for the specified employee, company contract and time type
      /// </summary>
      /// <param name="employeeNo"></param>
      /// <param name="timeTypeId"></param>
      /// <param name="company"></param>
      /// <param name="contract"></param>
      /// <param name="getDefaultTravelType"></param>
      /// <param name="IsPrimaryParentResource"></param>
      /// <returns></returns>
      Task<MobileResourceGroupRow> GetResourceGroupAsync(string employeeNo, string timeTypeId, string company, string contract, bool getDefaultTravelType, bool IsPrimaryParentResource);

      #endregion

      #region TaskStep

      /// <summary>
      /// The parameter is named taskStep but is passed as the task key.
      /// </summary>
      Task<bool> HasTaskStepsForTaskAsync(long taskStep);
      #endregion
      #region TaskSummary

      /// <summary>
      /// Does this task have parent returns for sas
      /// </summary>
      /// <param name="taskSeq"></param>
      /// <returns></returns>
      Task<bool> WorkTaskHasReturnsAsync(long taskSeq);
      /// <summary>
      /// Does this workorder have any eform answers
      /// </summary>
      /// <param name="executionInstanceSeq"></param>
      /// <returns></returns>
      Task<bool> WorkTaskHasEFormAnswersAsync(long executionInstanceSeq);
      /// <summary>
      /// Do we have expenses for this task
      /// </summary>
      /// <param name="taskSeq"></param>
      /// <returns></returns>
      Task<bool> WorkTaskHasExpensesAsync(long taskSeq);
      /// <summary>
      /// Do we have materials for this task
      /// </summary>
      /// <param name="taskSeq"></param>
      /// <returns></returns>
      Task<bool> WorkTaskHasMaterialsAsync(long taskSeq);
      /// <summary>
      /// Do we have pictures for this task
      /// </summary>
      /// <param name="taskSeq"></param>
      /// <returns></returns>
      Task<bool> WorkTaskHasPicturesAsync(long taskSeq);
      /// <summary>
      /// Do we have documents for this task
      /// </summary>
      /// <param name="taskSeq"></param>
      /// <returns></returns>
      Task<bool> WorkTaskHasDocumentsAsync(long taskSeq);
      /// <summary>
      /// Do we have timings for this task
      /// </summary>
      /// <param name="taskSeq"></param>
      /// <param name="executionInstanceSeq"></param>
      /// <returns></returns>
      Task<bool> WorkTaskHasTimingsAsync(long taskSeq, long executionInstanceSeq);
      /// <summary>
      /// Do we have clokings for this task
      /// </summary>
      /// <param name="taskSeq"></param>
      /// <param name="executionInstanceSeq"></param>
      /// <returns></returns>
      Task<bool> WorkTaskHasClockingsAsync(long taskSeq, long executionInstanceSeq);
      /// <summary>
      /// Is vist chain satisfied
      /// </summary>
      /// <param name="wt"></param>
      /// <returns></returns>
      Task<bool> IsVisitChainSatisfied(WorkTask wt);
      /// <summary>
      /// Is vist chain satisfied
      /// </summary>
      /// <param name="resourceActivitySeq"></param>
      /// <param name="visitId"></param>
      /// <returns></returns>
      Task<bool> IsVisitChainSatisfied(double resourceActivitySeq, long visitId);

      #endregion

      /// <summary>
      /// Can the ei be aborted. This depends on the configId and statement 
      /// </summary>
      /// <param name="taskSeq"></param>
      /// <param name="executionInstanceSeq"></param>
      /// <returns></returns>
      Task<bool> CanAbortReject(long taskSeq, long executionInstanceSeq);
      /// <summary>
      /// Gets itemclassrow for the itemclassid specified
      /// </summary>
      /// <param name="itemClassId"></param>
      /// <returns></returns>
      Task<ItemClassRow> GetItemClassAsync(string itemClassId);
      /// <summary>
      /// Returns the maintenance perf action row for the specified action
      /// </summary>
      /// <param name="performedActionId"></param>
      /// <returns></returns>
      Task<MaintenancePerfActionRow> GetMaintenancePerfActionAsync(string performedActionId);
      /// <summary>
      /// Returns the itemclassfunctionrow for the itemclassid and functionid specified
      /// </summary>
      /// <param name="itemClassId"></param>
      /// <param name="functionId"></param>
      /// <returns></returns>
      Task<ItemClassFunctionRow> GetItemClassFunctionAsync(string itemClassId, string functionId);

      /// <summary>
      /// Takes only a site string. The user is not passed, so the check uses the current context.
      /// </summary>
      Task<bool> UserHasAccessToObjectSiteAsync(string actualOjectSite);

      /// <summary>
      /// Gets a pool task based on the mobile work order seq and task seq passed in. If either is null null is returned because that designates
      /// we are in create new survey mode. It apporaches it like this because pool tasks are:
      /// 1. always associated with a WO
      /// 2. always associated with a task
      /// </summary>
      /// <param name="mobileWorkOrderSeq"></param>
      /// <param name="taskSeq"></param>
      /// <returns></returns>
      Task<PoolTask> GetPoolTaskForSurvey(long? mobileWorkOrderSeq, long? taskSeq);

      /// <summary>
      /// Takes only the client key, with no table or entity name, so the check is not scoped to a
      /// row type by its signature.
      /// </summary>
      Task<bool> IsServerKeyPresent(long clientKey);
   }
}
