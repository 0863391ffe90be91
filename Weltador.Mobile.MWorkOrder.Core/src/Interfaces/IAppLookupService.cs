/*
 * Declares the app's lookups on top of the generic ILookupService. Each one returns a Task of
 * LookupResult, typed to what the lookup yields: a code string, a data row, a summary, a long or a
 * tuple. Most take a site, contract or company together with a current value, and many take
 * allowNull or allowUnknown flags. The default for these flags differs between methods, some true
 * and some false, so a call that leaves them out has to be checked against each signature. Several
 * names are overloaded, and the overload a call binds to depends on parameter order and types.
 */
using System;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.UI.Services;

namespace Weltador.Mobile.MWorkOrder.Core.Interfaces
{
    /// <summary>
    /// Service to display lookups to the user
    /// </summary>
    public interface IAppLookupService : ILookupService
    {
        /// <summary>
        /// Returns the category id as a string; allowNull defaults to true.
        /// </summary>
        Task<LookupResult<string>> LookupCostCategory(string site, string currentCostCategoryId, JtTaskTransactionType transactionType, bool allowNull = true);
        Task<LookupResult<string>> LookupPurchasePart(string contract, string currentPartNo);
        /// <summary>
        /// allowNull has no default here and must always be passed; allowUnknown defaults to false.
        /// The result is a full MobileUserAllowedSiteRow rather than a code.
        /// </summary>
        Task<LookupResult<MobileUserAllowedSiteRow>> LookupContract(string company, string currentContract, bool allowNull, bool allowUnknown = false);
        Task<LookupResult<string>> LookupReturnsInventoryPart(string contract, string currentPartNo, bool lookupInventoryPartsForCompany);
        Task<LookupResult<InventoryPartRow>> LookupDetachedPart(MobileMaterialReqLineRow material, InventoryPartRow inventory, EquipmentObjectSpareRow equipment, bool includeSparePart = false);
        /// <summary>
        /// There are two LookupInventoryPart overloads. This one needs contract, currentPartNo and
        /// workTask; every flag defaults to false and activitySeq to null. The other overload has
        /// only optional parameters, so a call with no arguments binds to it.
        /// </summary>
        Task<LookupResult<InventoryPartSelection>> LookupInventoryPart(string contract, string currentPartNo, WorkTask workTask, bool requireOnHand = false, long? activitySeq = null, bool overrideZeroStockForItemsWithStructure = false);
        Task<LookupResult<MaintEmployeeRow>> LookupEmployee(string company, string employeeNo, bool allowNull = true);
        Task<LookupResult<MaintEmployeeRow>> LookupEmployeeFromContract(string contract, string employeeNo, bool allowNull = true);
        Task<LookupResult<FindByKey>> LookupFindBy(FindBy findBy);
        /// <summary>
        /// allowNull defaults to false here, unlike the employee and cost-category lookups above.
        /// </summary>
        Task<LookupResult<string>> LookupConditionCode(string currentConditionCode, bool allowNull = false);
        Task<LookupResult<InventoryTaskLookupItem>> LookupInventoryPart(string partNo = null, bool allowUnknown = false);
        Task<LookupResult<InventoryLocationRow>> LookupWarehouseLocation(string contract, bool isRemoteWarehouse, string currentWarehouseLocationNo = null, bool allowNull = false, bool allowUnknown = false);
        Task<LookupResult<string>> LookupInventoryLocation(string contract, string locationType, string currentLocationNo);
        Task<LookupResult<MobileTimeTypeRow>> LookupTimeType(string company, string contract, string empNo, string timeTypeId, bool allowNull = true);
        Task<LookupResult<ConditionCodeSummary>> LookupMaterialConditionCode(string currentConditionCode);
        /// <summary>
        /// The two LbNo overloads differ by parameter order. (filter, string, bool) defaults
        /// allowNull to true, while (filter, bool, string) takes allowUnknown with no default. A
        /// call such as (filter, "x") binds to this first one.
        /// </summary>
        Task<LookupResult<MaterialLocationLookupItem>> LookupMaterialLocationLbNo(MaterialLocationFilter filter, string currentLbNo, bool allowNull = true);
        Task<LookupResult<MaterialLocationLookupItem>> LookupMaterialLocationLbNo(MaterialLocationFilter filter, bool allowUnknown, string currentLbNo);
        Task<LookupResult<MaterialLocationLookupItem>> LookupMaterialLocationLocNo(MaterialLocationFilter filter, string currentLocaNo, bool allowNull = true);
        /// <summary>
        /// SerialNo follows the same two-overload pattern as LbNo.
        /// </summary>
        Task<LookupResult<MaterialLocationLookupItem>> LookupMaterialLocationSerialNo(MaterialLocationFilter filter, string currentSerialNo, bool allowNull = true);
        Task<LookupResult<MaterialLocationLookupItem>> LookupMaterialLocationSerialNo(MaterialLocationFilter filter, bool allowUnknown, string currentSerialNo);
        Task<LookupResult<MaterialLocationLookupItem>> LookupMaterialLocationConfigurationId(MaterialLocationFilter filter, string currentConfigurationId, bool allowNull = true);
        Task<LookupResult<MaterialLocationLookupItem>> LookupMaterialLocationSerialNoExcludeOutgoingSerialNo(MaterialLocationFilter filter, string currentSerialNo, bool allowNull = true);
        /// <summary>
        /// Unlike the neighbouring lookups, the Wdr lookup has no allowNull flag.
        /// </summary>
        Task<LookupResult<MaterialLocationLookupItem>> LookupMaterialLocationWdr(MaterialLocationFilter filter, string currentWdr);
        Task<LookupResult<MaterialLocationLookupItem>> LookupReturnsSerialNo(string contract, string partNo, string lbNo, string currentSerialNo);
        Task<LookupResult<MaintenanceSummary>> LookupOrganization(string contractNo, string currentOrgCode, bool allowNull = true);
        Task<LookupResult<string>> LookupObjectMchCode(string contract, string currentMchCode);
        /// <summary>
        /// New-work-order variant that adds customer, location and user inputs; createWo defaults
        /// to "*".
        /// </summary>
        Task<LookupResult<Tuple<EquipmentObjectRow, string, ItemClassSource>>> LookupObjectMchCodeNewWorkOrder(string currentContract, string currentMchCode,
            string currentCustomerNo, string locationId, IUser userInfo, bool allowNull, string createWo = "*");
        /// <summary>
        /// Overloads the string-returning LookupObjectMchCode above. A call with only two strings
        /// binds to that one, while passing allowNull selects this tuple-returning form.
        /// </summary>
        Task<LookupResult<Tuple<EquipmentObjectRow, string, ItemClassSource>>> LookupObjectMchCode(string currentContract, string currentMchCode, bool allowNull, string createWo = "*");
        Task<LookupResult<CustomerRow>> LookupCustomer(string currentCustomerNo, bool allowNull);
        Task<LookupResult<CustomerRow>> LookupCustomerNewWorkOrder(string currentCustomerNo, string currentContract, string currentMchCode, bool allowNull);
        Task<LookupResult<string>> LookupMobileDocClass(string documentClass, bool allowNull = false);
        Task<LookupResult<CauseRow>> LookupErrorCause(string itemClassId, string errType, string errCause, string itemClassfunctionId = null);
        Task<LookupResult<SymptomRow>> LookupErrorSymptom(string itemClassId, string errType, string symptom, string itemClassfunctionId = null);
        Task<LookupResult<FaultTypeRow>> LookupFaultType(string itemClassId, string errType, string selectedSymptom, string selectedCause, bool allowNull = true);
        Task<LookupResult<ItemClassRow>> LookupItemClass(string itemClassId, bool allowNull = true);
        Task<LookupResult<LocationPartyAddressSummary>> LookupLocationPartyAddress(string currentLocationId);
        Task<LookupResult<MobileResourceGroupRow>> LookupResourceGroup(string userId, string site, string company, string contract, bool allowNull = false);
        /// <summary>
        /// Returns a long rather than a row; currentTaskStepSeq may be null.
        /// </summary>
        Task<LookupResult<long>> LookupTaskStep(long taskStep, long? currentTaskStepSeq);
    }
}
