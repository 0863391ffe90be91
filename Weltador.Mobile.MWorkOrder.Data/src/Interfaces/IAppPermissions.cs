/*
 * Declares the permission checks callers make before offering designer, feature, action, document,
 * time-reporting, signature, meter and map functions. Most members take no argument and return a
 * yes-or-no answer. Some take an enumeration value that picks the feature or action being asked
 * about. Several also take a contract string, so their answer can differ by contract.
 */
using Weltador.Mobile.MWorkOrder.Data.Enumerations;

namespace Weltador.Mobile.MWorkOrder.Data.Interfaces
{
    public interface IAppPermissions
    {
        bool CanUseDesigner();

        /// <summary>
        /// One method covers every AppFeatureType value, so adding a feature means adding an
        /// enumeration member rather than a new method.
        /// </summary>
        bool CanUseAppFeature(AppFeatureType featureType);

        bool CanUseExecutionInstanceAction(ExecutionInstanceActionType actionType);

        bool CanUseObjectAction(ObjectActionType actionType);

        /// <summary>
        /// Empty when the technician may not view work tasks in this status at the site.
        /// </summary>
        System.Collections.Generic.IEnumerable<string> UserCanViewTasksByStatus(PMAction status, string contract);

        /// <summary>
        /// This check and the next two depend on the contract, so the caller must supply one rather
        /// than rely on a single global setting.
        /// </summary>
        bool IsObjectInventoryAccountingAndControlEnabled(string contract);

        bool IsOptimizedCommissioningEnabled(string contract);

        bool IsRelatedModuleEnabled(RelatedModuleOption module, string contract);

        bool CanUsePmDetails();

        bool CanUseStockAction(StockActionType actionType);

        bool CanUseInventoryAction(InventoryActionType actionType);

        bool CanModifyExpenses();

        bool CanModifyExpensesExternal();

        bool CanManageWorkOrderType();

        bool CanWorkOrderGoOnRoute();

        bool CanCreateAutoTimeRecords();

        bool CanCreateAutoReturnTravelTimeRecords();

        bool CanStopTime();

        bool CanManageWorkOrderReportBeforeCustomerSign();

        bool CanManageCustomerSignature();

        bool CanManageEngineerSignature();

        bool CanManageWorkOrderReportAfterEngineerSign();

        bool CanUpdateWorkOrderDetails();

        bool CanUseMap();

        bool CanUseHistoricalTasks();

        bool CanManageNewExecutionInstanceState();

        bool CanEnterUnknownObjectId();

        bool CanEnterUnknownPartDetails();

        bool IsTimeReportOperationMandatory();

        bool CanAddNewDocument();

        bool CanAddDocumentRevision();

        bool CanDoOperationClocking();

        bool AutoCreateOperationTimeReport();

        bool CanManageMeterRolloverValue();

        bool CanManageSetupChangeMeter();

        bool CanManageObjectMeasurements();

        bool CanStopTimeCompleteTimeReport();

        bool CanUsePictures();

        void ReloadPermissions();
    }
}
