using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.Models.Apps;
using Weltador.Mobile.MWorkOrder.Localisation;
using WelriVio.Business;
using WelriVio.Business.Models.Apps;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.UI.Observables;

namespace Weltador.Mobile.MWorkOrder.Data.Services
{
    public class DataHandler : DataAccessor<AppsDataContext>, IDataHandler
    {
        /// <summary>
        /// Get all On Hold Cause values.
        /// </summary>
        /// <returns>On hold cause values.</returns>
        public async Task<Reason[]> GetOnHoldCauseAsync()
        {
            // Each on-hold cause row maps to a Reason with the cause code and its description as
            // the last two arguments.
            return await this.ReadDataAsync(ctx => ctx.OnHoldCauses
                .Select(onHold => new Reason(
                    onHold.RowId,
                    onHold.HandlerMethod,
                    onHold.ObjId,
                    onHold.ObjVersion,
                    onHold.OnHoldCause,
                    onHold.OnHoldCauseDesc)).ToArray());
        }

        /// <summary>
        /// Get all JtIncompletionCause values.
        /// </summary>
        /// <returns>Incompletion cause values.</returns>
        public async Task<Reason[]> GetJtIncompleteCauseAsync()
        {
            // Incompletion causes use the same Reason shape as on-hold causes, so callers can
            // treat both lists alike.
            return await this.ReadDataAsync(ctx => ctx.JtIncompletionCauses
                .Select(incomplete => new Reason(
                    incomplete.RowId,
                    incomplete.HandlerMethod,
                    incomplete.ObjId,
                    incomplete.ObjVersion,
                    incomplete.IncompletionCause,
                    incomplete.Description)).ToArray());
        }

        /// <summary>
        /// Get the Ids of the active web, Ee and apk integrations, ordered by display order.
        /// </summary>
        /// <returns>Available integration Ids.</returns>
        public async Task<string[]> GetGoToOptionsAsync()
        {
            // Only active integrations of the Web, Ee or Apk feature type are returned. Rows are
            // ordered by DisplayOrder before being projected to their ids.
            return await this.ReadDataAsync(
               ctx => ctx.MobileIntegrations
                   .Where(mi => mi.Active == FndBoolean.True &&
                       (mi.FeatureType == MobileExtFeatureType.Web ||
                        mi.FeatureType == MobileExtFeatureType.Ee ||
                        mi.FeatureType == MobileExtFeatureType.Apk))
                   .OrderBy(mi => mi.DisplayOrder)
                   .ToArray()).ContinueWith(
                            t => t.Result
                                .Select(row => row.Id)
                                .ToArray());
        }

        /// <summary>
        /// Get MobileSettingKey
        /// </summary>
        /// <returns> Array of MobileSettingKeyRow objects.</returns>
        public async Task<MobileSettingKeyRow[]> GetMobileSettingKeyAsync()
        {
            return await this.ReadDataAsync(
               ctx => ctx.MobileSettingKeys
                   .ToArray());
        }

        /// <summary>
        /// Get MobileExtendedFeature 
        /// </summary>
        /// <returns> Array of MobileExtendedFeatureRow objects.</returns>
        public async Task<MobileExtendedFeatureRow[]> GetAllMobileExtendedFeatureAsync()
        {
            return await this.ReadDataAsync(
               ctx => ctx.MobileExtendedFeatures
                   .ToArray());
        }

        /// <summary>
        /// Get all Confirmation Setting option types
        /// </summary>
        /// <returns>Supported option values.</returns>
        public async Task<string[]> GetHomeConfSettingTypeOptionsAsync()
        {
            // The rows are materialised before ordering so the sort runs in memory. Ordering by
            // "OptOrder == null" sorts false before true, so options with an order come first by
            // that order and options without one come last.
            return await this.ReadDataAsync(
                ctx => ctx.MobileHomeConfTypeOptions
                    .Where(x => x.UsedInApplication == FndBoolean.True)
                    .ToArray()
                    .OrderBy(x => x.OptOrder == null)
                    .ThenBy(x => x.OptOrder)
                    .Select(x => x.Id)
                    .ToArray());
        }

