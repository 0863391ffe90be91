/*
 * Answers the app's permission questions by mapping features, actions and options onto named
 * permissions checked through the permissions provider, with a few answers taken from the user
 * profile instead. Public checks either look up one name, combine several with &&, or delegate to
 * another check here, such as action checks that reuse the feature checks. Nothing is cached: each
 * call asks the provider afresh, so ReloadPermissions takes effect on the next check. Unlisted
 * enum values fall through to different defaults per method: allowed for features and execution
 * instance actions, the Objects feature for object actions, and denied for inventory actions.
 */
using System;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Framework.Security;

namespace Weltador.Mobile.MWorkOrder.Data.Services
{
public class AppPermissions : IAppPermissions
{
    private readonly IPermissions _permissions;
    /// <summary>
    /// Read by CanModifyExpenses, CanModifyExpensesExternal and CanUseMap; no other check here uses
    /// it.
    /// </summary>
    private readonly IUser _userInfo;

    public AppPermissions(IPermissions permissions, IUser userInfo)
    {
        _permissions = permissions;
        _userInfo = userInfo;
    }

    /// <summary>
    /// Each call asks the provider afresh, so the result is whatever it reports for that name at
    /// call time.
    /// </summary>
    private bool IsPermissionActive(String permission)
    {
        return _permissions.IsPermissionAuthorized(permission);
    }

    public bool CanUseDesigner()
    {
        return IsPermissionActive("EnableLayoutDesigner");
    }

    /// <summary>
    /// Each listed feature maps to one permission name, some differing from the enum name (Stock
    /// checks MyStock, Questionnaires checks eForms). Any other value leaves the switch and is
    /// allowed.
    /// </summary>
    public bool CanUseAppFeature(AppFeatureType featureType)
    {
        switch (featureType)
        {
            case AppFeatureType.WorkOrders:
                return IsPermissionActive("WorkOrders");
            case AppFeatureType.Objects:
                return IsPermissionActive("ObjectInformation");
            case AppFeatureType.Measurements:
                return IsPermissionActive("ObjectMeasurements");
            case AppFeatureType.PurchaseOrderReceipts:
                return IsPermissionActive("PurchaseOrderReceipts");
            case AppFeatureType.Stock:
                return IsPermissionActive("MyStock");
            case AppFeatureType.StockMove:
                return IsPermissionActive("StockMove");
            case AppFeatureType.Questionnaires:
                return IsPermissionActive("eForms");
            case AppFeatureType.NewWorkOrder:
                return IsPermissionActive("AllowAddNewWorkOrder");
        }

        return true;
    }

    /// <summary>
    /// Several actions reuse the feature checks: Questionnaires needs both the WorkOrders and
    /// eForms permissions, Measures needs ObjectMeasurements and Journal needs WorkOrders.
    /// Reporting and ConnectedWa share ActiveWorkOrder, while NewTask and any unlisted action are
    /// always allowed.
    /// </summary>
    public bool CanUseExecutionInstanceAction(ExecutionInstanceActionType actionType)
    {
        switch (actionType)
        {
            case ExecutionInstanceActionType.Materials:
                return IsPermissionActive("Materials");
            case ExecutionInstanceActionType.Expenses:
                return IsPermissionActive("Expenses");
            case ExecutionInstanceActionType.Pictures:
                return IsPermissionActive("Pictures");
            case ExecutionInstanceActionType.Time:
                return IsPermissionActive("TimeReports");
            case ExecutionInstanceActionType.Questionnaires:
                return CanUseAppFeature(AppFeatureType.WorkOrders) && CanUseAppFeature(AppFeatureType.Questionnaires);
            case ExecutionInstanceActionType.PurchaseRequest:
                return IsPermissionActive("PurchaseRequisitions");
            case ExecutionInstanceActionType.PoReceipts:
                return IsPermissionActive("PurchaseOrderReceipts");
            case ExecutionInstanceActionType.Returns:
                return IsPermissionActive("Returns");
            case ExecutionInstanceActionType.Measures:
                return CanUseAppFeature(AppFeatureType.Measurements);
            case ExecutionInstanceActionType.Journal:
                return CanUseAppFeature(AppFeatureType.WorkOrders);
            case ExecutionInstanceActionType.DocumentManagement:
                return IsPermissionActive("Documents");
            case ExecutionInstanceActionType.TaskSteps:
                return IsPermissionActive("TaskSteps");
            case ExecutionInstanceActionType.Reporting:
            case ExecutionInstanceActionType.ConnectedWa:
                return IsPermissionActive("ActiveWorkOrder");
            case ExecutionInstanceActionType.NewTask:
                return true;
        }

        return true;
    }

