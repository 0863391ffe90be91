/*
 * Read-only lookups behind the work order screens: task and execution-instance details, contact
 * and address data, cost categories, inventory parts, object spares, condition codes, employees
 * and allowed sites. Each public method hands a lambda to WithDataContextAsync together with its
 * own name as a label. The lambda receives an AppsDataContext and materialises its result with
 * ToArray or FirstOrDefault, so the query runs inside the lambda and not after it returns.
 * GetTaskData and GetWorkTask are shared helpers that the contact, detail and object methods build
 * on. Both fill the priority category through _priorities, and the current user comes from
 * _userInfo.UserId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using WelriVio.Database;
using WelriVio.Framework.Data;

namespace Weltador.Mobile.MWorkOrder.Data.Services
{
    public partial class DataHandler : DataAccessor<AppsDataContext>, IDataHandler
    {
        public async Task<TaskData> GetTaskDataDetailAsync(long mobileWorkOrderSeq, long taskSeq)
        {
            // Returns null whenever GetTaskData rejects the task or its work order, so callers
            // must handle a null result.
            return await WithDataContextAsync(ctx => GetTaskData(ctx, mobileWorkOrderSeq, taskSeq, _userInfo.UserId), "GetTaskDataDetailAsync");
        }

        /// <summary>
        /// Gives null in three cases: the task is missing, the work order is missing, or the work
        /// order is filtered out. Otherwise it bundles the task, work order, active work order,
        /// priority and user id. Running it inside an existing context lets GetTaskContactAsync and
        /// GetTaskDetailItemAsync reuse the same filtering in their own query scope.
        /// </summary>
        private TaskData GetTaskData(AppsDataContext ctx, long mobileWorkOrderSeq, long taskSeq, string userId)
        {
            // Get the JT Task for the specified task sequence number
            var jtTask = ctx.JtTasks.Where(i => i.TaskSeq == taskSeq).FirstOrDefault();
            if (jtTask == null)
            {
                // Task not found, abort
                return null;
            }

            // Get the Mobile Work Order for the specified mobile work order number
            var mobileWorkOrder = ctx.MobileWorkOrders.FirstOrDefault(i => i.MobileWorkOrderSeq == mobileWorkOrderSeq);

            // Make sure that we do not display tasks that belong to work orders with the following properties:
            // - The work order has a keep/return decision other than keep
            // - The work order has been rejected
            if (mobileWorkOrder == null || (mobileWorkOrder.KeepReturn.HasValue && mobileWorkOrder.KeepReturn != MobileKeepReturn.Keep) || mobileWorkOrder.Rejected == FndBoolean.True)
            {
                // This also handles a missing work order, so a caller gets the same null as for a
                // filtered one. A work order whose KeepReturn has no value yet is not filtered
                // here.
                return null;
            }

            // SingleOrDefault throws if more than one priority row shares the id. When none
            // matches, the task simply carries no priority.
            var priority = ctx.MaintenancePriorities.SingleOrDefault(i => i.PriorityId == jtTask.PriorityId);
            if (priority != null)
            {
                // The category is computed in memory from the priority id by _priorities and set
                // on the loaded row; it is not read from the database.
                priority.PriorityCategory = _priorities.MapCategory(priority.PriorityId);
            }

            // ActiveWorkOrder is null when no active work order has the task's WoNo.
            TaskData taskData = new TaskData
            {
                JtTask = jtTask,
                MobileWorkOrder = mobileWorkOrder,
                ActiveWorkOrder = ctx.ActiveWorkOrders.FirstOrDefault(i => i.WoNo == jtTask.WoNo),
                UserId = userId,
                Priority = priority
            };

            return taskData;
        }

        /// <summary>
        /// Loads the work task through the context for the given user and returns null if there is
        /// none. Otherwise it maps the priority category the same way GetTaskData does and derives
        /// HasVisitChain from the execution instance count.
        /// </summary>
        private WorkTask GetWorkTask(AppsDataContext ctx, long mobileWorkOrderSeq, string userId)
        {
            var workTask = ctx.GetWorkTask(mobileWorkOrderSeq, userId);
            if (workTask != null)
            {
                if (workTask.Priority != null)
                {
                    workTask.Priority.PriorityCategory = _priorities.MapCategory(workTask.Priority.PriorityId);
                }
                // A visit chain means more than one execution instance shares this resource
                // activity, for example two instances give a count of 2 and a result of true. A pool
                // task, not yet taken, has no execution instance and so no visit chain.
                workTask.HasVisitChain = workTask.JtExecutionInstance != null && ctx.JtExecutionInstances.Count(x => x.ResourceActivitySeq == workTask.JtExecutionInstance.ResourceActivitySeq) > 1;
            }

            return workTask;
        }

        /// <summary>
        /// If several allowed-site rows share the contract, whichever FirstOrDefault returns
        /// supplies the company. When none exists the result is null.
        /// </summary>
        public async Task<string> GetCompanyForContract(string contract)
        {
            return await this.WithDataContextAsync(ctx =>
            {
                var allowedSite = ctx.MobileUserAllowedSites
                    .Where(x => x.Contract == contract)
                    .FirstOrDefault();
                return allowedSite != null ? allowedSite.Company : null;
            }, "GetCompanyForContract");
        }

        /// <summary>
        /// Loads every category for the site and picks the first with the id in memory. With a null
        /// or empty site this searches categories of all sites.
        /// </summary>
        public async Task<JtCostCategoryRow> GetCostCategoryAsync(string site, string costCategoryId)
        {
            return (await GetCostCategoriesAsync(site))
                .FirstOrDefault(i => i.CostCategoryId == costCategoryId);
        }

        public async Task<IEnumerable<JtCostCategoryRow>> GetCostCategoriesAsync(string site)
        {
            return await WithDataContextAsync(ctx =>
            {
                // A null or empty site means no site filter, so every cost category is returned.
                if (!String.IsNullOrEmpty(site))
                {
                    return ctx.JtCostCategories.Where(x => x.Site == site).ToArray();
                }

                return ctx.JtCostCategories.ToArray();
            }, "GetCostCategoriesAsync");
        }

        /// <summary>
        /// Same query as GetInventoryPartAsync: the first part row matching both contract and part
        /// number, or null.
        /// </summary>
        public async Task<InventoryPartRow> GetMobileSyncPartAsync(string contract, string partNo)
        {
            return await WithDataContextAsync(ctx =>
            {
                return ctx.InventoryParts
                .Where(x => x.Contract == contract && x.PartNo == partNo)
                .FirstOrDefault();
            }, "GetMobileSyncPartAsync");
        }

        public async Task<InventoryPartRow> GetInventoryPartAsync(string contract, string partNo)
        {
            return await WithDataContextAsync(ctx =>
            {
                return ctx.InventoryParts
                .Where(x => x.Contract == contract && x.PartNo == partNo)
                .FirstOrDefault();
            }, "GetInventoryPartAsync");
        }

        public async Task<InventoryTransit> GetOutgoingTransportTasksAsync()
        {
            // The outgoing transport task set is built entirely by the context method.
            return await WithDataContextAsync(ctx => ctx.GetOutgoingTransportTasks(), "GetOutgoingTransportTasksAsync");
        }

        public async Task<OutgoingTransportTaskLineRow> GetOutgoingTransportTaskAsync(long lineNo, long transportTaskId)
        {
            return await WithDataContextAsync(ctx =>
            {
                // A line is identified only by the pair of line number and transport task id;
                // either alone can match several rows.
                return ctx.OutgoingTransportTaskLines
                .Where(x => x.LineNo == lineNo && x.TransportTaskId == transportTaskId)
                .FirstOrDefault();
            }, "GetOutgoingTransportTaskAsync");
        }

        /// <summary>
        /// Reads the warehouse location from the first allowed-site row for the contract, or
        /// returns null when the user has no such site.
        /// </summary>
        public async Task<string> GetDefaultWarehouseLocationNo(string contract)
        {
            return await WithDataContextAsync(ctx =>
            {
                var allowedSite = ctx.MobileUserAllowedSites
                    .FirstOrDefault(i => i.Contract == contract);
                return allowedSite == null ? null : allowedSite.WarehouseLocationNo;
            }, "GetDefaultWarehouseLocationNo");
        }

        /// <summary>
        /// With a company, it gathers that company's allowed-site contracts and runs the per-site
        /// parts query once for each contract. The results are concatenated into one array, so a
        /// part stocked at two sites appears twice. Without a company, every inventory part row is
        /// returned.
        /// </summary>
        public async Task<IEnumerable<InventoryPartRow>> GetInventoryPartsForCompanyAsync(string company, bool requireQuantityOnHand, bool excludeReserved, long? activitySeq)
        {
            return await WithDataContextAsync(ctx =>
            {
                if (!String.IsNullOrEmpty(company))
                {
                    // Distinct keeps a site from being queried twice when several allowed-site
                    // rows share a contract. For example, rows for A, A and B give two queries,
                    // for A and B.
                    var sites = ctx.MobileUserAllowedSites
                        .Where(x => x.Company == company)
                        .Select(x => x.Contract)
                        .Distinct()
                        .ToArray();

                    List<InventoryPartRow> partsList = new List<InventoryPartRow>();
                    foreach (var site in sites)
                    {
                        // The final argument is false here. GetInventoryPartsAsync passes its
                        // overrideZeroStockForItemsWithStructure value in that position instead.
                        var parts = GetInventoryParts(ctx, site, requireQuantityOnHand, excludeReserved, activitySeq, false);
                        partsList.AddRange(parts.ToArray());

                    }

                    return partsList.ToArray();
                }

                // This branch applies none of requireQuantityOnHand, excludeReserved or
                // activitySeq; every row comes back unfiltered.
                return ctx.InventoryParts.ToArray();
            }, "GetInventoryPartsForCompanyAsync");
        }

        public async Task<IEnumerable<InventoryPartRow>> GetInventoryPartsForProjectAsync(string contract, string projectNo)
        {
            return await WithDataContextAsync(ctx =>
            {
                // Both contract and project number must match exactly.
                return ctx.InventoryParts
                                    .Where(x => x.Contract == contract && x.ProjectNo == projectNo).ToArray();
            }, "GetInventoryPartsForProjectAsync");
        }

        public async Task<IEnumerable<InventoryPartRow>> GetInventoryPartsAsync(string contract, bool requireQuantityOnHand, bool excludeReserved, long? activitySeq, bool overrideZeroStockForItemsWithStructure = false)
        {
            return await WithDataContextAsync(ctx =>
            {
                // With a null or empty contract, the overload without a contract is used, and
                // activitySeq is ignored on that path.
                return String.IsNullOrEmpty(contract)
                    ? GetInventoryParts(ctx, requireQuantityOnHand, excludeReserved, overrideZeroStockForItemsWithStructure)
                    : GetInventoryParts(ctx, contract, requireQuantityOnHand, excludeReserved, activitySeq, overrideZeroStockForItemsWithStructure);
            }, "GetInventoryPartsAsync");
        }

        public async Task<IEnumerable<EquipmentObjectSpareRow>> GetObjectSparePartsAsync(string contract, string mchCode)
        {
            return await WithDataContextAsync(ctx =>
            {
                // Spares are selected by site and object code together.
                return ctx.EquipmentObjectSpares
                          .Where(x => x.Contract == contract && x.MchCode == mchCode)
                          .ToArray();
            }, "GetObjectSparePartsAsync");
        }

        public async Task<EquipmentObjectSpareRow> GetObjectSparePartAsync(string contract, string partNo)
        {
            return await WithDataContextAsync(ctx =>
            {
                // The partNo argument is compared against SpareId, not a part number column.
                return ctx.EquipmentObjectSpares
                          .Where(x => x.Contract == contract && x.SpareId == partNo)
                          .FirstOrDefault();
            }, "GetObjectSparePartAsync");
        }

        public async Task<ConditionCodeRow> GetConditionCodeAsync(string conditionCode)
        {
            return await WithDataContextAsync(ctx =>
            {
                // The first condition code row with the given code, or null if it is unknown.
                return ctx.ConditionCodes
                          .Where(x => x.ConditionCode == conditionCode)
                          .FirstOrDefault();
            }, "GetConditionCodeAsync");
        }

        public async Task<IEnumerable<ConditionCodeRow>> GetConditionCodesAsync()
        {
            return await WithDataContextAsync(ctx =>
            {
                return ctx.ConditionCodes
                          .ToArray();
            }, "GetConditionCodesAsync");
        }

        public async Task<IEnumerable<MaintEmployeeRow>> GetEmployeesAsync(string company)
        {
            return await WithDataContextAsync(ctx =>
            {
                // A null or empty company skips the filter and returns all employees.
                if (!String.IsNullOrEmpty(company))
                {
                    return ctx.MaintEmployees
                              .Where(x => x.Company == company)
                              .ToArray();
                }

                return ctx.MaintEmployees
                          .ToArray();
            }, "GetEmployeesAsync");
        }

        public async Task<IEnumerable<MaintEmployeeRow>> GetEmployeesForContractAsync(string contract)
        {
            return await WithDataContextAsync(ctx =>
            {
                // Only an exact contract match is returned; unlike GetEmployeesAsync there is no
                // fallback to all employees.
                return ctx.MaintEmployees.Where(x => x.Contract == contract).ToArray();
            }, "GetEmployeesForContractAsync");
        }

        public async Task<IEnumerable<MobileMaterialLocationRow>> GetAvailableMaterialLocationsAsync(MaterialLocationFilter filter)
        {
            return await WithDataContextAsync(ctx =>
            {

                // All filtering is done by the context method using the given filter.
                return ctx.GetAvailableMaterialLocations(filter);

            }, "GetAvailableMaterialLocationsAsync");
        }

        public async Task<IEnumerable<IPartIdentity>> GetReturnableSerialTrackedPartIdentities(string contract, string partNo, string lbNo)
        {
            return await WithDataContextAsync(ctx =>
            {
                // Serials of the part that are on the device's material locations and not reserved can
                // be returned.
                return ctx.MobileMaterialLocations.Where(x => x.Contract == contract && x.PartNo == partNo && x.SerialNo != null && x.SerialNo != "*").ToArray()
                    .Where(x => (lbNo == null || x.LbNo == lbNo) && x.QtyOnhand.GetValueOrDefault() - x.QtyReserved.GetValueOrDefault() > 0)
                    .Cast<IPartIdentity>().ToArray();
            }, "GetReturnableSerialTrackedPartIdentities");
        }

        public async Task<IEnumerable<MobileUserAllowedSiteRow>> GetLocationSitesAsync(string company)
        {
            return await WithDataContextAsync(ctx =>
            {
                // Only null skips the company filter here. An empty string is used as a company
                // value to match, unlike GetEmployeesAsync.
                if (company != null)
                {
                    return ctx.MobileUserAllowedSites.Where(x => x.Company == company).ToArray();
                }

                return ctx.MobileUserAllowedSites.ToArray();
            }, "GetLocationSitesAsync");
        }

        public async Task<MobileWorkOrderRow> GetOriginatingPoolKeepMobileWorkOrder(long? woNo, long taskSeq)
        {
            return await WithDataContextAsync(ctx =>
            {
                // Selection of the originating pool work order is left entirely to the context
                // method.
                return ctx.GetOriginatingPoolKeepMobileWorkOrder(woNo, taskSeq);
            }, "GetOriginatingPoolKeepMobileWorkOrder");
        }

        /// <summary>
        /// Builds contact data for an execution instance from the work task, task, customer, task
        /// address and service contract. The work task is loaded straight from the context, not
        /// through GetWorkTask, so its priority category and HasVisitChain are not set here.
        /// Returns null when there is no work task or it has no task.
        /// </summary>
        public async Task<EiContact> GetExecutionInstanceContactAsync(long mobileWorkOrderSeq)
        {
            return await WithDataContextAsync(ctx =>
            {
                var wt = ctx.GetWorkTask(mobileWorkOrderSeq, _userInfo.UserId);
                if (wt == null || wt.JtTask == null)
                {
                    return null;
                }
                // Get contact information - This is only supported for tasks generated from external contracts (Jt.ExternalTask in projection naming convention)
                EiContact eiContact = new EiContact
                {
                    WorkTask = wt,
                    JtTask = wt.JtTask,
                    Customer = ctx.Customers.Where(x => x.CustomerId == wt.JtTask.CustomerNo).FirstOrDefault(),
                    JtTaskAddress = ctx.JtTaskAddresses.SingleOrDefault(x => x.TaskSeq == wt.JtTask.TaskSeq)
                };

                // A task address with a location id but an empty first or second address line is
                // replaced entirely by the first location party address. None of its own values
                // are kept, and if no location address exists JtTaskAddress becomes null.
                if (!String.IsNullOrEmpty(eiContact.JtTaskAddress?.LocationId))
                {
                    if (String.IsNullOrEmpty(eiContact.JtTaskAddress.Address1) ||
                        String.IsNullOrEmpty(eiContact.JtTaskAddress.Address2))
                    {
                        var locationAddress = ctx.LocationPartyAddresses.FirstOrDefault(x => x.LocationId == eiContact.JtTaskAddress.LocationId);
                        eiContact.JtTaskAddress = SetToJTTaskAddress(locationAddress);
                    }
                }
                else if (!String.IsNullOrEmpty(eiContact.JtTask?.CustomerNo))
                {
                    // This branch also runs when the task has no address row at all, because the
                    // null-conditional makes both lines count as empty.
                    if (String.IsNullOrEmpty(eiContact.JtTaskAddress?.Address1) ||
                       String.IsNullOrEmpty(eiContact.JtTaskAddress?.Address2))
                    {
                        var customerInfoAddress = ctx.CustomerInfoAddresses.FirstOrDefault(x => x.CustomerId == eiContact.JtTask.CustomerNo);
                        // The customer address is copied into a task address row, and the row is
                        // tagged with the task's TaskSeq.
                        eiContact.JtTaskAddress = SetToJTTaskAddress(customerInfoAddress, wt.JtTask);
                    }
                }


                // wt.JtTask was already checked above; a null or empty contract id leaves
                // ServiceContract unset.
                var contractId = wt.JtTask?.ContractId;
                if (!String.IsNullOrEmpty(contractId))
                {
                    eiContact.ServiceContract = ctx.ScServiceContracts.Where(x => x.ContractId == contractId).FirstOrDefault();
                }

                return eiContact;
            }, "GetExecutionInstanceContactAsync");
        }

        /// <summary>
        /// Copies only the address lines, city, county, zip code and state, and stamps the task
        /// sequence. Returns null if either input is null.
        /// </summary>
        private JtTaskAddressRow SetToJTTaskAddress(CustomerInfoAddressRow address, JtTaskRow taskRow)
        {
            if (address == null || taskRow == null)
            {
                return null;
            }
            return new JtTaskAddressRow()
            {
                Address1 = address.Address1,
                Address2 = address.Address2,
                City = address.City,
                County = address.County,
                ZipCode = address.ZipCode,
                State = address.State,
                TaskSeq = taskRow.TaskSeq

            };
        }

        /// <summary>
        /// Copies the location fields, including the location id and all six address lines. TaskSeq
        /// is not set on the new row.
        /// </summary>
        private JtTaskAddressRow SetToJTTaskAddress(LocationPartyAddressRow address)
        {
            if (address == null)
            {
                return null;
            }
            return new JtTaskAddressRow()
            {
                LocationId = address?.LocationId,
                Address1 = address?.Address1,
                Address2 = address?.Address2,
                Address3 = address?.Address3,
                Address4 = address?.Address4,
                Address5 = address?.Address5,
                Address6 = address?.Address6,
                City = address?.City,
                CountryCode = address?.CountryCode,
                County = address?.County,
                ZipCode = address?.ZipCode,
                AddressInfoId = address?.AddressInfoId,
                State = address?.State
            };
        }
        /// <summary>
        /// Same contact building as GetExecutionInstanceContactAsync, but it starts from
        /// GetTaskData, so rejected or non-kept work orders give null. Only the location fallback
        /// is used; there is no customer address fallback. The address is looked up by the taskSeq
        /// argument directly.
        /// </summary>
        public async Task<EiContact> GetTaskContactAsync(long mobileWorkOrderSeq, long taskSeq)
        {
            return await WithDataContextAsync(ctx =>
            {
                var td = GetTaskData(ctx, mobileWorkOrderSeq, taskSeq, _userInfo.UserId);
                if (td == null || td.JtTask == null)
                {
                    return null;
                }
                // Get contact information - This is only supported for tasks generated from external contracts (Jt.ExternalTask in projection naming convention)
                EiContact eiContact = new EiContact
                {
                    TaskData = td,
                    JtTask = td.JtTask,
                    Customer = ctx.Customers.Where(x => x.CustomerId == td.JtTask.CustomerNo).FirstOrDefault(),
                    JtTaskAddress = ctx.JtTaskAddresses.SingleOrDefault(x => x.TaskSeq == taskSeq),
                };

                if (!string.IsNullOrEmpty(eiContact.JtTaskAddress?.LocationId))
                {
                    if (String.IsNullOrEmpty(eiContact.JtTaskAddress.Address1) ||
                        String.IsNullOrEmpty(eiContact.JtTaskAddress.Address2))
                    {
                        // All matching location addresses are materialised, and only the first is
                        // used.
                        var info = ctx.LocationPartyAddresses.Where(x => x.LocationId == eiContact.JtTaskAddress.LocationId).ToArray();
                        eiContact.JtTaskAddress = SetToJTTaskAddress(info.FirstOrDefault());
                    }
                }

                var contractId = td.JtTask?.ContractId;
                if (!String.IsNullOrEmpty(contractId))
                {
                    eiContact.ServiceContract = ctx.ScServiceContracts.Where(x => x.ContractId == contractId).FirstOrDefault();
                }

                return eiContact;
            }, "GetTaskContactAsync");
        }

        public async Task<EiDetail> GetExecutionInstanceDetailAsync(long mobileWorkOrderSeq)
        {
            return await WithDataContextAsync(ctx =>
            {
                // Using the GetWorkTask helper means the returned work task has its priority
                // category and HasVisitChain filled in.
                var wt = GetWorkTask(ctx, mobileWorkOrderSeq, _userInfo.UserId);
                if (wt == null)
                {
                    return null;
                }

                return new EiDetail
                {
                    WorkTask = wt,
                    PmAction = GetPMActionDetails(ctx, wt.JtTask),
                    ActualObject = ctx.GetActualEquipmentObjectDetails(wt.JtTask)
                };
            }, "GetExecutionInstanceDetailAsync");
        }

        /// <summary>
        /// Only tasks whose source is "PmAction" get a PM action. SourceRef1 must parse as a long
        /// PM number, and SourceRef2 is matched as the revision text. For example, refs "12" and
        /// "1" look up PmNo 12 with revision "1". A non-numeric SourceRef1 or a null task gives
        /// null.
        /// </summary>
        private static PmActionRow GetPMActionDetails(AppsDataContext ctx, JtTaskRow task)
        {
            if (task != null && task.SourceConnectionLuName == "PmAction")
            {
                long pmNumber;
                var sNr = task.SourceRef1;
                var pmRevision = task.SourceRef2;

                if (long.TryParse(sNr, out pmNumber))
                {
                    return ctx.PmActions
                    .FirstOrDefault(x => x.PmNo == pmNumber && x.PmRevision == pmRevision);
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the same detail as GetExecutionInstanceDetailAsync, keyed by task through
        /// GetTaskData instead of by work task, so filtered work orders give null.
        /// </summary>
        public async Task<EiDetail> GetTaskDetailItemAsync(long mobileWorkOrderSeq, long taskSeq)
        {
            return await WithDataContextAsync(ctx =>
            {
                var wt = GetTaskData(ctx, mobileWorkOrderSeq, taskSeq, _userInfo.UserId);
                if (wt == null || wt.JtTask == null)
                {
                    return null;
                }

                return new EiDetail
                {
                    TaskData = wt,
                    PmAction = GetPMActionDetails(ctx, wt.JtTask),
                    ActualObject = ctx.GetActualEquipmentObjectDetails(wt.JtTask)
                };
            }, "GetTaskDetailItemAsync");
        }

        /// <summary>
        /// Pairs the reported and actual equipment objects of the work task's task. CanChangeObject
        /// is set to true on every result this method builds.
        /// </summary>
        public async Task<TaskObject> GetExecutionInstanceObjectAsync(long mobileWorkOrderSeq)
        {
            return await WithDataContextAsync(ctx =>
            {
                var wt = GetWorkTask(ctx, mobileWorkOrderSeq, _userInfo.UserId);
                if (wt == null)
                {
                    return null;
                }

                return new TaskObject
                {
                    WorkTask = wt,
                    ReportedObject = ctx.GetReportedEquipmentObjectDetails(wt.JtTask),
                    ActualObject = ctx.GetActualEquipmentObjectDetails(wt.JtTask),
                    CanChangeObject = true
                };
            }, "GetExecutionInstanceObjectAsync");
        }
    }
}