        /// <summary>
        /// Get the location ids, sorted ignoring case.
        /// </summary>
        public async Task<string[]> GetLocationsIdAsync()
        {
            // The sort uses the current culture ignoring case, so "b" and "B" sort together, and
            // the order depends on the device culture. Array.Sort is not stable, so ids that
            // differ only in case may come back in either order.
            return await this.ReadDataAsync(ctx => ctx.LocationPartyAddresses.ToArray()).ContinueWith(
                t =>
                {
                    var result = t.Result;
                    Array.Sort(result, (x, y) => string.Compare(x.LocationId, y.LocationId, StringComparison.CurrentCultureIgnoreCase));

                    return result;
                }).ContinueWith(
                    t => t.Result
                        .Select(x => x.LocationId)
                        .ToArray());
        }

        /// <summary>
        /// Get the inventory parts with their available quantities.
        /// </summary>
        public async Task<Tuple<InventoryPartRow, double?>[]> GetInventoryLocationsAsync()
        {
            return await this.ReadDataAsync(ctx =>
            {
                // select all locations and get their quantities (for faster processing)
                var locations = ctx.MobileMaterialLocations
                    .Select(x => new { x.Contract, x.PartNo, x.QtyOnhand, x.QtyReserved })
                    .ToArray();

                // function to find a quantity value by given part
                Func<InventoryPartRow, double?> fnGetPartQuantity = sp =>
                {
                    // Each location row adds on-hand minus reserved, with a missing quantity read
                    // as zero and a negative result clamped to zero, so an over-reserved location
                    // adds nothing. Example: rows (10, 4) and (3, 7) give 6 + 0 = 6.
                    var qty = locations
                        .Where(x => x.Contract == sp.Contract && x.PartNo == sp.PartNo)
                        .Sum(x => Math.Max(0.0, (x.QtyOnhand ?? 0.0) - (x.QtyReserved ?? 0.0)));

                    // A part whose available quantity sums to zero, or that has no matching
                    // location row, gets null rather than 0.
                    return qty == 0.0 ? (double?)null : qty;
                };

                // Parts are materialised first so the quantity lookup runs in memory against the
                // preloaded location array. Every inventory part is returned, including those with
                // no stock.
                return ctx.InventoryParts.ToArray().Select(sp => Tuple.Create(sp, fnGetPartQuantity(sp))).ToArray();
            });
        }

        /// <summary>
        /// Gets Object measurement data joined with the equipment objects on Contract and MchCode.
        /// </summary>
        /// <returns>Object measurement list.</returns>
        public async Task<ObjectMeasurement[]> GetObjectMeasurementAsync()
        {
            return await this.ReadDataAsync(
                ctx =>
                {
                    // This is an inner join on Contract and MchCode, so measurements with no
                    // matching equipment object are left out.
                    IQueryable<ObjectMeasurement> objectMeasurements =
                        from mom in ctx.MobileObjectMeasurements
                        join eo in ctx.EquipmentObjects on new { mom.Contract, mom.MchCode } equals
                            new { eo.Contract, eo.MchCode }
                        select new ObjectMeasurement(mom, eo);

                    return objectMeasurements.ToArray();
                });
        }

        /// <summary>
        /// Get by ExtendedId
        /// </summary>
        /// <param name="extendedId">Extended Id.</param>
        /// <returns><c>MobileExtendedFeatureRow</c> or NULL.</returns>
        public async Task<MobileExtendedFeatureRow> GetMobileExtendedFeatureAsync(string extendedId)
        {
            // Returns null when no feature has this id.
            return await this.ReadDataAsync(ctx =>
                IQueryableExtensions.FirstOrDefault(
                    from efr in ctx.MobileExtendedFeatures
                    where efr.Id == extendedId
                    select efr));
        }

        /// <summary>
        /// Gets MobileSettingKey by key and ObjVersion.
        /// </summary>
        /// <returns><c>MobileSettingKeyRow</c> or NULL.</returns>
        public async Task<MobileSettingKeyRow> GetMobileSettingKeyAsync(string key, string objVersion)
        {
            // Both the key and the ObjVersion must match. Returns null when no row matches.
            return await this.ReadDataAsync(
               ctx => IQueryableExtensions.FirstOrDefault(
                   from msr in ctx.MobileSettingKeys
                   where msr.Key == key && msr.ObjVersion == objVersion
                   select msr));
        }