    /// <summary>
    /// TypeDesignation and TechnicalData need ObjectCharacteristics as well as the Objects feature
    /// (ObjectInformation). Spares and every unlisted action take the default branch and need only
    /// the Objects feature, so denying ObjectInformation turns off every object action except
    /// NewWorkOrder, which checks AllowAddNewWorkOrder alone.
    /// </summary>
    public bool CanUseObjectAction(ObjectActionType actionType)
    {
        switch (actionType)
        {
            case ObjectActionType.TypeDesignation:
            case ObjectActionType.TechnicalData:
                return IsPermissionActive("ObjectCharacteristics") && CanUseAppFeature(AppFeatureType.Objects);
            case ObjectActionType.Questionnaires:
                return CanUseAppFeature(AppFeatureType.Objects) && CanUseAppFeature(AppFeatureType.Questionnaires);
            case ObjectActionType.NewWorkOrder:
                return CanUseAppFeature(AppFeatureType.NewWorkOrder);
            case ObjectActionType.Spares:
            default:
                return CanUseAppFeature(AppFeatureType.Objects);
        }
    }

    /// <summary>
    /// Work order rights are held per technician, not per status or site: the site is given back
    /// when the work order feature is allowed.
    /// </summary>
    public System.Collections.Generic.IEnumerable<string> UserCanViewTasksByStatus(PMAction status, string contract)
    {
        // The status is not read. With the WorkOrders permission the result holds exactly one
        // entry, the given contract (even if null); without it the result is empty.
        return CanUseAppFeature(AppFeatureType.WorkOrders) ? new[] { contract } : new string[0];
    }

    /// <summary>
    /// An object's spare parts come with the object information.
    /// </summary>
    public bool IsObjectInventoryAccountingAndControlEnabled(string contract)
    {
        // The contract is not read; the answer equals CanUseAppFeature(Objects), since Spares
        // takes the default branch.
        return CanUseObjectAction(ObjectActionType.Spares);
    }

    /// <summary>
    /// Commissioning shows the object's readings, so it follows the measurements feature.
    /// </summary>
    public bool IsOptimizedCommissioningEnabled(string contract)
    {
        // The contract is not read; true exactly when ObjectMeasurements is granted.
        return CanUseAppFeature(AppFeatureType.Measurements);
    }

    /// <summary>
    /// Property control reads the object's characteristics; counter readings and measurements
    /// are the object's measurements.
    /// </summary>
    public bool IsRelatedModuleEnabled(RelatedModuleOption module, string contract)
    {
        // The contract is not read. PropertyControl checks ObjectCharacteristics and every other
        // module value checks ObjectMeasurements.
        return module == RelatedModuleOption.PropertyControl ? IsPermissionActive("ObjectCharacteristics") : CanManageObjectMeasurements();
    }

    public bool CanUseStockAction(StockActionType actionType)
    {
        // Every stock action is allowed; actionType is not read.
        return true;
    }

    /// <summary>
    /// Each inventory action needs its own AllowStockMove permission. Unlike the feature and
    /// execution instance checks, an unlisted value is denied here.
    /// </summary>
    public bool CanUseInventoryAction(InventoryActionType actionType)
    {
        switch (actionType)
        {
            case InventoryActionType.IncomingStock:
                return IsPermissionActive("AllowStockMoveIncomingStock");
            case InventoryActionType.IncomingTransportTasks:
                return IsPermissionActive("AllowStockMoveIncomingTransportTask");
            case InventoryActionType.OutgoingStock:
                return IsPermissionActive("AllowStockMoveOutgoingStock");
            case InventoryActionType.AddTransportTask:
                return IsPermissionActive("AllowStockMoveAddTransportTask");
            case InventoryActionType.PlannedIncomingTasks:
                return IsPermissionActive("AllowStockMovePlannedIncomingTasks");
            case InventoryActionType.UnplannedOutgoingStock:
                return IsPermissionActive("AllowStockMoveUnplannedOutgoing");
            case InventoryActionType.UnplannedIncomingStock:
                return IsPermissionActive("AllowStockMoveUnplannedIncoming");
            default:
                return false;
        }
    }

    public bool CanModifyExpenses()
    {
        // True when the user's AutoAuthSignExpenses flag is off; the external variant below reads
        // AutoAuthSignExternalExpenses the same way.
        return !_userInfo.AutoAuthSignExpenses;
    }

    public bool CanModifyExpensesExternal()
    {
        return !_userInfo.AutoAuthSignExternalExpenses;
    }

    public bool CanManageWorkOrderType()
    {
        // Like the route, report, clocking, auto time and separate signature checks below, this
        // needs ActiveSeparate plus a specific permission, so denying ActiveSeparate turns all of
        // them off.
        return IsPermissionActive("ActiveSeparate") && IsPermissionActive("WorkOrders");
    }

    public bool CanWorkOrderGoOnRoute()
    {
        return IsPermissionActive("ActiveSeparate") && IsPermissionActive("AllowActiveSeparateOnRoute");
    }

