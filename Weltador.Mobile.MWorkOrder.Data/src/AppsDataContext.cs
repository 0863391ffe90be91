/*
 * Acts as the app's local data context: each table property returns the GetTable result for one
 * row model, and the remaining methods build named parameter dictionaries for PerformOnSubmit, run
 * lookups over those tables and hand out keys for rows created on the device. Locally created rows
 * get negative keys, each one step below the lowest value already stored, so they stay apart from
 * positive keys. Starting initialization clears four of the locally duplicated tables before the
 * base initialization runs. When client keys are registered, mappings for mobile material and
 * purchase requisition lines also produce a mapping for their parent table, and then the whole
 * incoming set goes to the base.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using WelriVio.Data;
using WelriVio.Data.Transitions;
 
using WelriVio.Database;
using WelriVio.Framework;
using WelriVio.Framework.Parameters;
using WelriVio.Framework.Profiles;
using WelriVio.Framework.Security;
using WelriVio.Utility;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Logger = WelriVio.Utility.Logger;

namespace Weltador.Mobile.MWorkOrder.Data {
	public partial class AppsDataContext : DataContext {
		public AppsDataContext(DbInternal db)
		    : base(db) {
		    
		}

		public const string ProtocolVersion = "4.10";
		public const int ProtocolClientRevision = 0;

		#region Tables

		/// <summary>
		/// Every table accessor follows this pattern: it returns GetTable for its row type and
		/// keeps no field of its own, so adding a table means adding a row model and one property
		/// shaped like this one.
		/// </summary>
		public Table<ActiveSeparateTaskStepRow> ActiveSeparateTaskSteps {
			get {
				return GetTable<ActiveSeparateTaskStepRow>();
			}
		}

		public Table<ActiveWorkOrderRow> ActiveWorkOrders {
			get {
			    
				return GetTable<ActiveWorkOrderRow>();
			}
		}

		public Table<CancelTaskCauseRow> CancelTaskCauses {
			get {
			    
				return GetTable<CancelTaskCauseRow>();
			}
		}

		public Table<CancelWorkOrderCauseRow> CancelWorkOrderCauses {
			get {
			    
				return GetTable<CancelWorkOrderCauseRow>();
			}
		}

		public Table<CauseRow> Causes {
			get {
			    
				return GetTable<CauseRow>();
			}
		}

		public Table<ConditionCodeRow> ConditionCodes {
			get {
			    
				return GetTable<ConditionCodeRow>();
			}
		}

		public Table<CorrectiveActionRow> CorrectiveActions {
			get {
			    
				return GetTable<CorrectiveActionRow>();
			}
		}

		public Table<CustomerRow> Customers {
			get {
			    
				return GetTable<CustomerRow>();
			}
		}

		public Table<CustomerInfoAddressRow> CustomerInfoAddresses {
			get {
			    
				return GetTable<CustomerInfoAddressRow>();
			}
		}

		public Table<EdmApplicationRow> EdmApplications {
			get {
			    
				return GetTable<EdmApplicationRow>();
			}
		}

		public Table<EdmFileRow> EdmFiles {
			get {
			    
				return GetTable<EdmFileRow>();
			}
		}

		public Table<EquipmentCriticalityRow> EquipmentCriticalities {
			get {
			    
				return GetTable<EquipmentCriticalityRow>();
			}
		}

		public Table<EquipmentObjectRow> EquipmentObjects {
			get {
			    
				return GetTable<EquipmentObjectRow>();
			}
		}

		public Table<EquipmentObjectParamRow> EquipmentObjectParams {
			get {
			    
				return GetTable<EquipmentObjectParamRow>();
			}
		}

		public Table<EquipmentObjectPartyRow> EquipmentObjectParties {
			get {
			    
				return GetTable<EquipmentObjectPartyRow>();
			}
		}

		public Table<EquipmentObjectSpareRow> EquipmentObjectSpares {
			get {
			    
				return GetTable<EquipmentObjectSpareRow>();
			}
		}

		public Table<EquipmentObjectTestPntRow> EquipmentObjectTestPnts {
			get {
			    
				return GetTable<EquipmentObjectTestPntRow>();
			}
		}

		public Table<EquipmentObjectTypeRow> EquipmentObjectTypes {
			get {
			    
				return GetTable<EquipmentObjectTypeRow>();
			}
		}

		public Table<ErrorAnalysisRow> ErrorAnalyses {
			get {
				return GetTable<ErrorAnalysisRow>();
			}
		}

		public Table<FaultTypeRow> FaultTypes {
			get {
			    
				return GetTable<FaultTypeRow>();
			}
		}

		public Table<InventoryInTransitRow> InventoryInTransits {
			get {
			    
				return GetTable<InventoryInTransitRow>();
			}
		}

		public Table<InventoryLocationRow> InventoryLocations {
			get {
			    
				return GetTable<InventoryLocationRow>();
			}
		}

		public Table<InventoryPartRow> InventoryParts {
			get {
			    
				return GetTable<InventoryPartRow>();
			}
		}

		public Table<IncompletionCauseRow> IncompletionCauses {
			get {
			    
				return GetTable<IncompletionCauseRow>();
			}
		}

		public Table<ItemClassRow> ItemClasses {
			get {
			    
				return GetTable<ItemClassRow>();
			}
		}

		public Table<ItemClassFunctionRow> ItemClassFunctions {
			get {
			    
				return GetTable<ItemClassFunctionRow>();
			}
		}

		public Table<JtCostCategoryRow> JtCostCategories {
			get {
			    
				return GetTable<JtCostCategoryRow>();
			}
		}

		public Table<JtExecutionInstanceRow> JtExecutionInstances {
			get {
			    
				return GetTable<JtExecutionInstanceRow>();
			}
		}

		public Table<JtIncompletionCauseRow> JtIncompletionCauses {
			get {
			    
				return GetTable<JtIncompletionCauseRow>();
			}
		}

		public Table<JtTaskRow> JtTasks {
			get {
			    
				return GetTable<JtTaskRow>();
			}
		}

		public Table<JtTaskAdditionalDataRow> JtTaskAdditionalData {
			get {
			    
				return GetTable<JtTaskAdditionalDataRow>();
			}
		}

		public Table<JtTaskAddressRow> JtTaskAddresses {
			get {
			    
				return GetTable<JtTaskAddressRow>();
			}
		}

		public Table<JtTaskCostLineRow> JtTaskCostLines {
			get {
			    
				return GetTable<JtTaskCostLineRow>();
			}
		}

		public Table<JtTaskResourceRow> JtTaskResources {
			get {
			    
				return GetTable<JtTaskResourceRow>();
			}
		}

		public Table<JtTaskStepRow> JtTaskSteps {
			get {
			    
				return GetTable<JtTaskStepRow>();
			}
		}

		public Table<LanguageDescriptionRow> LanguageDescriptions {
			get {
			    
				return GetTable<LanguageDescriptionRow>();
			}
		}

		public Table<LocationPartyAddressRow> LocationPartyAddresses {
			get {
			    
				return GetTable<LocationPartyAddressRow>();
			}
		}

		public Table<MaintEmployeeRow> MaintEmployees {
			get {
			    
				return GetTable<MaintEmployeeRow>();
			}
		}

		public Table<MaintenanceCauseCodeRow> MaintenanceCauseCodes {
			get {
			    
				return GetTable<MaintenanceCauseCodeRow>();
			}
		}

		public Table<MaintenanceOrganizationRow> MaintenanceOrganizations {
			get {
			    
				return GetTable<MaintenanceOrganizationRow>();
			}
		}

		public Table<MaintenancePerfActionRow> MaintenancePerfActions {
			get {
			    
				return GetTable<MaintenancePerfActionRow>();
			}
		}

		public Table<MaintenancePriorityRow> MaintenancePriorities {
			get {
			    
				return GetTable<MaintenancePriorityRow>();
			}
		}

		public Table<MaintMaterialAllocationRow> MaintMaterialAllocations {
			get {
			    
				return GetTable<MaintMaterialAllocationRow>();
			}
		}

		public Table<MaintMaterialRequisitionRow> MaintMaterialRequisitions {
			get {
				return GetTable<MaintMaterialRequisitionRow>();
			}
		}

		public Table<MaintMaterialReqLineRow> MaintMaterialReqLines {
			get {
			    
				return GetTable<MaintMaterialReqLineRow>();
			}
		}

		public Table<MaintPersonEmployeeRow> MaintPersonEmployees {
			get {
			    
				return GetTable<MaintPersonEmployeeRow>();
			}
		}

		public Table<MeasurementParameterRow> MeasurementParameters {
			get {
			    
				return GetTable<MeasurementParameterRow>();
			}
		}

		public Table<MobileDocClassRow> MobileDocClasses {
			get {
			    
				return GetTable<MobileDocClassRow>();
			}
		}

		public Table<MobileDocumentRevisionRow> MobileDocumentRevisions {
			get {
			    
				return GetTable<MobileDocumentRevisionRow>();
			}
		}

		public Table<MobileEquipSpareStructureRow> MobileEquipSpareStructures {
			get {
			    
				return GetTable<MobileEquipSpareStructureRow>();
			}
		}

		public Table<MobileHomeConfTypeOptionsRow> MobileHomeConfTypeOptions {
			get {
			    
				return GetTable<MobileHomeConfTypeOptionsRow>();
			}
		}

		public Table<MobileIntegrationRow> MobileIntegrations {
			get {
			    
				return GetTable<MobileIntegrationRow>();
			}
		}

		public Table<MobileInvPartOfflineMoveRow> MobileInvPartOfflineMoves {
			get {
			    
				return GetTable<MobileInvPartOfflineMoveRow>();
			}
		}

		public Table<MobileMaterialLocationRow> MobileMaterialLocations {
			get {
			    
				return GetTable<MobileMaterialLocationRow>();
			}
		}

		public Table<MobileMaterialReqLineRow> MobileMaterialReqLines {
			get {
			    
				return GetTable<MobileMaterialReqLineRow>();
			}
		}

		public Table<MobileObjectEiRow> MobileObjectEis {
			get {
			    
				return GetTable<MobileObjectEiRow>();
			}
		}

		public Table<MobileObjectMeasurementRow> MobileObjectMeasurements {
			get {
			    
				return GetTable<MobileObjectMeasurementRow>();
			}
		}

		public Table<MobilePurchReqLineRow> MobilePurchReqLines {
			get {
			    
				return GetTable<MobilePurchReqLineRow>();
			}
		}

		public Table<MobileResourceGroupRow> MobileResourceGroups {
			get {
			    
				return GetTable<MobileResourceGroupRow>();
			}
		}

		public Table<MobileTaskClockingRow> MobileTaskClockings {
			get {
			    
				return GetTable<MobileTaskClockingRow>();
			}
		}

		public Table<MobileTaskExpensesRow> MobileTaskExpenses {
			get {
			    
				return GetTable<MobileTaskExpensesRow>();
			}
		}

		public Table<MobileTaskSignatureRow> MobileTaskSignatures {
			get {
			    
				return GetTable<MobileTaskSignatureRow>();
			}
		}

		public Table<MobileTaskTimeRow> MobileTaskTimes {
			get {
			    
				return GetTable<MobileTaskTimeRow>();
			}
		}

		public Table<MobileTimeTypeRow> MobileTimeTypes {
			get {
			    
				return GetTable<MobileTimeTypeRow>();
			}
		}

		public Table<MobileTimeTypeRoleRow> MobileTimeTypeRoles {
			get {
			    
				return GetTable<MobileTimeTypeRoleRow>();
			}
		}

		public Table<MobileUserAllowedOrgSiteRow> MobileUserAllowedOrgSites {
			get {
			    
				return GetTable<MobileUserAllowedOrgSiteRow>();
			}
		}

		public Table<MobileUserAllowedSiteRow> MobileUserAllowedSites {
			get {
			    
				return GetTable<MobileUserAllowedSiteRow>();
			}
		}

		public Table<MobileWoReserveTransportTaskRow> MobileWoReserveTransportTasks {
			get {
			    
				return GetTable<MobileWoReserveTransportTaskRow>();
			}
		}

		public Table<MobileWorkflowCfgActionRow> MobileWorkflowCfgActions {
			get {
			    
				return GetTable<MobileWorkflowCfgActionRow>();
			}
		}

		public Table<MobileWorkflowCfgFilterRow> MobileWorkflowCfgFilters {
			get {
			    
				return GetTable<MobileWorkflowCfgFilterRow>();
			}
		}

		public Table<MobileWorkflowOrgSiteRow> MobileWorkflowOrgSites {
			get {
			    
				return GetTable<MobileWorkflowOrgSiteRow>();
			}
		}

		public Table<MobileWorkOrderRow> MobileWorkOrders {
			get {
			    
				return GetTable<MobileWorkOrderRow>();
			}
		}

		public Table<MobileWorkOrderEiRow> MobileWorkOrderEis {
			get {
			    
				return GetTable<MobileWorkOrderEiRow>();
			}
		}

		public Table<MobileWorkOrderPictureRow> MobileWorkOrderPictures {
			get {
			    
				return GetTable<MobileWorkOrderPictureRow>();
			}
		}

		public Table<MobileWorkOrderReturnsRow> MobileWorkOrderReturns {
			get {
			    
				return GetTable<MobileWorkOrderReturnsRow>();
			}
		}

		public Table<MobileWoSignatureRow> MobileWoSignatures {
			get {
			    
				return GetTable<MobileWoSignatureRow>();
			}
		}

		public Table<MobileWoSurveyAnswerRow> MobileWoSurveyAnswers {
			get {
			    
				return GetTable<MobileWoSurveyAnswerRow>();
			}
		}

		public Table<MtgSubMenuDispositionRow> MtgSubMenuDispositions {
			get {
				return GetTable<MtgSubMenuDispositionRow>();
			}
		}

		public Table<ObjConnectLuTransformRow> ObjConnectLuTransforms {
			get {
			    
				return GetTable<ObjConnectLuTransformRow>();
			}
		}

		public Table<OnHoldCauseRow> OnHoldCauses {
			get {
			    
				return GetTable<OnHoldCauseRow>();
			}
		}

		public Table<OnHoldReasonRow> OnHoldReasons {
			get {
			    
				return GetTable<OnHoldReasonRow>();
			}
		}

		public Table<OutgoingTransportTaskLineRow> OutgoingTransportTaskLines {
			get {
			    
				return GetTable<OutgoingTransportTaskLineRow>();
			}
		}

		public Table<PartSerialCatalogRow> PartSerialCatalogs {
			get {
			    
				return GetTable<PartSerialCatalogRow>();
			}
		}

		public Table<PlannedIncomingTransportTaskLineRow> PlannedIncomingTransportTaskLines {
			get {
			    
				return GetTable<PlannedIncomingTransportTaskLineRow>();
			}
		}

		public Table<PmActionRow> PmActions {
			get {
			    
				return GetTable<PmActionRow>();
			}
		}

		public Table<PurchaseOrderLineRow> PurchaseOrderLines {
			get {
			    
				return GetTable<PurchaseOrderLineRow>();
			}
		}

		public Table<PurchasePartRow> PurchaseParts {
			get {
			    
				return GetTable<PurchasePartRow>();
			}
		}

		public Table<PurchaseReqLineRow> PurchaseReqLines {
			get {
			    
				return GetTable<PurchaseReqLineRow>();
			}
		}

		public Table<PurchaseRequisitionRow> PurchaseRequisitions {
			get {
			    
				return GetTable<PurchaseRequisitionRow>();
			}
		}

		public Table<ReceiveSerialRow> ReceiveSerials {
			get {
			    
				return GetTable<ReceiveSerialRow>();
			}
		}

		public Table<ScServiceContractRow> ScServiceContracts {
			get {
			    
				return GetTable<ScServiceContractRow>();
			}
		}

		public Table<SurveyRow> Surveys {
			get {
			    
				return GetTable<SurveyRow>();
			}
		}

		public Table<SurveyAlternativeRow> SurveyAlternatives {
			get {
			    
				return GetTable<SurveyAlternativeRow>();
			}
		}

		public Table<SurveyAltItemRow> SurveyAltItems {
			get {
			    
				return GetTable<SurveyAltItemRow>();
			}
		}

		public Table<SurveyAnswerRow> SurveyAnswers {
			get {
			    
				return GetTable<SurveyAnswerRow>();
			}
		}

		public Table<SurveyInputMaskRow> SurveyInputMasks {
			get {
			    
				return GetTable<SurveyInputMaskRow>();
			}
		}

		public Table<SurveyMobileDetailsRow> SurveyMobileDetails {
			get {
			    
				return GetTable<SurveyMobileDetailsRow>();
			}
		}

		public Table<SurveyQuestionRow> SurveyQuestions {
			get {
			    
				return GetTable<SurveyQuestionRow>();
			}
		}

		public Table<SymptomRow> Symptoms {
			get {
			    
				return GetTable<SymptomRow>();
			}
		}

		public Table<TaskTemplateRow> TaskTemplates {
			get {
			    
				return GetTable<TaskTemplateRow>();
			}
		}

		public Table<TaskTemplateResourceRow> TaskTemplateResources {
			get {
			    
				return GetTable<TaskTemplateResourceRow>();
			}
		}

		public Table<TaskTemplateRoleRow> TaskTemplateRoles {
			get {
			    
				return GetTable<TaskTemplateRoleRow>();
			}
		}

		public Table<TaskTemplateSiteRow> TaskTemplateSites {
			get {
			    
				return GetTable<TaskTemplateSiteRow>();
			}
		}

		public Table<TaskTemplateSpareRow> TaskTemplateSpares {
			get {
			    
				return GetTable<TaskTemplateSpareRow>();
			}
		}

		public Table<TaskTempResourceCatalogRow> TaskTempResourceCatalogs {
			get {
			    
				return GetTable<TaskTempResourceCatalogRow>();
			}
		}

		public Table<TaskTempRoleSiteInfoRow> TaskTempRoleSiteInfos {
			get {
			    
				return GetTable<TaskTempRoleSiteInfoRow>();
			}
		}

		public Table<TaskTempSpareSiteInfoRow> TaskTempSpareSiteInfos {
			get {
			    
				return GetTable<TaskTempSpareSiteInfoRow>();
			}
		}

		public Table<TechnicalAttribStdRow> TechnicalAttribStds {
			get {
			    
				return GetTable<TechnicalAttribStdRow>();
			}
		}

		public Table<TechnicalAttribTextRow> TechnicalAttribTexts {
			get {
			    
				return GetTable<TechnicalAttribTextRow>();
			}
		}

		public Table<TechnicalClassRow> TechnicalClasses {
			get {
			    
				return GetTable<TechnicalClassRow>();
			}
		}

		public Table<TechnicalObjectReferenceRow> TechnicalObjectReferences {
			get {
			    
				return GetTable<TechnicalObjectReferenceRow>();
			}
		}

		public Table<TechnicalSpecAlphanumRow> TechnicalSpecAlphanums {
			get {
			    
				return GetTable<TechnicalSpecAlphanumRow>();
			}
		}

		public Table<TechnicalSpecNumericRow> TechnicalSpecNumerics {
			get {
			    
				return GetTable<TechnicalSpecNumericRow>();
			}
		}

		public Table<TypeDesignationRow> TypeDesignations {
			get {
			    
				return GetTable<TypeDesignationRow>();
			}
		}

		public Table<UserWarehouseConnectionRow> UserWarehouseConnections {
			get {
			    
				return GetTable<UserWarehouseConnectionRow>();
			}
		}

		public Table<WorkOrderClassCodeRow> WorkOrderClassCodes {
			get {
			    
				return GetTable<WorkOrderClassCodeRow>();
			}
		}

		public Table<WorkOrderConnectionRow> WorkOrderConnections {
			get {
			    
				return GetTable<WorkOrderConnectionRow>();
			}
		}

		public Table<WorkOrderDiscCodeRow> WorkOrderDiscCodes {
			get {
			    
				return GetTable<WorkOrderDiscCodeRow>();
			}
		}

		public Table<WorkOrderJournalRow> WorkOrderJournals {
			get {
			    
				return GetTable<WorkOrderJournalRow>();
			}
		}

		public Table<WorkOrderSymptCodeRow> WorkOrderSymptCodes {
			get {
			    
				return GetTable<WorkOrderSymptCodeRow>();
			}
		}

		public Table<WorkOrderTypeCodeRow> WorkOrderTypeCodes {
			get {
			    
				return GetTable<WorkOrderTypeCodeRow>();
			}
		}

		public Table<WorkTypeRow> WorkTypes {
			get {
			    
				return GetTable<WorkTypeRow>();
			}
		}

        #region Local duplication of ViewData COs
        
		/// <summary>
		/// Of these five tables, OnInitializeStarted clears the roaming profile, parameter,
		/// security and user-info tables before base initialization; LocalProfileValue is not among
		/// the tables it clears.
		/// </summary>
		public Table<LocalProfileValue> LocalProfileValues {
			get {
			    
				return GetTable<LocalProfileValue>();
			}
		}
		public Table<RoamingProfileValue> RoamingProfileValues {
			get {
			    
				return GetTable<RoamingProfileValue>();
			}
		}
		public Table<AppParameter> MobileAppParams {
			get {
			    
				return GetTable<AppParameter>();
			}
		}
		public Table<ClientSecurity> MobileSecurities {
			get {
			    
				return GetTable<ClientSecurity>();
			}
		}
		public Table<AppUserInfo> UserInfos {
			get {
			    
				return GetTable<AppUserInfo>();
			}
		}
        

        #endregion

		#endregion

		#region Common Actions

        /// <summary>
        /// Sends one journal entry under the name "AddJournalEntry"; device, work order, task,
        /// execution instance, user and timestamp are all passed as parameters.
        /// </summary>
        public void PerformSaveAddJournalEntry(
            int deviceId,
            long woNo,
            long taskSeq,
            long? executionInstanceSeq,
            string userId, 
            DateTime at) {
            var parameters = new Dictionary<string, object> {
                {"device_id", deviceId},
                {"wo_no", woNo},
                {"task_seq", taskSeq}
            };

            // A missing execution instance is sent as 0 instead of null, so "ei_seq" is present in
            // every submission; for example, null becomes 0, while 5 is sent as 5.
            if (executionInstanceSeq.HasValue)
                parameters["ei_seq"] = executionInstanceSeq;
            else
                parameters["ei_seq"] = 0;

            parameters["user_id"] = userId;
            parameters["date_time_stamp"] = at;

            PerformOnSubmit("AddJournalEntry", parameters);
        }

        /// <summary>
        /// Stamps the reading with local DateTime.Now and forwards it to the overload that takes a
        /// timestamp.
        /// </summary>
        public void PerformSaveMobileDeviceLocation(double lat, double lng, string info) {
            PerformSaveMobileDeviceLocation(DateTime.Now, lat, lng, info);
        }

        /// <summary>
        /// Passes only the technical spec number; what the state change does is left to the
        /// "ChangeTechObjectRefState" handling.
        /// </summary>
        public void PerformToggleTechnicalDataApprove(long techSpecNo) {
            var parameters = new Dictionary<string, object> {
                {"technical_spec_no", techSpecNo}
            };
            PerformOnSubmit("ChangeTechObjectRefState", parameters);
        }

        /// <summary>
		/// Saves a MobileDeviceLocation
		/// </summary>
		/// <param name="at">The datetime marking when this location was read</param>
		/// <param name="lat">Latitude</param>
		/// <param name="lng">Longitude</param>
		/// <param name="info">location info</param>
		public void PerformSaveMobileDeviceLocation(DateTime at, double lat, double lng, string info) {
            // The time zone descriptor is read when this method runs, not derived from the at
            // argument, so a reading taken earlier is sent with the zone in effect at the time of
            // the call.
            var parameters = new Dictionary<string, object>() {
                {"read_date", at},
                {"latitude", lat },
                {"longitude", lng },
                {"info", info},
                {"time_zone", Utils.GetTimeZoneDescriptor()}
            };

            PerformOnSubmit("MobileDeviceLocation", parameters);
        }       
       
       /// <summary>
       /// With a serial row, release, location, lot batch, condition and serial number come from
       /// that row and the quantity is forced to 1; without one, all of them come from the order
       /// line. Order number, line number, engineering change level and part number always come
       /// from the order line.
       /// </summary>
       public void PerformReceivePurchaseOrderLine(PurchaseOrderLineRow poReceipt, double qtyToReceive, ReceiveSerialRow serial) {

			var parameters = new Dictionary<string, object> {
				{"order_no", poReceipt.OrderNo},
				{"line_no", poReceipt.LineNo},
				{"release_no", serial == null ? poReceipt.ReleaseNo : serial.ReleaseNo},
				{"location_no", serial == null ? poReceipt.LocationNo : serial.LocationNo},
			};

			var lotBatchNo = serial == null ? poReceipt.LotBatchNo : serial.LotBatchNo;
			// Lot batch and condition code are added only when they are non-empty, so an empty
			// value leaves the key out entirely instead of sending an empty string.
			if (!String.IsNullOrEmpty(lotBatchNo))
				parameters["lot_batch_no"] = lotBatchNo;

			// Because ?? binds tighter than ?:, "*" is used only when there is no serial row and
			// the order line's SerialNo is null; a serial row's SerialNo is passed as it is, even
			// when null.
			parameters["serial_no"] = serial != null ? serial.SerialNo : poReceipt.SerialNo ?? "*";
			parameters["eng_chg_level"] = poReceipt.EngChgLevel;
			parameters["part_no"] = poReceipt.PartNo;

			var conditionCode = serial == null ? poReceipt.ConditionCode : serial.ConditionCode;
			if (!String.IsNullOrEmpty(conditionCode))
				parameters["condition_code"] = conditionCode;

			// The conditional mixes int and double, so both branches give a double: a serial
			// receipt sends 1.0 and ignores qtyToReceive, while qtyToReceive 3.5 without a serial
			// sends 3.5.
			parameters["qty_to_receive"] = serial != null ? 1 : qtyToReceive;
			// The flag goes out as the strings "TRUE" or "FALSE", not as a boolean; any AddrFlag
			// other than Yes gives "FALSE".
			parameters["issue_material"] = (poReceipt.AddrFlag == GenYesNo.Yes) ? "TRUE" : "FALSE";

			PerformOnSubmit("PurchaseOrderReceipts", parameters);
		}
		#endregion

        /// <summary>
        /// The four tables are cleared on the same command before base.OnInitializeStarted runs, so
        /// the base starts with them empty.
        /// </summary>
        protected override void OnInitializeStarted(DbCommand command) {
            ClearTable<RoamingProfileValue>(command);
            ClearTable<AppParameter>(command);
            ClearTable<ClientSecurity>(command);
            ClearTable<AppUserInfo>(command);

            base.OnInitializeStarted(command);
        }

		/// <summary>
		/// Returns a deferred query; the filter runs each time the result is enumerated.
		/// </summary>
		public IQueryable<MobileWorkOrderRow> GetAllocatedWorkOrders() {
			return MobileWorkOrders.Where(awo => awo.AssignmentType == MobileAssignmentType.Allocated);
		}

		#region Work task queries
		public WorkTask GetWorkTask(long mobileWorkOrderSeq, string userId) {
			return GetWorkTaskBaseInner(mobileWorkOrderSeq, userId);
		}

		public IEnumerable<WorkTask> GetWorkTasks(string userId, IEnumerable<long> filteredEIRowIds = null) {
			return GetWorkTasksBaseInner(userId, filteredEIRowIds);
		}

		/// <summary>
		/// A null work order number returns null without querying; otherwise it returns the first
		/// row with the same work order and task that has the PoolKeep assignment type, or null.
		/// </summary>
		public MobileWorkOrderRow GetOriginatingPoolKeepMobileWorkOrder(long? woNo, long taskSeq) {
			if (woNo == null)
				return null;
			return MobileWorkOrders.FirstOrDefault(x => x.WoNo == woNo && x.TaskSeq == taskSeq
				&& x.AssignmentType == MobileAssignmentType.PoolKeep);
		}

		/// <summary>
		/// Returns null when the task has no execution instance with that sequence.
		/// </summary>
		public JtExecutionInstanceRow GetExecutionInstanceRow(long taskSeq, long executionInstanceSeq) {
			return JtExecutionInstances.FirstOrDefault(x => x.TaskSeq == taskSeq && x.ExecutionInstanceSeq == executionInstanceSeq);
		}

		public JtTaskRow GetTask(long taskSeq) {
			return JtTasks.FirstOrDefault(x => x.TaskSeq == taskSeq);
		}

		/// <summary>
		/// The task sequence arrives as a double and is compared with the stored TaskSeq; steps
		/// come back in TaskStepSeq order.
		/// </summary>
		public IEnumerable<JtTaskStepRow> GetTaskStepRows(double taskSeq) {
			return JtTaskSteps.Where(a => a.TaskSeq == taskSeq).OrderBy(a => a.TaskStepSeq);
		}



		#endregion

		/// <summary>
		/// Reports whether the stored copy of a row differs from the in-memory instance. The row is
		/// cloned and SelectRow is called on the clone inside a provider command; the values of the
		/// clone are then compared with those of the original, one data member at a time.
		/// </summary>
		public bool HasRowChanged<T>(T row) where T : RowBase {
			return this.Provider.CommandF(command => {
				var tableAccess = DbRowHandler<T>.Create(command, Model, Builder);
				var table = Model.GetTable(typeof(T));

				var source = (T)table.CloneRow(row);

				// When SelectRow returns false, the row counts as changed, so a row missing from
				// storage reports true.
				if (!tableAccess.SelectRow(source)) {
					return true;
				}

				foreach (var dataMember in table.DataMembers) {
					var value1 = dataMember.GetValue(row);
					var value2 = dataMember.GetValue(source);
					// The comparison uses object.Equals on boxed values, so the first member whose
					// values differ returns true; for example, a boxed int 1 and a boxed long 1
					// count as different.
					if (!Equals(value1, value2)) {
						return true;
					}
				}

				return false;
			});
		}

		/// <summary>
		/// Takes the lowest LineItemNo among the task's material lines and steps one below it while
		/// it is zero or negative. For example, lowest -3 gives -4 and lowest 0 gives -1, while a
		/// lowest of 5 or no lines at all gives -1.
		/// </summary>
		public long GetNextMobileMaterialLineItemNo(long taskSeq) {
			var entity = MobileMaterialReqLines.Where(x => x.TaskSeq == taskSeq).OrderBy(x => x.LineItemNo).FirstOrDefault();
			if (entity != null) {
				return entity.LineItemNo <= 0 ? entity.LineItemNo - 1 : -1;
			}
			return -1;
		}

		/// <summary>
		/// Same rule as the line-item helper, but over MaintMaterialOrderNo across the whole table,
		/// not per task: lowest -2 gives -3, and a positive lowest or an empty table gives -1.
		/// </summary>
		internal long GetNextMaintMaterialOrderNoAsync() {
			var entity = MobileMaterialReqLines.OrderBy(x => x.MaintMaterialOrderNo).FirstOrDefault();
			if (entity != null) {
				return entity.MaintMaterialOrderNo <= 0 ? entity.MaintMaterialOrderNo - 1 : -1;
			}
			return -1;
		}

		/// <summary>
		/// Narrows to one material order line by task, work order, order number and line item, then
		/// applies the same rule to LineItemNoDetail; for example, details 0 and -1 give -2.
		/// </summary>
		internal long GetNextMobileMaterialReqLineLineItemNoDetail(long taskSeq, long woNo, long maintMaterialOrderNo, long lineItemNo) {
			var entity = MobileMaterialReqLines.Where(x => x.TaskSeq == taskSeq)
				.Where(x => x.WoNo == woNo && x.MaintMaterialOrderNo == maintMaterialOrderNo && x.LineItemNo == lineItemNo)
				.OrderBy(x => x.LineItemNoDetail).FirstOrDefault();
			if (entity != null) {
				return entity.LineItemNoDetail <= 0 ? entity.LineItemNoDetail - 1 : -1;
			}
			return -1;
		}

		/// <summary>
		/// Per task, lowest ExecutionInstanceSeq -2 gives -3; a task with no instances or only
		/// positive ones gets -1.
		/// </summary>
		public long GetNextExecutionInstanceSeq(long taskSeq) {
			var entity = JtExecutionInstances.Where(x => x.TaskSeq == taskSeq).OrderBy(x => x.ExecutionInstanceSeq).FirstOrDefault();
			if (entity != null) {
				return entity.ExecutionInstanceSeq <= 0 ? entity.ExecutionInstanceSeq - 1 : -1;
			}
			return -1;
		}

		/// <summary>
		/// Applies the same rule to ActivitySeq across every material location row.
		/// </summary>
		internal long GetNextMobileMaterialLocationActivitySeq() {
			var entity = MobileMaterialLocations.OrderBy(x => x.ActivitySeq).FirstOrDefault();
			if (entity != null) {
				return entity.ActivitySeq <= 0 ? entity.ActivitySeq - 1 : -1;
			}
			return -1;
		}

		#region Client Sequence generator

		/// <summary>
		/// Only negative sequences are considered, and they are cast to long? so that an empty
		/// result gives null instead of 0, which would look like a real value. For example, with
		/// sequences {7, -1, -4} the lowest negative is -4 and the result is -5.
		/// </summary>
		public long GetNextClientWorkOrderSequence() {
			// find the minimum negative number in mobile work order table.
			var sequence = MobileWorkOrders
				.Where(x => x.MobileWorkOrderSeq < 0)
				.Select(x => (long?)x.MobileWorkOrderSeq)
				.OrderBy(x => x).FirstOrDefault();

			// Null means no negative sequence exists yet, so -1 is the first one handed out.
			if (sequence == null)
				return -1;

			return sequence.Value - 1;
		}

		/// <summary>
		/// Same scheme limited to one task: negatives {-1, -2} give -3, and a task with none gives
		/// -1.
		/// </summary>
		public long GetNextClientExecutionInstanceSequence(long taskSequence) {
			var sequence = JtExecutionInstances
				.Where(x => x.TaskSeq == taskSequence && x.ExecutionInstanceSeq < 0)
				.Select(x => (long?)x.ExecutionInstanceSeq)
				.OrderBy(x => x)
				.FirstOrDefault();

			if (sequence == null)
				return -1;
			return sequence.Value - 1;
		}

		/// <summary>
		/// Lowest clocking -6 gives -7, while a positive lowest or an empty table gives -1.
		/// </summary>
		public long GetNextTaskClockingSequence() {
			var entity = MobileTaskClockings.OrderBy(a => a.ClockingSeq)?.FirstOrDefault();

			if (entity != null)
			{
			    return entity.ClockingSeq <= 0 ? entity.ClockingSeq - 1 : -1;
			}

			return -1;
		}

		#endregion

		/// <summary>
		/// Requires a non-null task. An equipment connection is looked up by its row key and may
		/// return null; any other connection gets an unsaved placeholder row built from the task's
		/// non-equipment fields.
		/// </summary>
		public EquipmentObjectRow GetActualEquipmentObjectDetails(JtTaskRow task) {
			if (task?.ActualObjConnLuName == "EquipmentObject") {
				return EquipmentObjects.FirstOrDefault(x => x.ObjectRowKey == task.ActualObjConnRowkey);
			}
			else {
				// Create a placeholder row for a non equipment object.
				EquipmentObjectRow equipmentObject = new EquipmentObjectRow() {
					MchName = task.ActualNonEquipObjDesc,
					MchCode = task.ActualNonEquipObjId,
					Contract = task.ActualNonEquipObjSite,
					ObjectRowKey = task.ActualObjConnRowkey
				};
				return equipmentObject;
			}
		}

		/// <summary>
		/// SingleOrDefault throws when a task has more than one address row. When there is none,
		/// null is returned.
		/// </summary>
		public JtTaskAddressRow GetJtTaskAddress(JtTaskRow task) {
			var taskAddress = JtTaskAddresses.SingleOrDefault(x => x.TaskSeq == task.TaskSeq);

			// If given address is not changed and address id was given then query the addess from LocationPartyAddress.
			if (!string.IsNullOrEmpty(taskAddress?.LocationId)) {
				// The default address replaces the task's values when either Address1 or Address2
				// is empty, and every field is then taken from the first location party address
				// with the same location id.
				if (string.IsNullOrEmpty(taskAddress.Address1) || string.IsNullOrEmpty(taskAddress.Address2)) {
					// Add the default address from LocationPartyAddresses
					var locationPartyAddresses = LocationPartyAddresses.FirstOrDefault(x => x.LocationId == taskAddress.LocationId);
					// Without a matching location address, the method returns null instead of the
					// partly filled task address.
					if (locationPartyAddresses == null)
						return null;

				    // These assignments change only the in-memory task address; nothing in this
				    // method writes them back to the table.
				    taskAddress.LocationId = locationPartyAddresses?.LocationId;
				    taskAddress.Address1 = locationPartyAddresses?.Address1;
				    taskAddress.Address2 = locationPartyAddresses?.Address2;
				    taskAddress.Address3 = locationPartyAddresses?.Address3;
				    taskAddress.Address4 = locationPartyAddresses?.Address4;
				    taskAddress.Address5 = locationPartyAddresses?.Address5;
				    taskAddress.Address6 = locationPartyAddresses?.Address6;
				    taskAddress.City = locationPartyAddresses?.City;
				    taskAddress.CountryCode = locationPartyAddresses?.CountryCode;
				    taskAddress.County = locationPartyAddresses?.County;
				    taskAddress.ZipCode = locationPartyAddresses?.ZipCode;
				    taskAddress.AddressInfoId = locationPartyAddresses?.AddressInfoId;
				    taskAddress.State = locationPartyAddresses?.State;
				}
			}
			return taskAddress;
		}

		/// <summary>
		/// Mirrors GetActualEquipmentObjectDetails for the reported connection fields, with the
		/// same non-null requirement and the same placeholder fallback.
		/// </summary>
		public EquipmentObjectRow GetReportedEquipmentObjectDetails(JtTaskRow task) {
			if (task?.ReportedObjConnLuName == "EquipmentObject") {
				return EquipmentObjects.FirstOrDefault(x => x.ObjectRowKey == task.ReportedObjConnRowkey);
			}
			else {
				EquipmentObjectRow equipmentObject = new EquipmentObjectRow();
				equipmentObject.MchName = task.ReportedNonEquipObjDesc;
				equipmentObject.MchCode = task.ReportedNonEquipObjId;
				equipmentObject.Contract = task.ReportedNonEquipObjSite;
				equipmentObject.ObjectRowKey = task.ReportedObjConnRowkey;
				return equipmentObject;
			}
		}

		#region Table Cloners

		/// <summary>
		/// By default the copy loses the identity of its source: RowId is set to 0 through
		/// reflection, and ObjId and ObjVersion are set to null. Pass false to keep them.
		/// </summary>
		public T CloneRow<T>(T row, bool clearRowId = true) where T : RowBase {
			var newRow = (T)this.Model.GetTable(typeof(T)).CloneRow(row);

			if (clearRowId) {
				typeof(RowBase).GetRuntimeProperty("RowId").SetValue(newRow, 0);
				newRow.ObjId = null;
				newRow.ObjVersion = null;
			}

			return newRow;
		}
		#endregion

		/// <summary>
		/// Keys are checked against both mobile table names without regard to case, and one key
		/// could match both checks. An exception while handling a key is logged and the loop moves
		/// on to the next key.
		/// </summary>
		protected override void OnRegisterClientKeys(DbCommand command, IClientKeysMapper keyMapper, ClientKeysMap[] keys) {
			foreach (var key in keys) {
				try {
					if (MobileMaterialReqLines.Entity.TableName.Equals(key.TableName, StringComparison.OrdinalIgnoreCase)) {
						RegisterMaintMaterialReqLinesClientKey(command, keyMapper, key);
					}
					if (MobilePurchReqLines.Entity.TableName.Equals(key.TableName, StringComparison.OrdinalIgnoreCase)) {
						RegisterMobilePurchaseOrderLineClientKey(command, keyMapper, key);
					}
				} catch (Exception exc) {
					Logger.Current.HandleException(ExceptionType.Technical, exc);
				}
			}
			// The incoming keys go to the base after the loop, so derived parent mappings are
			// registered before the original ones.
			base.OnRegisterClientKeys(command, keyMapper, keys);
		}

		/// <summary>
		/// Turns a purchase requisition line mapping into a mapping for its requisition. Both key
		/// strings are parsed against the mobile line table, their RequisitionNo values are taken
		/// out, and the one-column keys that result are registered for PurchaseRequisitions; for
		/// example, a line mapped from client requisition -2 to server 100 yields a requisition
		/// mapping from -2 to 100.
		/// </summary>
		private void RegisterMobilePurchaseOrderLineClientKey(DbCommand command, IClientKeysMapper keyMapper, ClientKeysMap key) {
			var sourceKey = ObjPrimaryKey.FromKeySeparatedValues(MobilePurchReqLines.Entity, key.ServerKeys);
			var targetKey = ObjPrimaryKey.FromKeySeparatedValues(MobilePurchReqLines.Entity, key.ClientKeys);

			// If either key string cannot be parsed, the method returns without registering
			// anything.
			if (sourceKey == null || targetKey == null) {
				return;
			}

			var clientKeys = new Dictionary<string, Object>();
			var serverKeys = new Dictionary<string, Object>();

			// The value comes from the mobile line's member, but the dictionary key is the
			// requisition table's column name, because the new key describes PurchaseRequisitions.
			var purchReqNo = PurchaseRequisitions.Entity.DataMembers.First(x => x.PropertyName == "RequisitionNo");
			var mobileReqNo = MobilePurchReqLines.Entity.DataMembers.First(x => x.PropertyName == "RequisitionNo");

			var mobileReqNoTargetValue = targetKey.Values.First(x => x.Item1 == mobileReqNo).Item2;
			clientKeys[purchReqNo.ColumnName] = mobileReqNoTargetValue;

			var mobileReqNoSourceValue = sourceKey.Values.First(x => x.Item1 == mobileReqNo).Item2;
			serverKeys[purchReqNo.ColumnName] = mobileReqNoSourceValue;

			var purchaseMetaKey = ObjPrimaryKey.FromPrimaryKey(PurchaseRequisitions.Entity, serverKeys);
			var mobilePurchMetaKey = ObjPrimaryKey.FromPrimaryKey(PurchaseRequisitions.Entity, clientKeys);

			// If no primary key can be built for the requisition table from these values, the
			// method stops without registering anything.
			if (mobilePurchMetaKey == null || purchaseMetaKey == null) {
				return;
			}

			ClientKeysMap purchaseKeyMap = new ClientKeysMap();
			purchaseKeyMap.TableName = PurchaseRequisitions.Entity.TableName;
			purchaseKeyMap.ServerKeys = purchaseMetaKey.ToKeySeparatedValues();
			purchaseKeyMap.ClientKeys = mobilePurchMetaKey.ToKeySeparatedValues();

			// This calls the base directly, not the override, so the derived mapping is not
			// checked again against the mobile table names.
			base.OnRegisterClientKeys(command, keyMapper, new[] { purchaseKeyMap });
		}

		/// <summary>
		/// Does the same for material requisition lines, but carries two columns, LineItemNo and
		/// MaintMaterialOrderNo, from the mobile line's server and client keys into a mapping for
		/// MaintMaterialReqLines.
		/// </summary>
		private void RegisterMaintMaterialReqLinesClientKey(DbCommand command, IClientKeysMapper keyMapper, ClientKeysMap key) {
			var sourceKey = ObjPrimaryKey.FromKeySeparatedValues(MobileMaterialReqLines.Entity, key.ServerKeys);
			var targetKey = ObjPrimaryKey.FromKeySeparatedValues(MobileMaterialReqLines.Entity, key.ClientKeys);

			if (sourceKey == null || targetKey == null) {
				return;
			}

			var clientKeys = new Dictionary<string, Object>();
			var serverKeys = new Dictionary<string, Object>();

			var lineItemNoNo = MobileMaterialReqLines.Entity.DataMembers.First(x => x.PropertyName == "LineItemNo");
			var lineItemNo = MaintMaterialReqLines.Entity.DataMembers.First(x => x.PropertyName == "LineItemNo");

			var mobileReqNoTargetValue = targetKey.Values.First(x => x.Item1 == lineItemNoNo).Item2;
			clientKeys[lineItemNo.ColumnName] = mobileReqNoTargetValue;

			var mobileReqNoSourceValue = sourceKey.Values.First(x => x.Item1 == lineItemNoNo).Item2;
			serverKeys[lineItemNo.ColumnName] = mobileReqNoSourceValue;

			var orderNo = MobileMaterialReqLines.Entity.DataMembers.First(x => x.PropertyName == "MaintMaterialOrderNo");
			var maintMaterialOrderNo = MaintMaterialReqLines.Entity.DataMembers.First(x => x.PropertyName == "MaintMaterialOrderNo");

			// The order number is added next to the line item in both dictionaries, so each
			// derived key holds both values before FromPrimaryKey builds it.
			var mobileReqNoTargetValueOrderNo = targetKey.Values.First(x => x.Item1 == orderNo).Item2;
			clientKeys[maintMaterialOrderNo.ColumnName] = mobileReqNoTargetValueOrderNo;

			var mobileReqNoSourceValueOrderNo = sourceKey.Values.First(x => x.Item1 == orderNo).Item2;
			serverKeys[maintMaterialOrderNo.ColumnName] = mobileReqNoSourceValueOrderNo;

			var maintMetaKey = ObjPrimaryKey.FromPrimaryKey(MaintMaterialReqLines.Entity, serverKeys);
			var mobileMaintMetaKey = ObjPrimaryKey.FromPrimaryKey(MaintMaterialReqLines.Entity, clientKeys);

			// If either derived key cannot be built, nothing is registered for this line.
			if (mobileMaintMetaKey == null || maintMetaKey == null) {
				return;
			}

			ClientKeysMap purchaseKeyMap = new ClientKeysMap();
			purchaseKeyMap.TableName = MaintMaterialReqLines.Entity.TableName;
			purchaseKeyMap.ServerKeys = maintMetaKey.ToKeySeparatedValues();
			purchaseKeyMap.ClientKeys = mobileMaintMetaKey.ToKeySeparatedValues();

			base.OnRegisterClientKeys(command, keyMapper, new[] { purchaseKeyMap });
		}
	}
}
