/*
 * Builds pick lists for the work-order screens and returns the user's choice. Most public methods
 * follow one path: load rows through the data handler, wrap each row in a summary object, sort,
 * group or filter them, and find the entry that matches the caller's current value. They then put
 * the entries in a LookupRequest, hand it to the injected lookup service, and use Map to turn the
 * chosen summary back into the key or row the caller stores. The class implements ILookupService
 * itself by forwarding to the injected one, so callers can use either interface. Permissions are
 * read on each call to decide whether a value outside the list may be entered, and the class keeps
 * no state beyond its three constructor dependencies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.UI.Services;

namespace Weltador.Mobile.MWorkOrder.Core.Services
{
   /// <summary>
   /// Adds domain-specific lookups on top of a general lookup service. Every dialog ends up in the
   /// injected service through OpenLookup, so a behaviour change there affects all of these
   /// methods.
   /// </summary>
   public class AppLookupService : ILookupService, IAppLookupService
   {
      /// <summary>
      /// Source of every row shown here. All reads are awaited once per lookup and nothing is
      /// cached between calls.
      /// </summary>
      private readonly IDataHandler _data;
      /// <summary>
      /// The service that actually presents the request and returns the user's choice. This class
      /// only prepares requests and maps results.
      /// </summary>
      private readonly ILookupService _lookupService;
      /// <summary>
      /// Queried at the moment each request is built, so a permission change applies to the next
      /// lookup without rebuilding this service.
      /// </summary>
      private readonly IAppPermissions _permissions;


      /// <summary>
      /// Stores the three collaborators without checking them. A null argument only fails later,
      /// when a lookup first uses it.
      /// </summary>
      public AppLookupService(IDataHandler data, ILookupService lookupService,
         IAppPermissions permissions)
      {
         _data = data;
         _lookupService = lookupService;
         _permissions = permissions;
      }

      /// <summary>
      /// Shortcut for lookups that need only a title, items, a preselected entry and the
      /// empty-choice flag. AllowUnknown, UnknownItem, filters and layout keep the defaults of
      /// LookupRequest.
      /// </summary>
      private async Task<LookupResult<T>> OpenLookup<T>(string title, IEnumerable<T> items, T currentItem,
         bool allowNull)
      {
         var request = new LookupRequest<T>(title, items, currentItem) {AllowNull = allowNull};
         return await OpenLookup(request);
      }

      /// <summary>
      /// Passes the request straight through and returns the same task without awaiting it, so any
      /// exception from the inner service reaches the caller unchanged.
      /// </summary>
      public Task<LookupResult<T>> OpenLookup<T>(LookupRequest<T> request)
      {
         return _lookupService.OpenLookup(request);
      }

      /// <summary>
      /// Lists the cost categories of a site in an order chosen by transaction type and returns the
      /// chosen CostCategoryId. Categories that have no order value for that type are left out
      /// entirely.
      /// </summary>
      public async Task<LookupResult<string>> LookupCostCategory(string site, string currentCostCategoryId,
         JtTaskTransactionType transactionType, bool allowNull = true)
      {
         var costCategoryRows = await _data.GetCostCategoriesAsync(site);
         // This sequence is never turned into an array, so the Where and OrderBy below run again,
         // and new summaries are built, each time it is enumerated.
         var costCategoryList = costCategoryRows.Select(x => new CostCategorySummary(x));

         // Expense reports are sorted by LovOrderExternal and every other transaction type by
         // LovOrderExpense. Example: a category with LovOrderExternal null and LovOrderExpense 3
         // appears third-ranked for a non-expense type but is absent for ExpenseReport.
         costCategoryList = transactionType == JtTaskTransactionType.ExpenseReport
            ? costCategoryList.Where(i => i.CostCategory.LovOrderExternal != null).OrderBy(
                  i => i.CostCategory.LovOrderExternal)
            : costCategoryList.Where(i => i.CostCategory.LovOrderExpense != null)
               .OrderBy(i => i.CostCategory.LovOrderExpense);

         // Null when the current id is not in the filtered list, for example a category dropped by
         // the null-order rule, and then nothing is preselected.
         var item = costCategoryList.FirstOrDefault(x => x.CostCategory.CostCategoryId == currentCostCategoryId);
         // Map converts the chosen summary back into its id, so callers only ever see the string
         // key.
         return (await OpenLookup(Resources.SelectCostCategory, costCategoryList, item, allowNull)).Map(x => x.CostCategory.CostCategoryId);
      }

      /// <summary>
      /// Lists purchase parts for a contract sorted by part number and returns the chosen PartNo.
      /// An empty choice is not offered.
      /// </summary>
      public async Task<LookupResult<string>> LookupPurchasePart(string contract, string currentPartNo)
      {
         var rows = await _data.GetPurchasePartsAsync(contract);
         var purchasePartSummaries = rows.OrderBy(x => x.PartNo).Select(x => new PurchasePartSummary(x)).ToArray();

         // Exact, case-sensitive match on PartNo; null means the current value is not in the
         // catalogue.
         var item = purchasePartSummaries.FirstOrDefault(x => x.PurchasePart.PartNo == currentPartNo);
         // UnknownItem carries the current part number only when it was not found. Example:
         // currentPartNo "X1" absent from the list gives item null and UnknownItem "X1". Whether
         // such a value can be kept depends on CanEnterUnknownPartDetails.
         var request = new LookupRequest<PurchasePartSummary>(Resources.SelectPurchasePart, purchasePartSummaries, item)
         {
            AllowNull = false,
            AllowUnknown = _permissions.CanEnterUnknownPartDetails(),
            UnknownItem = item == null ? currentPartNo : null
         };

         return (await OpenLookup(request)).Map(x => x.PurchasePart.PartNo);
      }

      /// <summary>
      /// Lists the sites of a company in the order the data handler returns them and hands back the
      /// whole site row rather than only the contract.
      /// </summary>
      public async Task<LookupResult<MobileUserAllowedSiteRow>> LookupContract(string company, string currentContract,
         bool allowNull, bool allowUnknown = false)
      {
         var rows = await _data.GetLocationSitesAsync(company);
         var siteSummaries = rows.Select(x => new MobileUserAllowedSiteSummary(x)).ToArray();

         // Matches on Contract alone, since all rows already belong to the given company.
         var item = siteSummaries.FirstOrDefault(x => x.MobileUserAllowedSite.Contract == currentContract);
         var request = new LookupRequest<MobileUserAllowedSiteSummary>(Resources.Site, siteSummaries, item)
         {
            AllowNull = allowNull,
            AllowUnknown = allowUnknown
         };

         // The selected summary is unwrapped to the MobileUserAllowedSiteRow so the caller can
         // read any of its columns.
         return (await OpenLookup(request)).Map(x => x.MobileUserAllowedSite);
      }

      /// <summary>
      /// Lists inventory parts for a return and returns the chosen part number. The flag widens the
      /// list from one contract to every contract of the same company.
      /// </summary>
      public async Task<LookupResult<string>> LookupReturnsInventoryPart(string contract, string currentPartNo,
         bool lookupInventoryPartsForCompany)
      {
         IEnumerable<InventoryPartRow> inventoryPartRows;
         // In the company case the company is resolved from the contract first, so both data calls
         // run in sequence.
         if (lookupInventoryPartsForCompany)
         {
            var company = await _data.GetCompanyForContract(contract);
            inventoryPartRows = await _data.GetInventoryPartsForCompanyAsync(company, false, false, null);
         }
         else
         {
            inventoryPartRows = await _data.GetInventoryPartsAsync(contract, false, false, null);
         }

         // Sorted by PartNo so the list order does not depend on the query.
         var syncPartDetails = inventoryPartRows.OrderBy(x => x.PartNo).Select(x => new InventoryPartSummary(x)).ToArray();

         var item = syncPartDetails.FirstOrDefault(x => x.SyncPart.PartNo == currentPartNo);
         // Built like the purchase-part request: no empty choice, unknown parts gated by
         // permission, and the current number kept as UnknownItem only when it was not found.
         var request = new LookupRequest<InventoryPartSummary>(Resources.Materials, syncPartDetails, item)
         {
            AllowNull = false,
            AllowUnknown = _permissions.CanEnterUnknownPartDetails(),
            UnknownItem = item == null ? currentPartNo : null
         };

         return (await OpenLookup(request)).Map(x => x.SyncPart.PartNo);
      }

      /// <summary>
      /// Offers the detached spare parts of an equipment spare, optionally led by the given
      /// inventory part itself, and returns the chosen part's InventoryPartRow. equipment is
      /// dereferenced at once; inventory is used only when includeSparePart is true.
      /// </summary>
      public async Task<LookupResult<InventoryPartRow>> LookupDetachedPart(MobileMaterialReqLineRow material,
         InventoryPartRow inventory, EquipmentObjectSpareRow equipment, bool includeSparePart = false)
      {
         // The spare is identified by SpareId and SpareContract of the equipment row.
         var detachedSpareParts = await _data.GetDetachedSpareParts(equipment.SpareId, equipment.SpareContract);

         var items = new List<DetachedPartSummary>();

         if (includeSparePart)
         {
            // A stand-alone structure row whose component is the given inventory part and whose
            // parent spare fields are null, so this entry can sit in the same list as the real
            // detached parts. It is added first and so heads the list.
            var spareStructure = new MobileEquipSpareStructureRow
            {
               AllowDetachedWoMatSite = null,
               ComponentSpareContract = inventory.Contract,
               ComponentSpareId = inventory.PartNo,
               HasStructure = string.Empty,
               SpareContract = null,
               SpareId = null
            };
            var summary = new DetachedPartSummary(material, inventory, equipment, spareStructure);
            items.Add(summary);
         }

         // Each detached part contributes its own inventory row and structure row, while material
         // and equipment are shared by every entry.
         foreach (var detachedSparePart in detachedSpareParts)
         {
            items.Add(new DetachedPartSummary(material, detachedSparePart.InventoryPart, equipment,
               detachedSparePart.SpareStructure));
         }
         // No entry is preselected; AllowNull and AllowUnknown stay at the request defaults.
         var request = new LookupRequest<DetachedPartSummary>(Resources.DetachedQuickIssueTitle, items, null);

         return (await OpenLookup(request)).Map(x => x.InventoryPart);
      }

      /// <summary>
      /// Main parts picker for a work task. It loads inventory parts, decides which sources the
      /// workflow permits, turns those sources into filters and reports which filter the part came
      /// from. It returns null, not a LookupResult, when there is no task or no active work order,
      /// so callers must test for null.
      /// </summary>
      public async Task<LookupResult<InventoryPartSelection>> LookupInventoryPart(string contract,
         string currentPartNo, WorkTask workTask, bool requireOnHand = false, long? activitySeq = null,
         bool overrideZeroStockForItemsWithStructure = false)
      {
         if (workTask == null || workTask.ActiveWorkOrder == null)
         {
            return null;
         }
         // Both stock flags passed below carry the same value.
         var requiredOnHand = requireOnHand;
         // The activity sequence reaches the query only when on-hand stock is required. Example:
         // requireOnHand false with activitySeq 5 gives actSeq null, yet 5 is still put into the
         // returned selection.
         var actSeq = requireOnHand && activitySeq.HasValue ? activitySeq : null;

         var inventoryPartRows = await _data.GetInventoryPartsAsync(contract, requireOnHand, requiredOnHand, actSeq,
            overrideZeroStockForItemsWithStructure);

         var syncPartDetails = inventoryPartRows.OrderBy(x => x.PartNo).Select(x => new InventoryPartSummary(x)).ToArray();

         var currentItem = syncPartDetails.FirstOrDefault(x => x.SyncPart.PartNo == currentPartNo);

         // The title names a single source only when that source is the only one allowed. Any mix
         // of sources, or none, keeps the generic Materials title.
         var title = Resources.Materials;
         // Each workflow action is checked in its own awaited call, in this order, before any
         // filter is built.
         var showPartsFromObjectSpare =
            await _data.IsActionAllowedByWorkflow(workTask, "OBJECT_SPARES");
         var showPartsFromMyStock =
            await _data.IsActionAllowedByWorkflow(workTask, "PARTS_MY_STOCK");
         var showPartsFromProjectStock =
            await _data.IsActionAllowedByWorkflow(workTask, "PARTS_PROJECT_STOCK");
         if (showPartsFromObjectSpare && !showPartsFromMyStock && !showPartsFromProjectStock)
         {
            title = Resources.ObjectSpares;
         }
         else if (showPartsFromProjectStock && !showPartsFromMyStock && !showPartsFromObjectSpare)
         {
            title = Resources.ProjectStock;
         }
         
         var request = new LookupRequest<InventoryPartSummary>(title, syncPartDetails, currentItem)
         {
            AllowNull = false,
            AllowUnknown = _permissions.CanEnterUnknownPartDetails(),
            UnknownItem = currentItem == null ? currentPartNo : null
         };
         
         // Collected in the order all parts, object spares, project stock. Object-spare and
         // project filters can come back null when the work order lacks the data they need, and
         // are then skipped.
         var filters = new List<LookupFilter<InventoryPartSummary>>();

         if (showPartsFromMyStock)
         {
            // Accepts every part, so allowing "my stock" makes the whole loaded list reachable.
            filters.Add(LookupFilter<InventoryPartSummary>.Create(Resources.AllParts, x => true));
         }

         LookupFilter<InventoryPartSummary> sparePartsFilter = null;
         if (showPartsFromObjectSpare)
         {
             sparePartsFilter = await CreateSparePartsFilter(workTask, contract, syncPartDetails);
            if (sparePartsFilter != null)
            {
               filters.Add(sparePartsFilter);
            }
         }

         LookupFilter<InventoryPartSummary> projectPartsFilter = null;
         if (showPartsFromProjectStock)
         {
            projectPartsFilter = await CreateProjectPartsFilter(workTask, contract, syncPartDetails);
            if (projectPartsFilter != null)
            {
               filters.Add(projectPartsFilter);
            }
         }
         
         // With two or more filters the lookup receives them as filters. With exactly one, its
         // predicate is applied to the items up front and no filter list is sent. With none, the
         // list is emptied. Example: only OBJECT_SPARES allowed and the work order has an object
         // gives one filter, so only object spares are listed; if the work order has no MchCode,
         // the list is empty.
         if (filters.Count > 1)
         {
            request.Filters = filters;
         }
         else
         {
            if (filters.Count == 1 && filters[0].Predicate != null)
            {
               request.Items = request.Items.Where(x => filters[0].Predicate(x)).ToArray();
            }
            else if (filters.Count == 0)
            {
               // An empty list still shows the dialog; whether a typed value can be used then
               // depends on AllowUnknown.
               request.Items = new InventoryPartSummary[] { };
            }
         }

         var result = await OpenLookup(request);

         // Stays None when the user cancels.
         var selectedFilter = SelectedFilterInQuickIssue.None;
         if (!result.Canceled)
         {
            // The project filter is recognised by reference, the all-parts filter by its display
            // name. The object-spare filter matches neither test and leaves None.
            if (result.SelectedFilter == projectPartsFilter)
            {
               selectedFilter = SelectedFilterInQuickIssue.ProjectParts;
            }
            else if (result.SelectedFilter.Name == Resources.AllParts)
            {
               selectedFilter = SelectedFilterInQuickIssue.AllParts;
            }
         }

         // The selection carries the original activitySeq argument, not the value that reached the
         // query.
         return result.Map(x => InventoryPartSelection.Create(x.SyncPart.Contract, x.SyncPart.PartNo, activitySeq, selectedFilter));
      }

      /// <summary>
      /// Builds a filter that keeps only parts registered as spares of the work order's object, or
      /// returns null when the object's contract is blank or its MchCode is empty.
      /// </summary>
      private async Task<LookupFilter<InventoryPartSummary>> CreateSparePartsFilter(WorkTask workTask, string contract, IEnumerable<InventoryPartSummary> syncPartDetails)
      {
         if (string.IsNullOrWhiteSpace(workTask?.ActiveWorkOrder?.MchCodeContract) ||
             string.IsNullOrEmpty(workTask?.ActiveWorkOrder?.MchCode))
         {
            return null;
         }

         // Spare rows are read once, before the loop, and reused for every part.
         var sparePartRows = await _data.GetObjectSparePartsAsync(workTask.ActiveWorkOrder.MchCodeContract, workTask.ActiveWorkOrder.MchCode);
         var sparePartParts = new HashSet<InventoryPartSummary>();
         // Without a contract a part matches any spare row with the same SpareId. With a contract
         // the spare row must also belong to that contract. Example: contract "S1" and a spare row
         // for part P7 under contract "S2" leaves P7 out.
         foreach (var part in syncPartDetails)
         {
            if (string.IsNullOrEmpty(contract))
            {
               if (sparePartRows.Any(x => x.SpareId == part.SyncPart.PartNo))
               {
                  sparePartParts.Add(part);
               }
            }
            else
            {
               if (sparePartRows.Any(x => x.SpareContract == contract && x.SpareId == part.SyncPart.PartNo))
               {
                  sparePartParts.Add(part);
               }
            }

         }

         // The predicate only tests membership in the prepared set, so the comparison work is not
         // repeated each time the filter is applied. It holds the summary instances passed in, so
         // it is meant for items from the same request.
         return LookupFilter<InventoryPartSummary>.Create(Resources.PartsWithObjectSpare,
            x => sparePartParts.Contains(x));
      }

      /// <summary>
      /// Builds a filter that keeps only parts stocked for the work order's project, or returns
      /// null when the work order has no activity sequence.
      /// </summary>
      private async Task<LookupFilter<InventoryPartSummary>> CreateProjectPartsFilter(
         WorkTask workTask, string contract, IEnumerable<InventoryPartSummary> syncPartDetails)
      {
         // GetValueOrDefault turns a missing ActivitySeq into 0, so null and 0 both mean no
         // project filter. LookupInventoryPart has already returned when the work order is
         // missing.
         if (workTask?.ActiveWorkOrder?.ActivitySeq.GetValueOrDefault() == 0)
         {
            return null;
         }

         // Project parts are read by the given contract and the work order's ProjectNo.
         var activityPartRows = await _data.GetInventoryPartsForProjectAsync(contract, workTask.ActiveWorkOrder.ProjectNo);
         var activitySeqPartsSet = new HashSet<InventoryPartSummary>();
         foreach (var part in syncPartDetails)
         {
            // Matching uses the part's own contract and part number, so a project row for the same
            // part number under another contract does not count.
            if (activityPartRows.Any(
               x => x.Contract == part.SyncPart.Contract && x.PartNo == part.SyncPart.PartNo))
            {
               activitySeqPartsSet.Add(part);
            }
         }

         // As with the spare filter, the predicate checks the precomputed set of summary
         // instances.
         return LookupFilter<InventoryPartSummary>.Create(Resources.PartsFromProjectStock,
            x => activitySeqPartsSet.Contains(x));
      }

      /// <summary>
      /// Employees of a company sorted by name; returns the full employee row. No unknown entry can
      /// be typed, since the helper leaves AllowUnknown at its default.
      /// </summary>
      public async Task<LookupResult<MaintEmployeeRow>> LookupEmployee(string company, string employeeNo,
         bool allowNull = true)
      {
         var employeeRows = await _data.GetEmployeesAsync(company);
         var employeeSummaries = employeeRows.OrderBy(x => x.Name).Select(x => new EmployeeSummary(x)).ToArray();

         var item = employeeSummaries.FirstOrDefault(x => x.Employee.EmpNo == employeeNo);

         return (await OpenLookup(Resources.SelectEmployee, employeeSummaries, item, allowNull)).Map(x => x.Employee);
      }

      /// <summary>
      /// Same as LookupEmployee, but the employees come from a contract instead of a company.
      /// </summary>
      public async Task<LookupResult<MaintEmployeeRow>> LookupEmployeeFromContract(string contract, string employeeNo,
         bool allowNull = true)
      {
         var employeeRows = await _data.GetEmployeesForContractAsync(contract);
         var employeeSummaries = employeeRows.OrderBy(x => x.Name).Select(x => new EmployeeSummary(x)).ToArray();

         var item = employeeSummaries.FirstOrDefault(x => x.Employee.EmpNo == employeeNo);

         return (await OpenLookup(Resources.SelectEmployee, employeeSummaries, item, allowNull)).Map(x => x.Employee);
      }

      /// <summary>
      /// Condition codes in data order, returned as the code string; an empty choice is disallowed
      /// unless the caller asks for it.
      /// </summary>
      public async Task<LookupResult<string>> LookupConditionCode(string currentConditionCode, bool allowNull = false)
      {
         var conditionCodeRows = await _data.GetConditionCodesAsync();
         var conditionCodeSummaries = conditionCodeRows.Select(x => new ConditionCodeSummary(x)).ToArray();

         var item =
            conditionCodeSummaries.FirstOrDefault(x => x.ConditionCode.ConditionCode == currentConditionCode);
         var request = new LookupRequest<ConditionCodeSummary>(Resources.ConditionCode, conditionCodeSummaries,
            item)
         {
            AllowNull = allowNull
         };

         return (await OpenLookup(request)).Map(x => x.ConditionCode.ConditionCode);
      }

      /// <summary>
      /// Lists the parts used by transport tasks and returns the chosen item itself rather than a
      /// key. Empty choice is never allowed; unknown entries only when the caller passes true.
      /// </summary>
      public async Task<LookupResult<InventoryTaskLookupItem>> LookupInventoryPart(string partNo = null,
         bool allowUnknown = false)
      {
         var partsRows = await _data.GetTransportTaskPartsAsync();
         var inventoryPartRows = partsRows.Select(x => new InventoryTaskLookupItem(x)).ToArray();
         var currentItem = inventoryPartRows.FirstOrDefault(x => x.PartNo == partNo);

         var request = new LookupRequest<InventoryTaskLookupItem>(Resources.Parts, inventoryPartRows, currentItem)
         {
            AllowNull = false,
            AllowUnknown = allowUnknown
         };

         return await OpenLookup(request);
      }

      /// <summary>
      /// Warehouse locations of a contract, local or remote by flag; the whole location row is
      /// returned.
      /// </summary>
      public async Task<LookupResult<InventoryLocationRow>> LookupWarehouseLocation(string contract,
         bool isRemoteWarehouse, string currentWarehouseLocationNo = null, bool allowNull = false,
         bool allowUnknown = false)
      {
         var rows = await _data.GetWarehouseLocationsAsync(contract, isRemoteWarehouse);
         var inventoryLocationSummaries = rows.Select(x => new InventoryLocationSummary(x)).ToArray();

         // Both contract and location number must match, so the same number under another contract
         // is not preselected.
         var item = inventoryLocationSummaries.FirstOrDefault(x =>
            x.Location.Contract == contract && x.Location.LocationNo == currentWarehouseLocationNo);

         var request = new LookupRequest<InventoryLocationSummary>(Resources.Location, inventoryLocationSummaries,
            item)
         {
            AllowNull = allowNull,
            AllowUnknown = allowUnknown
         };

         return (await OpenLookup(request)).Map(x => x.Location);
      }

      /// <summary>
      /// Locations of a contract and location type; returns only the LocationNo and never allows an
      /// empty choice.
      /// </summary>
      public async Task<LookupResult<string>> LookupInventoryLocation(string contract, string locationType,
         string currentLocationNo)
      {
         var rows = await _data.GetInventoryLocationsAsync(contract, locationType);
         var inventoryLocationSummaries = rows.Select(x => new InventoryLocationSummary(x)).ToArray();

         var item = inventoryLocationSummaries.FirstOrDefault(
            x => x.Location.Contract == contract && x.Location.LocationNo == currentLocationNo);

         var request = new LookupRequest<InventoryLocationSummary>(Resources.Location, inventoryLocationSummaries,
            item)
         {
            AllowNull = false
         };

         return (await OpenLookup(request)).Map(x => x.Location.LocationNo);
      }

      /// <summary>
      /// One entry per distinct LocaNo, each carrying all rows with that number. Entries keep the
      /// order in which each number first appears in the rows, since GroupBy does not sort.
      /// </summary>
      public async Task<LookupResult<MaterialLocationLookupItem>> LookupMaterialLocationLocNo(
         MaterialLocationFilter filter, string currentLocaNo, bool allowNull)
      {
         var rows = await _data.GetAvailableMaterialLocationsAsync(filter);
         var items = rows.GroupBy(x => x.LocaNo)
            .Select(x => new MaterialLocationLookupItem(x.Key, x))
            .ToArray();

         var currentItem = items.FirstOrDefault(x => x.Value == currentLocaNo);

         var request = new LookupRequest<MaterialLocationLookupItem>(Resources.Location, items, currentItem)
         {
            AllowNull = allowNull
         };

         return await OpenLookup(request);
      }

      /// <summary>
      /// Same codes as LookupConditionCode, but the summary is returned unmapped, an empty choice
      /// is always allowed and a layout name is passed to the lookup service. The sequence is left
      /// lazy.
      /// </summary>
      public async Task<LookupResult<ConditionCodeSummary>> LookupMaterialConditionCode(string currentConditionCode)
      {
         var conditionCodeRows = await _data.GetConditionCodesAsync();
         var conditionCodeSummaries = conditionCodeRows.Select(x => new ConditionCodeSummary(x));

         var item =
            conditionCodeSummaries.FirstOrDefault(x => x.ConditionCode.ConditionCode == currentConditionCode);

         var request = new LookupRequest<ConditionCodeSummary>(Resources.ConditionCode, conditionCodeSummaries, item)
         {
            AllowNull = true,
            LayoutName = "ConditionCode"
         };

         return await OpenLookup(request);
      }

      /// <summary>
      /// Lot/batch numbers available for the filter, excluding rows whose LbNo is "*", grouped and
      /// sorted. Example: rows with LbNo "*", "B", "A", "A" give two entries, A with two rows and B
      /// with one. Unknown values depend on permission.
      /// </summary>
      public async Task<LookupResult<MaterialLocationLookupItem>> LookupMaterialLocationLbNo(
         MaterialLocationFilter filter, string currentLbNo, bool allowNull = true)
      {
         var rows = await _data.GetAvailableMaterialLocationsAsync(filter);
         var items = rows.Where(x => x.LbNo != "*").GroupBy(x => x.LbNo)
            .Select(x => new MaterialLocationLookupItem(x.Key, x))
            .OrderBy(x => x.Value)
            .ToArray();

         var currentItem = items.FirstOrDefault(x => x.Value == currentLbNo);

         var request = new LookupRequest<MaterialLocationLookupItem>(Resources.LotBatchNo, items, currentItem)
         {
            AllowNull = allowNull,
            AllowUnknown = _permissions.CanEnterUnknownPartDetails(),
            UnknownItem = currentItem == null ? currentLbNo : null
            
         };
         return await OpenLookup(request);
      }

      /// <summary>
      /// One entry per row, built from WdrNo alone with no grouping, so a number held by several
      /// rows appears several times. The request uses all defaults.
      /// </summary>
      public async Task<LookupResult<MaterialLocationLookupItem>> LookupMaterialLocationWdr(
         MaterialLocationFilter filter, string currentWdr)
      {
         var rows = await _data.GetAvailableMaterialLocationsAsync(filter);
         var items = rows.Select(x => new MaterialLocationLookupItem(x.WdrNo)).OrderBy(x => x.Value).ToArray();
         var currentItem = items.FirstOrDefault(x => x.Value == currentWdr);

         var request = new LookupRequest<MaterialLocationLookupItem>(Resources.WDR, items, currentItem);

         return await OpenLookup(request);
      }

      /// <summary>
      /// Differs from the other LbNo overload only in that the caller decides AllowUnknown and an
      /// empty choice is always allowed. The bool in second place tells the two apart in overload
      /// resolution.
      /// </summary>
      public async Task<LookupResult<MaterialLocationLookupItem>> LookupMaterialLocationLbNo(
         MaterialLocationFilter filter, bool allowUnknown, string currentLbNo)
      {
         var rows = await _data.GetAvailableMaterialLocationsAsync(filter);
         var items = rows.Where(x => x.LbNo != "*").GroupBy(x => x.LbNo)
            .Select(x => new MaterialLocationLookupItem(x.Key, x))
            .OrderBy(x => x.Value)
            .ToArray();

         var currentItem = items.FirstOrDefault(x => x.Value == currentLbNo);

         var request = new LookupRequest<MaterialLocationLookupItem>(Resources.LotBatchNo, items, currentItem)
         {
            AllowNull = true,
            AllowUnknown = allowUnknown,
            UnknownItem = currentItem == null ? currentLbNo : null
         };
         return await OpenLookup(request);
      }

      /// <summary>
      /// Serial numbers available for the filter, excluding "*", one entry per distinct serial in
      /// sorted order; unknown serials depend on permission.
      /// </summary>
      public async Task<LookupResult<MaterialLocationLookupItem>> LookupMaterialLocationSerialNo(
         MaterialLocationFilter filter, string currentSerialNo, bool allowNull = true)
      {
         var rows = await _data.GetAvailableMaterialLocationsAsync(filter);
         var items = rows.Where(x=> x.SerialNo != "*").GroupBy(x => x.SerialNo)
            .Select(x => new MaterialLocationLookupItem(x.Key, x))
            .OrderBy(x => x.Value)
            .ToArray();

         var currentItem = items.FirstOrDefault(x => x.Value == currentSerialNo);

         var request = new LookupRequest<MaterialLocationLookupItem>(Resources.SerialNo, items, currentItem)
         {
            AllowNull = allowNull,
            AllowUnknown = _permissions.CanEnterUnknownPartDetails(),
            UnknownItem = currentItem == null ? currentSerialNo : null
         };
         return await OpenLookup(request);
      }

      /// <summary>
      /// As the previous serial lookup, but the caller decides AllowUnknown and an empty choice is
      /// always allowed.
      /// </summary>
      public async Task<LookupResult<MaterialLocationLookupItem>> LookupMaterialLocationSerialNo(
         MaterialLocationFilter filter, bool allowUnknown, string currentSerialNo)
      {
         var rows = await _data.GetAvailableMaterialLocationsAsync(filter);
         var items = rows.Where(x => x.SerialNo != "*").GroupBy(x => x.SerialNo)
            .Select(x => new MaterialLocationLookupItem(x.Key, x))
            .OrderBy(x => x.Value)
            .ToArray();

         var currentItem = items.FirstOrDefault(x => x.Value == currentSerialNo);

         var request = new LookupRequest<MaterialLocationLookupItem>(Resources.SerialNo, items, currentItem)
         {
            AllowNull = true,
            AllowUnknown = allowUnknown,
            UnknownItem = currentItem == null ? currentSerialNo : null
         };
         return await OpenLookup(request);
      }

      /// <summary>
      /// Serial lookup that also hides serials already reserved by outgoing transport tasks.
      /// </summary>
      public async Task<LookupResult<MaterialLocationLookupItem>> LookupMaterialLocationSerialNoExcludeOutgoingSerialNo(
         MaterialLocationFilter filter, string currentSerialNo, bool allowNull = true)
      {
         var materialRows = await _data.GetAvailableMaterialLocationsAsync(filter);
         // The outgoing tasks are fetched without any site argument; matching to filter.Contract
         // happens in memory below.
         var outgoingTaskLineRowsWithCurrentContract = await _data.GetOutgoingTransportTasksAsync();
         // Serials already on outgoing transport tasks from this site are left out. If the
         // outgoing task data is null, the list comes out unfiltered.
         var serialsInOutingState = outgoingTaskLineRowsWithCurrentContract?.OutgoingTasks.Where(x =>
             x.FromContract == filter.Contract)
            .Select(x => x.SerialNo);
         
         
         // Example: filter.Contract "S1" and an outgoing task from S1 for serial "123" removes
         // every row with serial 123, while outgoing tasks from other sites do not affect the
         // list.
         var items = materialRows.Where(x =>
                x.SerialNo != "*" && (serialsInOutingState == null || !serialsInOutingState.Contains(x.SerialNo))).GroupBy(x => x.SerialNo)
            .Select(x => new MaterialLocationLookupItem(x.Key, x))
            .OrderBy(x => x.Value)
            .ToArray();

         var currentItem = items.FirstOrDefault(x => x.Value == currentSerialNo);

         var request = new LookupRequest<MaterialLocationLookupItem>(Resources.SerialNo, items, currentItem)
         {
            AllowNull = allowNull,
            AllowUnknown = _permissions.CanEnterUnknownPartDetails(),
            UnknownItem = currentItem == null ? currentSerialNo : null
         };
         return await OpenLookup(request);
      }

      /// <summary>
      /// Configuration ids available for the filter, excluding "*", grouped and sorted. UnknownItem
      /// is filled when the current id is missing, but AllowUnknown is not set and stays at the
      /// request default.
      /// </summary>
      public async Task<LookupResult<MaterialLocationLookupItem>> LookupMaterialLocationConfigurationId(
         MaterialLocationFilter filter, string currentConfigurationId, bool allowNull = true)
      {
         var rows = await _data.GetAvailableMaterialLocationsAsync(filter);
         var items = rows.Where(x=> x.ConfigurationId != "*").GroupBy(x => x.ConfigurationId)
            .Select(x => new MaterialLocationLookupItem(x.Key, x))
            .OrderBy(x => x.Value)
            .ToArray();

         var currentItem = items.FirstOrDefault(x => x.Value == currentConfigurationId);

         var request = new LookupRequest<MaterialLocationLookupItem>(Resources.ConfigurationId, items, currentItem)
         {
            AllowNull = allowNull,
            UnknownItem = currentItem == null ? currentConfigurationId : null
         };
         return await OpenLookup(request);
      }


      /// <summary>
      /// Serial numbers that can be returned for a part and lot at a contract, one entry per serial
      /// and sorted. Unlike the stock lookups, no "*" rows are dropped here.
      /// </summary>
      public async Task<LookupResult<MaterialLocationLookupItem>> LookupReturnsSerialNo(string contract, string partNo,
         string lbNo, string currentSerialNo)
      {
         var identities = await _data.GetReturnableSerialTrackedPartIdentities(contract, partNo, lbNo);
         var items = identities.GroupBy(x => x.SerialNo)
            .Select(x => new MaterialLocationLookupItem(x.Key, x))
            .OrderBy(x => x.Value)
            .ToArray();

         var currentItem = items.FirstOrDefault(x => x.Value == currentSerialNo);

         var request = new LookupRequest<MaterialLocationLookupItem>(Resources.SerialNo, items, currentItem)
         {
            AllowNull = true,
            AllowUnknown = _permissions.CanEnterUnknownPartDetails(),
            UnknownItem = currentItem == null ? currentSerialNo : null
         };
         return await OpenLookup(request);
      }

      /// <summary>
      /// Time types for an employee, sorted by description; the full row is returned and matching
      /// uses TimeTypeId.
      /// </summary>
      public async Task<LookupResult<MobileTimeTypeRow>> LookupTimeType(string company, string contract, string empNo,
         string timeTypeId, bool allowNull = true)
      {
         var timeTypeList = await _data.GetTimeTypesForEmployee(company, empNo, contract);
         var timeTypeSummaries = timeTypeList.OrderBy(x => x.TimeTypeDesc).Select(x => new MobileTimeTypeSummary(x))
            .ToArray();

         var item = timeTypeSummaries.FirstOrDefault(x => x.TimeType.TimeTypeId == timeTypeId);

         var request = new LookupRequest<MobileTimeTypeSummary>(Resources.TimeType, timeTypeSummaries, item)
         {
            AllowNull = allowNull
         };

         return (await OpenLookup(request)).Map(x => x.TimeType);
      }


      /// <summary>
      /// Lets the user pick an object or parent object to search by and returns its contract in
      /// Key1 and MchCode in Key2. No entry is preselected and an empty choice is refused. Any
      /// other FindBy value returns null without opening a dialog.
      /// </summary>
      public async Task<LookupResult<FindByKey>> LookupFindBy(FindBy findBy)
      {
         switch (findBy)
         {
            case FindBy.Object:
            {
               var rows = await _data.GetFindByObjectsAsync();
               var items = rows.Select(x => new ObjectSummary(x));
               return (await OpenLookup(Resources.FindBy_Object, items, null, false))
                  .Map(x => new FindByKey {FindBy = findBy, Key1 = x.Object.Contract, Key2 = x.Object.MchCode});
            }
            case FindBy.ParentObject:
            {
               var rows = await _data.GetFindByParentObjectsAsync();
               var items = rows.Select(x => new ObjectSummary(x));
               return (await OpenLookup(Resources.FindBy_ParentObject, items, null, false))
                  .Map(x => new FindByKey {FindBy = findBy, Key1 = x.Object.Contract, Key2 = x.Object.MchCode});
            }
            default:
               return null;
         }
      }

      /// <summary>
      /// Object picker for a new work order, returning the object row with its logically fetched
      /// item class id and source. Without a customer it lists the objects, optionally narrowed to
      /// one location. With a customer it lists the same objects but adds two filters, all objects
      /// and the customer's objects.
      /// </summary>
      public async Task<LookupResult<Tuple<EquipmentObjectRow, string, ItemClassSource>>>
         LookupObjectMchCodeNewWorkOrder(string currentContract, string currentMchCode,
            string currentCustomerNo, string locationId, IUser userInfo, bool allowNull, 
            string createWo = "*")
      {
         if (currentCustomerNo == null)
         {
            // createWo is passed through unchanged, and the location filter below is applied in
            // memory.
            var mchCodeRows = await _data.GetEquipmentObjectAsync(null, createWo, true);
            if (!string.IsNullOrEmpty(locationId))
            {
               mchCodeRows = mchCodeRows.Where(x => x.EquipmentObject.LocationId == locationId);
            }
            var objectSummaries = mchCodeRows.OrderBy(x => x.EquipmentObject.MchCode)
               .Select(x => new ObjectSummary(x.EquipmentObject, 0,
                  x.LogicalFetchItemClassId, x.LogicalFetchItemClassSource, x.ObjectAddr)).ToArray();
            // Preselection needs both MchCode and Contract to match.
            var item =
               objectSummaries.FirstOrDefault(
                  x => x.Object.MchCode == currentMchCode && x.Object.Contract == currentContract);


            var request = new LookupRequest<ObjectSummary>(Resources.Objects, objectSummaries, item)
            {
               AllowNull = allowNull,
               AllowUnknown = _permissions.CanEnterUnknownObjectId()
            };

            return (await OpenLookup(request)).Map(
               x => new Tuple<EquipmentObjectRow, string, ItemClassSource>(x.Object, x.LogicalFetchedItemClassId, x.LogicalFetchedItemClassSource));
         }

         {
            // The customer's objects are known only by MchCode, so an object passes the customer
            // filter whatever its contract. userInfo is dereferenced only in this branch.
            var partyRows = await _data.GetEquipmentObjectPartiesAsync(currentCustomerNo);
            var allowed = partyRows.Select(a => a.MchCode).ToArray();

            var mchCodeRows = await _data.GetEquipmentObjectAsync(null, createWo, true);
            if (!string.IsNullOrEmpty(locationId))
            {
               mchCodeRows = mchCodeRows.Where(x => x.EquipmentObject.LocationId == locationId);
            }
            var objectSummaries = mchCodeRows.OrderBy(x => x.EquipmentObject.MchCode)
               .Select(x => new ObjectSummary(x.EquipmentObject, 0, x.LogicalFetchItemClassId, x.LogicalFetchItemClassSource, x.ObjectAddr))
               .ToArray();

            var item =
                objectSummaries.FirstOrDefault(
                   x => x.Object.MchCode == currentMchCode && x.Object.Contract == currentContract);

            var request = new LookupRequest<ObjectSummary>(Resources.Objects, objectSummaries, item)
            {
               AllowNull = allowNull,
               AllowUnknown = _permissions.CanEnterUnknownObjectId()
            };

            // The two arrays hold the same pair of filters in opposite order. Customer users get
            // the customer filter first, all other users get all objects first.
            var allFilter = new[]
            {
                LookupFilter<ObjectSummary>.Create(Resources.AllObjects, x => true),
                LookupFilter<ObjectSummary>.Create(Resources.ObjectsForCustomer,
                    x => allowed.Contains(x.Object.MchCode))
            };

            var customerObjectFilter = new[]
            {
                LookupFilter<ObjectSummary>.Create(Resources.ObjectsForCustomer,
                    x => allowed.Contains(x.Object.MchCode)),
                LookupFilter<ObjectSummary>.Create(Resources.AllObjects, x => true)
            };

            request.Filters = userInfo.MobileUserType == UserType.Customer ? customerObjectFilter : allFilter;

            return (await OpenLookup(request)).Map(
               x => new Tuple<EquipmentObjectRow, string, ItemClassSource>(x.Object, x.LogicalFetchedItemClassId, x.LogicalFetchedItemClassSource));
         }
      }

      /// <summary>
      /// Objects of one contract, matched and returned by MchCode only. An empty choice is refused,
      /// and a current code not in the list is kept as UnknownItem, with unknown ids gated by
      /// permission.
      /// </summary>
      public async Task<LookupResult<string>> LookupObjectMchCode(string contract, string currentMchCode)
      {
         var mchCodeRows = await _data.GetEquipmentObjectAsync(contract, "*", false);
         var objectSummaries = mchCodeRows.OrderBy(x => x.EquipmentObject.MchCode)
            .Select(x => new ObjectSummary(x.EquipmentObject, 0, x.ObjectAddr)).ToArray();
         var item = objectSummaries.FirstOrDefault(x => x.Object.MchCode == currentMchCode);


         var request = new LookupRequest<ObjectSummary>(Resources.Objects, objectSummaries, item)
         {
            AllowNull = false,
            AllowUnknown = _permissions.CanEnterUnknownObjectId(),
            UnknownItem = item == null ? currentMchCode : null
         };
         return (await OpenLookup(request)).Map(x => x.Object.MchCode);
      }

      /// <summary>
      /// Objects from every contract that pass createWo, matched on MchCode and Contract together.
      /// Unlike the single-contract overload it sets no UnknownItem.
      /// </summary>
      public async Task<LookupResult<Tuple<EquipmentObjectRow, string, ItemClassSource>>>
         LookupObjectMchCode(string currentContract, string currentMchCode, bool allowNull, 
            string createWo = "*")
      {
         var mchCodeRows = await _data.GetEquipmentObjectAsync(null, createWo, true);
         var objectSummaries = mchCodeRows.OrderBy(x => x.EquipmentObject.MchCode)
            .Select(x => new ObjectSummary(x.EquipmentObject, 0,
               x.LogicalFetchItemClassId, x.LogicalFetchItemClassSource, x.ObjectAddr)).ToArray();
         var item =
            objectSummaries.FirstOrDefault(
               x => x.Object.MchCode == currentMchCode && x.Object.Contract == currentContract);


         var request = new LookupRequest<ObjectSummary>(Resources.Objects, objectSummaries, item)
         {
            AllowNull = allowNull,
            AllowUnknown = _permissions.CanEnterUnknownObjectId()
         };

         return (await OpenLookup(request)).Map(
            x => new Tuple<EquipmentObjectRow, string, ItemClassSource>(x.Object, x.LogicalFetchedItemClassId, x.LogicalFetchedItemClassSource));
      }

      /// <summary>
      /// Maintenance organisations of a site sorted by OrgCode, returned as summaries. No empty
      /// choice is offered, and a current code not in the list is kept as UnknownItem while
      /// AllowUnknown stays at the request default.
      /// </summary>
      public async Task<LookupResult<MaintenanceSummary>> LookupOrganization(string contractNo, string currentOrgCode,
         bool allowNull = true)
      {
         var organizations = await _data.GetMaintenanceOrganization(contractNo);
         var organizationSummaries = organizations.OrderBy(x => x.OrgCode)
            .Select(x => new MaintenanceSummary(x.OrgCode, x.Description, x.Contract)).ToArray();

         var item = organizationSummaries.FirstOrDefault(x => x.OrgNo == currentOrgCode);
         var request = new LookupRequest<MaintenanceSummary>(Resources.Organization, organizationSummaries, item)
         {
            AllowNull = false,
            UnknownItem = item == null ? currentOrgCode : null
         };
         return await OpenLookup(request);
      }

      /// <summary>
      /// Customer picker for a new work order. With no object chosen it lists every customer by
      /// name. With an object it lists only the customers that are parties of that object, for
      /// example parties C1 and C3 limit the list to those two.
      /// </summary>
      public async Task<LookupResult<CustomerRow>> LookupCustomerNewWorkOrder(string currentCustomerNo,
         string currentContract, string currentMchCode,
         bool allowNull)
      {
         if (currentMchCode == null)
         {
            var rows = await _data.GetCustomer();
            var summaries = rows.OrderBy(x => x.Name).Select(x => new CustomerSummary(x)).ToArray();

            var currCustomer = summaries.FirstOrDefault(x => x.Customer.CustomerId == currentCustomerNo);
            var request = new LookupRequest<CustomerSummary>(Resources.Organization, summaries, currCustomer)
            {
               AllowNull = allowNull,
               UnknownItem = currCustomer == null ? currentCustomerNo : null
            };
            return (await OpenLookup(request)).Map(x => x.Customer);
         }
         
         {
            var partyRows = await _data.GetEquipmentObjectPartiesAsync(currentContract, currentMchCode);
            var allowed = partyRows.Select(a => a.Identity).ToArray();

            // Sorting before the Where keeps the name order, because Where preserves sequence
            // order.
            var partyCustRows = (await _data.GetCustomer()).OrderBy(x => x.Name).Where(
               a => allowed.Contains(a.CustomerId)).ToArray();
            var partyCustSummaries = partyCustRows.Select(x => new CustomerSummary(x)).ToArray();

            var partyCurrCustomer = partyCustSummaries.FirstOrDefault(x => x.Customer.CustomerId == currentCustomerNo);
            var partyRequest = new LookupRequest<CustomerSummary>(Resources.Organization, partyCustSummaries,
               partyCurrCustomer)
            {
               AllowNull = allowNull,
               UnknownItem = partyCurrCustomer == null ? currentCustomerNo : null
            };
            return (await OpenLookup(partyRequest)).Map(x => x.Customer);
         }
      }
      
      /// <summary>
      /// Every customer sorted by name. A current id not found is kept as UnknownItem, and the
      /// CustomerRow is returned.
      /// </summary>
      public async Task<LookupResult<CustomerRow>> LookupCustomer(string currentCustomerNo, bool allowNull)
      {
         var rows = await _data.GetCustomer();
         var summaries = rows.OrderBy(x => x.Name).Select(x => new CustomerSummary(x)).ToArray();

         var currCustomer = summaries.FirstOrDefault(x => x.Customer.CustomerId == currentCustomerNo);
         var request = new LookupRequest<CustomerSummary>(Resources.Organization, summaries, currCustomer)
         {
            AllowNull = allowNull,
            UnknownItem = currCustomer == null ? currentCustomerNo : null
         };
         return (await OpenLookup(request)).Map(x => x.Customer);
      }

      /// <summary>
      /// Document classes that can be uploaded, returned as the chosen DocClass. When no class or
      /// "*" is given, the first class flagged MobileDefault is preselected.
      /// </summary>
      public async Task<LookupResult<string>> LookupMobileDocClass(string documentClass, bool allowNull = false)
      {
         var mobileDocClasses = await _data.GetUploadMobileDocClass();
         var docClassSummaries = mobileDocClasses.Select(x => new MobileDocClassSummary(x)).ToArray();

         var sMDCDocClass = documentClass;

         if (string.IsNullOrEmpty(documentClass) || documentClass.Equals("*"))
         {
            // Example: classes A (no default) and B (default) with documentClass "*" preselects B.
            // If no class is flagged, the original value is kept and, unless it names a class,
            // nothing is preselected.
            var sMDCDefaultValue = mobileDocClasses
               .Where(x => x.MobileDefault == FndBoolean.True)
               .Select(x => x.DocClass).FirstOrDefault();

            if (!string.IsNullOrEmpty(sMDCDefaultValue))
            {
               sMDCDocClass = sMDCDefaultValue;
            }
         }

         var item = docClassSummaries.FirstOrDefault(x => x.MobDocClass.DocClass == sMDCDocClass);
         var request = new LookupRequest<MobileDocClassSummary>(Resources.MobileDocumentClass, docClassSummaries,
            item)
         {
            AllowNull = allowNull
         };

         return (await OpenLookup(request)).Map(x => x.MobDocClass.DocClass);
      }

      /// <summary>
      /// Fault types for an item class, narrowed by the chosen symptom and cause in the data call
      /// and sorted by description; the full row is returned.
      /// </summary>
      public async Task<LookupResult<FaultTypeRow>> LookupFaultType(string itemClassId, string faultType,
         string selectedSymptom, string selectedCause, bool allowNull = true)
      {
         var faultTypeList = await _data.GetFaultTypes(itemClassId, selectedSymptom, selectedCause);
         var faultTypeSummaries = faultTypeList.OrderBy(x => x.TypeDescription).Select(x => new FaultTypeSummary(x))
            .ToArray();

         var item = faultTypeSummaries.FirstOrDefault(x => x.FaultType.ErrType == faultType);

         return (await OpenLookup(Resources.FaultType, faultTypeSummaries, item, allowNull)).Map(x => x.FaultType);
      }

      /// <summary>
      /// Symptoms for an item class and fault type, optionally narrowed in memory to one function
      /// id and sorted by description. An empty choice is always allowed.
      /// </summary>
      public async Task<LookupResult<SymptomRow>> LookupErrorSymptom(string itemClassId, string errType,
         string symptom, string itemClassfunctionId = null)
      {
         var symptomsList = await _data.GetErrSymptomsAsync(itemClassId, errType);

         if (!string.IsNullOrEmpty(itemClassfunctionId))
         {
            symptomsList =
               symptomsList.Where(x => x.FunctionId == itemClassfunctionId);
         }

         var symptomSummaries = symptomsList.OrderBy(x => x.SymptonDescription)
            .Select(x => new SymptomSummary(x))
            .ToArray();

         var item = symptomSummaries.FirstOrDefault(x => x.Symptom.ErrSymptom == symptom);

         var request = new LookupRequest<SymptomSummary>(Resources.Symptom, symptomSummaries, item)
         {
            AllowNull = true
         };

         return (await OpenLookup(request)).Map(x => x.Symptom);
      }

      /// <summary>
      /// Causes mirror the symptom lookup: the same optional function-id filter, sorting by
      /// description and an empty choice always allowed.
      /// </summary>
      public async Task<LookupResult<CauseRow>> LookupErrorCause(string itemClassId, string errType,
         string errCause, string itemClassfunctionId = null)
      {
         var causesList =
            await _data.GetErrCausesAsync(itemClassId, errType);

         if (!string.IsNullOrEmpty(itemClassfunctionId))
         {
            causesList = causesList.
               Where(x => x.FunctionId == itemClassfunctionId);
         }

         var causeSummaries = causesList.OrderBy(x => x.CauseDescription).Select(x => new CauseSummary(x)).ToArray();

         var item = causeSummaries.FirstOrDefault(x => x.Cause.ErrCause == errCause);

         var request = new LookupRequest<CauseSummary>(Resources.Causes, causeSummaries, item)
         {
            AllowNull = true
         };

         return (await OpenLookup(request)).Map(x => x.Cause);
      }

      /// <summary>
      /// Only item classes in the active state are listed, sorted by id, so an inactive current
      /// class is never preselected.
      /// </summary>
      public async Task<LookupResult<ItemClassRow>> LookupItemClass(string itemClassId, bool allowNull = true)
      {
         var rows = await _data.GetItemClassAsync();
         var filtered = rows.Where(x => x.Objstate == ItemClassStates.Active);
         var itemClassSummaries = filtered.OrderBy(x => x.ItemClassId).Select(x => new ItemClassSummary(x)).ToArray();
         var item = itemClassSummaries.FirstOrDefault(x => x.ItemClass.ItemClassId == itemClassId);

         return (await OpenLookup(Resources.ItemClass, itemClassSummaries, item, allowNull)).Map(x => x.ItemClass);
      }

      /// <summary>
      /// Location addresses sorted by LocationId, with an empty choice allowed; the summary itself
      /// is returned.
      /// </summary>
      public async Task<LookupResult<LocationPartyAddressSummary>> LookupLocationPartyAddress(string currentLocationId)
      {
         var rows = await _data.GetPositionAddressesAsync();
         var locationRows = rows.OrderBy(x => x.LocationId).Select(x => new LocationPartyAddressSummary(x)).ToArray();

         var item = locationRows.FirstOrDefault(x => x.LocationPartyAddress.LocationId == currentLocationId);

         return await OpenLookup(Resources.Location, locationRows, item, true);
      }

      /// <summary>
      /// Resource groups for a user, time type, company and contract, sorted by description; the
      /// group row is returned.
      /// </summary>
      public async Task<LookupResult<MobileResourceGroupRow>> LookupResourceGroup(string userId, string timeTypeId,
         string company, string contract, bool allowNull = false)
      {
         var rows = await _data.GetResourceGroupsAsync(userId, timeTypeId, company, contract);
         var mobileResourceGroupSummaries = rows.OrderBy(x => x.ResourceGroupDescription)
            .Select(x => new MobileResourceGroupSummary(x)).ToArray();

         // There is no current-value parameter, so the first group in description order is
         // preselected, or none when the list is empty.
         var item = mobileResourceGroupSummaries.FirstOrDefault();


         var request = new LookupRequest<MobileResourceGroupSummary>(Resources.ResourceGroups,
            mobileResourceGroupSummaries, item)
         {
            AllowNull = allowNull
         };

         return (await OpenLookup(request)).Map(x => x.MobileResourceGroup);
      }

      /// <summary>
      /// Steps of a task sorted by sequence; the chosen step's TaskStepSeq is returned. An empty
      /// choice is allowed.
      /// </summary>
      public async Task<LookupResult<long>> LookupTaskStep(long taskStep, long? currentTaskStepSeq)
      {
         var rows = await _data.GetTaskStepsAsync(taskStep);
         var taskStepSummaries = rows.OrderBy(x => x.JtTaskStep.TaskStepSeq)
            .Select(x => new TaskStepSummary(x.JtTaskStep, x.EquipmentObject)).ToArray();

         // Preselection happens only when a current sequence is given; a sequence not in the list
         // also leaves nothing preselected.
         var item = currentTaskStepSeq != null
            ? taskStepSummaries.FirstOrDefault(
               x => x.TaskStep.TaskStepSeq == currentTaskStepSeq)
            : null;


         var request = new LookupRequest<TaskStepSummary>(Resources.SelectTaskStep, taskStepSummaries, item)
         {
            AllowNull = true
         };

         return (await OpenLookup(request)).Map(x => x.TaskStep.TaskStepSeq);
      }
   }
}