    public bool CanManageWorkOrderReportBeforeCustomerSign()
    {
        // All three names must be granted; && stops at the first denied one, so the later names
        // are not queried.
        return IsPermissionActive("ActiveSeparate")
            && IsPermissionActive("WOReport")
            && IsPermissionActive("WOReportBeforeCustomerSign");
    }

    public bool CanManageWorkOrderReportAfterEngineerSign()
    {
        return IsPermissionActive("ActiveSeparate")
            && IsPermissionActive("WOReport")
            && IsPermissionActive("WOReportAfterEngineerSign");
    }

    public bool CanDoOperationClocking()
    {
        return IsPermissionActive("ActiveSeparate")
            && IsPermissionActive("OperationClocking");
    }

    public bool AutoCreateOperationTimeReport()
    {
        return IsPermissionActive("ActiveSeparate")
            && IsPermissionActive("OperationAutoTime");
    }

    public bool CanCreateAutoTimeRecords()
    {
        return (IsPermissionActive("ActiveSeparate") && IsPermissionActive("CreateAutoTimeRecords"));
    }

    public bool CanCreateAutoReturnTravelTimeRecords()
    {
        return (IsPermissionActive("ActiveSeparate")
            && IsPermissionActive("CreateAutoReturnTravelTimeRecords"));
    }

    public bool CanStopTime()
    {
        return IsPermissionActive("AllowStopTime");
    }

    public bool CanManageCustomerSignature()
    {
        // Customer signature follows the separate work order variant only: ActiveSeparate plus
        // ActiveSeparateCustomerSignature.
        return CanManageSeparateCustomerSignature();
    }

    public bool CanManageMeterRolloverValue()
    {
        return IsPermissionActive("AllowMeterRollover");
    }

    public bool CanManageSetupChangeMeter()
    {
        return IsPermissionActive("AllowMeterChange");
    }

    public bool CanManageObjectMeasurements()
    {
        return IsPermissionActive("ObjectMeasurements");
    }

    /// <summary>
    /// The route signature checks pair ActiveRound with a signature permission, the same shape as
    /// the separate ones below.
    /// </summary>
    private bool CanManageRouteCustomerSignature()
    {
        return IsPermissionActive("ActiveRound")
            && IsPermissionActive("ActiveRoundCustomerSignature");
    }

    private bool CanManageRouteEngineerSignature()
    {
        return IsPermissionActive("ActiveRound") 
            && IsPermissionActive("ActiveRoundEngineerSignature");
    }

    private bool CanManageSeparateCustomerSignature()
    {
        return IsPermissionActive("ActiveSeparate") 
            && IsPermissionActive("ActiveSeparateCustomerSignature");
    }

    private bool CanManageSeparateEngineerSignature()
    {
        return IsPermissionActive("ActiveSeparate") 
            && IsPermissionActive("ActiveSeparateEngineerSignature");
    }

    public bool CanUpdateWorkOrderDetails()
    {
        return IsPermissionActive("WorkOrders");
    }

    public bool CanUseMap()
    {
        // Only users whose MobileUserType is FieldService get the map; every other user type is
        // refused.
        if (!_userInfo.MobileUserType.Equals(UserType.FieldService))
            return false;

        return true;
    }

    public bool CanUseHistoricalTasks()
    {
        return true;
    }

    public bool CanUsePmDetails()
    {
        return IsPermissionActive("PmActionDetails");
    }

    public bool CanManageNewExecutionInstanceState()
    {
        return IsPermissionActive("AllowActiveSeparateNewStates");
    }

    public bool CanEnterUnknownObjectId()
    {
        // Inverted: when EnforceObjectIdValidation is granted the user may not enter unknown
        // object IDs, and without it they may.
        return !IsPermissionActive("EnforceObjectIdValidation");
    }

    public bool CanEnterUnknownPartDetails()
    {
        // Inverted in the same way for part and tracking details under
        // EnforcePartAndTrackingValidation.
        return !IsPermissionActive("EnforcePartAndTrackingValidation");
    }


    public bool IsTimeReportOperationMandatory()
    {
        return IsPermissionActive("TimeReportOperationNoMandatory");
    }

    public bool CanAddNewDocument()
    {
        return IsPermissionActive("AllowAddNewDocument");
    }

    public bool CanAddDocumentRevision()
    {
        return IsPermissionActive("AllowAddNewDocumentRevision");
    }

    public bool CanStopTimeCompleteTimeReport()
    {
        return IsPermissionActive("StopTimeCompletesTimeReport");
    }

    public void ReloadPermissions()
    {
        // Only the provider reloads; since this class keeps no answers, the next check reflects
        // the reloaded set.
        _permissions.ReloadPermissions();
    }

    public bool CanManageEngineerSignature()
    {
        // Uses the separate work order engineer signature check, needing ActiveSeparate and
        // ActiveSeparateEngineerSignature.
        return CanManageSeparateEngineerSignature();
    }

    public bool CanUsePictures()
    {
        return IsPermissionActive("Pictures");
    }


}
}