        /// <summary>
        /// Get the selectable incompletion causes and cancel task causes, each led by an empty item.
        /// </summary>
        /// <returns>EiSelectableData</returns>
        public async Task<EiSelectableData> GetEiSelectableDataAsync()
        {
            return await this.ReadDataAsync(ctx =>
            {
                // An empty item with a null value sits at index 0 so the list offers a "no
                // selection" choice ahead of the database causes.
                var incompletionCauses = new List<SelectableItem<string>>(
                    new[]
                    {
                        SelectableItem<string>.Create<string>(string.Empty, null)
                    });
                incompletionCauses.AddRange(
                    from i in ctx.JtIncompletionCauses
                    select new SelectableItem<string>(i.Description, i.IncompletionCause));

                // Like the incompletion list, this one starts with an empty item whose value is
                // null.
                var cancelTaskCauses = new List<SelectableItem<string>>(
                    new[]
                    {
                        SelectableItem<string>.Create<string>(string.Empty, null)
                    });
                cancelTaskCauses.AddRange(
                    from i in ctx.CancelTaskCauses
                    select new SelectableItem<string>(i.CancelTaskCauseDesc, i.CancelTaskCause));

                return new EiSelectableData
                {
                    IncompletionCause = incompletionCauses,
                    CancelTaskCauses = cancelTaskCauses
                };
            });
        }

        /// <summary>
        /// Get Mobile Resource Groups as a Dictionary of MobileResourceGroupRow by resource group.
        /// </summary>
        /// <returns> Dictionary of MobileResourceGroupRow</returns>
        public Dictionary<string, MobileResourceGroupRow> GetMobileResourcesGroupRowAsDictionary()
        {
           // Rows are grouped by ResourceGroup and only the first row of each group is kept, so
           // duplicate groups cannot make ToDictionary throw. Later rows for the same group are
           // ignored. This method reads synchronously, unlike the rest of the class.
           return this.ReadData(
                ctx => ctx.MobileResourceGroups.ToArray().GroupBy(x => x.ResourceGroup).SelectMany(g => g.Take(1), (dic, v) => new { dic.Key, Value = v }).ToDictionary(g => g.Key, g => g.Value));
        }

        /// <summary>
        /// Get all mobile resource groups.
        /// </summary>
        public async Task<MobileResourceGroupRow[]> GetMobileResourceGroupsRowAsync()
        {
            return await this.ReadDataAsync(ctx => ctx.MobileResourceGroups.ToArray());
        }

        /// <summary>
        /// Get the rows of a resource group.
        /// </summary>
        /// <returns>IEnumarable of MobileResourceGroupRow.</returns>
        public async Task<IEnumerable<MobileResourceGroupRow>> GetMobileResourcesGroupRowAsync(string resourceGroupId)
        {
            // The query is handed back without being materialised, so it is evaluated only when
            // the caller enumerates it.
            return await this.ReadDataAsync(
                ctx =>
                    from mrgr in ctx.MobileResourceGroups
                    where mrgr.ResourceGroup == resourceGroupId
                    select mrgr);
        }


        /// <summary>
        /// Save MobileSettingKey record.
        /// </summary>
        /// <param name="setting">MobileSettingKey record.</param>
        /// <param name="userId">Current user.</param>
        /// <returns><c>true</c> if successful.</returns>
        public async Task<bool> SaveMobileSettingKeyRecordAsync(MobileSettingKeyRow setting, string userId)
        {
            // The delete runs before the create inside one write. The delete targets
            // MobileHomeSettings by key, while the insert goes into MobileSettingKeys.
            return await this.WriteDataAsync(
                async ctx =>
                {
                    Log.Debug(LogArea.Apps, "Saving the Confirmation Settings for the user: " + userId);
                    // Delete the records with the setting's key.
                    await ctx.ExecuteCommandAsync(
                        ctx.MobileHomeSettings.Delete().Where(row => row.Key == setting.Key));

                    // Insert the setting object
                    return await ctx.MobileSettingKeys.Create(setting);
                });
        }

        /// <summary>
        /// Create MobileSettingKey record.
        /// </summary>
        /// <param name="setting">MobileSettingKey record.</param>
        /// <param name="userId">Current user.</param>
        /// <returns><c>true</c> if successful.</returns>
        public async Task<bool> CreateMobileSettingKeyRecordAsync(MobileSettingKeyRow setting, string userId)
        {
            // This body is the same as SaveMobileSettingKeyRecordAsync: delete home settings with
            // the key, then create the setting key row.
            return await this.WriteDataAsync(
                async ctx =>
                {
                    Log.Debug(LogArea.Apps, "Saving the Confirmation Settings for the user: " + userId);
                    // Delete the records with the setting's key.
                    await ctx.ExecuteCommandAsync(
                        ctx.MobileHomeSettings.Delete().Where(row => row.Key == setting.Key));

                    // Insert the setting object
                    return await ctx.MobileSettingKeys.Create(setting);
                });
        }

        /// <summary>
        /// Get the inventory parts with their available quantities.
        /// </summary>
        public async Task<IEnumerable<System.Tuple<InventoryPartRow, double?>>> GetInventoryPartsAsync()
        {
            return await this.ReadDataAsync(ctx =>
            {
                // select all locations and get their quantities (for faster processing)
                var locations = ctx.MobileMaterialLocations
                    .Select(x => new { x.Contract, x.PartNo, x.QtyOnhand, x.QtyReserved })
                    .ToArray();

                // function to find a quantity value by given part
                Func<InventoryPartRow, double?> fnGetPartQuantity = sp =>
                {
                    // Same rule as in GetInventoryLocationsAsync: per-location on-hand minus
                    // reserved, missing values read as zero, each term floored at zero before
                    // summing.
                    var qty = locations
                        .Where(x => x.Contract == sp.Contract && x.PartNo == sp.PartNo)
                        .Sum(x => Math.Max(0.0, (x.QtyOnhand ?? 0.0) - (x.QtyReserved ?? 0.0)));

                    // Zero available quantity, including no matching location, becomes null.
                    return qty == 0.0 ? (double?)null : qty;
                };

                return ctx.InventoryParts.ToArray().Select(sp => Tuple.Create(sp, fnGetPartQuantity(sp))).ToArray();
            });
        }

        /// <summary>
        /// Get the distinct item class ids of the inventory parts, ordered by description.
        /// </summary>
        public async Task<string[]> GetInventoryLocationPartsIdAsync()
        {
            // Distinct is applied to the (id, description) pair in memory after materialising. An
            // id stored with two different descriptions therefore appears twice.
            return await this.ReadDataAsync(ctx => ctx.InventoryParts
                .Select(x => new { x.ItemClassId, x.ItemClassDescription })
                .ToArray()
                .Distinct().OrderBy(x => x.ItemClassDescription)
                .Select(x => x.ItemClassId)
                .ToArray());
        }

        /// <summary>
        /// Get the inventory parts with their available quantities for inventory location parts.
        /// </summary>
        public async Task<Tuple<InventoryPartRow, double?>[]> GetInventoryLocationPartsAsync()
        {
            return await this.ReadDataAsync(ctx =>
            {
                // select all locations and get their quantities (for faster processing)
                var locations = ctx.MobileMaterialLocations
                    .Select(x => new { x.Contract, x.PartNo, x.QtyOnhand, x.QtyReserved })
                    .ToArray();

                // function to find a quantity value by given part
                Func<InventoryPartRow, double?> fnGetPartQuantity = sp =>
                {
                    // Same availability rule as the other inventory methods: on-hand minus
                    // reserved per location, nulls as zero, floored at zero, then summed by
                    // Contract and PartNo.
                    var qty = locations
                        .Where(x => x.Contract == sp.Contract && x.PartNo == sp.PartNo)
                        .Sum(x => Math.Max(0.0, (x.QtyOnhand ?? 0.0) - (x.QtyReserved ?? 0.0)));

                    // Zero available quantity becomes null.
                    return qty == 0.0 ? (double?)null : qty;
                };

                return ctx.InventoryParts.ToArray().Select(sp => Tuple.Create(sp, fnGetPartQuantity(sp))).ToArray();
            });
        }


    }
}
