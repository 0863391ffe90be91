/*
 * Records clock-in and clock-out rows for task execution instances as they move through state
 * transitions, and fills in default values for a task time report. UpdateTimeData selects the
 * action per transition: CreateNewTimeData opens a Travel or Work clocking row, and
 * CreateUpdateTimeData closes the latest open row through SetupTimeReportUpdate. New rows get a
 * resource sequence from the employee's resource groups or employee record, and a resource group
 * that depends on the clocking category. SetTaskTimeReportDefaults prepares a report by settling
 * company, site and employee first, then time type, then resource group, because each later step
 * reads what the earlier ones wrote. All inserts and edits are only staged on the AppsDataContext;
 * nothing here submits them.
 */
using System;
using System.Linq;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Data.Utility
{
    /// <summary>
    /// Stateless helpers; every call works only on the AppsDataContext and report objects it is
    /// given.
    /// </summary>
    public static class TimeReportHelper
    {
        /// <summary>
        /// Public entry point; it passes a default ExecutionInstanceTransitionOptions, so OnHold
        /// and Accept always close with non-null options while the other transitions close with
        /// null options.
        /// </summary>
        public static void UpdateTimeData(AppsDataContext ctx, WorkTask workTask, ExecutionInstanceTransition transition,
            IAppPermissions permissions, IUser userInfo)
        {
            UpdateTimeData(ctx, workTask, transition, permissions, userInfo, new ExecutionInstanceTransitionOptions());
        }

        /// <summary>
        /// Opens and closes clocking rows according to the transition; transitions not listed in
        /// the switch, and Pending and Abort, change nothing.
        /// </summary>
        private static void UpdateTimeData(AppsDataContext ctx, WorkTask workTask, ExecutionInstanceTransition transition,
            IAppPermissions permissions, IUser userInfo, ExecutionInstanceTransitionOptions options)
        {
            var userRow = ctx.UserInfos.FirstOrDefault(x => x.UserId == userInfo.UserId);
            var isLoggingTravelTimeRecords = true;
            // The flag is false only when the permission reports auto-created operation time
            // reports and the transition is StartWork; every other transition sees true.
            var isLoggingOperationTimeRecords = !IsLoggingOperationTimeRecords(permissions, transition);

            switch (transition)
            {
                // Starting travel opens a new Travel clocking row without closing any open row.
                case ExecutionInstanceTransition.Travel:
                    if (isLoggingTravelTimeRecords)
                        CreateNewTimeData(ctx, workTask, JtTaskClockingCategory.Travel, userInfo);
                    break;

                // Arriving closes the newest open row for the instance, normally the travel row
                // opened by Travel.
                case ExecutionInstanceTransition.Arrived:
                    if (isLoggingTravelTimeRecords)
                        CreateUpdateTimeData(ctx, workTask.JtExecutionInstance);
                    break;

                case ExecutionInstanceTransition.StartWork:
                    if (isLoggingOperationTimeRecords)
                    {
                        // If the instance is still Onroute or Pendingcompletion, its open row is
                        // closed before the Work row is opened, so the instance does not keep two
                        // open rows; in any other state only the new row is added.
                        if ((workTask.JtExecutionInstance.Objstate.Value == JtExecutionInstanceStates.Onroute) ||
                            (workTask.JtExecutionInstance.Objstate.Value == JtExecutionInstanceStates.Pendingcompletion))
                        {
                            CreateUpdateTimeData(ctx, workTask.JtExecutionInstance);
                        }
                        CreateNewTimeData(ctx, workTask, JtTaskClockingCategory.Work, userInfo);
                    }
                    break;

                // Both outcomes end the running clocking and start nothing new.
                case ExecutionInstanceTransition.Incomplete:
                case ExecutionInstanceTransition.Complete:
                    if (isLoggingOperationTimeRecords)
                        CreateUpdateTimeData(ctx, workTask.JtExecutionInstance);
                    break;

                // Cancel closes the open row whatever the flags say.
                case ExecutionInstanceTransition.Cancel:
                    CreateUpdateTimeData(ctx, workTask.JtExecutionInstance);
                    break;

                case ExecutionInstanceTransition.Reject:
                    // A rejection of an instance still in Accepted state leaves its clocking
                    // untouched; in any other state the open row is closed.
                    if (workTask.JtExecutionInstance.Objstate == JtExecutionInstanceStates.Accepted)
                        break;
                    CreateUpdateTimeData(ctx, workTask.JtExecutionInstance);
                    break;

                case ExecutionInstanceTransition.OnHold:
                    // Passing options lets the ReasonNote become the clock-out comment of the
                    // closed row.
                    CreateUpdateTimeData(ctx, workTask.JtExecutionInstance, options);
                    break;

                case ExecutionInstanceTransition.OffHold:
                    // Resuming restarts the kind of clocking that matches the state: Onroute
                    // reopens Travel, Workstarted reopens Work, and any other state opens nothing.
                    if ((workTask.JtExecutionInstance.Objstate == JtExecutionInstanceStates.Onroute) && isLoggingTravelTimeRecords)
                        CreateNewTimeData(ctx, workTask, JtTaskClockingCategory.Travel, userInfo);
                    if ((workTask.JtExecutionInstance.Objstate == JtExecutionInstanceStates.Workstarted) && isLoggingOperationTimeRecords)
                        CreateNewTimeData(ctx, workTask, JtTaskClockingCategory.Work, userInfo);
                    break;

                case ExecutionInstanceTransition.StartReturnTravel:
                    // Return travel always opens a Travel row, with no permission check.
                    CreateNewTimeData(ctx, workTask, JtTaskClockingCategory.Travel, userInfo);
                    break;

                case ExecutionInstanceTransition.StopReturnTravel:
                case ExecutionInstanceTransition.Return:
                    // The row is closed only while the work order reports return travel as
                    // started; a missing MobileWorkOrder makes the comparison false, so nothing is
                    // closed.
                    if (workTask.MobileWorkOrder?.ReturnTravel == MobileReturnTravel.Start)
                        CreateUpdateTimeData(ctx, workTask.JtExecutionInstance);
                    break;
                case ExecutionInstanceTransition.Accept:
                    // Accept closes with options, so the ReasonNote is also copied here.
                    CreateUpdateTimeData(ctx, workTask.JtExecutionInstance, options);
                    // No new time data is created for accept state because the work order
                    // is still in accepted state and the upcoming state changes are done 
                    // through API server.
                    break;
                case ExecutionInstanceTransition.Pending:
                    break;
                case ExecutionInstanceTransition.Abort:
                    break;
            }
        }

        /// <summary>
        /// True only when auto-creation is allowed and the transition is StartWork.
        /// </summary>
        private static bool IsLoggingOperationTimeRecords(IAppPermissions permissions, ExecutionInstanceTransition transition)
        {
            return permissions.AutoCreateOperationTimeReport()
                   && (transition == ExecutionInstanceTransition.StartWork);
        }

        /// <summary>
        /// Builds a new clocking row, fills defaults, resolves resource and resource group, stamps
        /// the start time and stages it for insert; StopTime stays unset, which is what later marks
        /// it as open.
        /// </summary>
        private static void CreateNewTimeData(AppsDataContext ctx, WorkTask workTask, JtTaskClockingCategory taskClockingCategory,
              IUser userInfo)
        {
            var executionInstance = workTask?.JtExecutionInstance;
            var jtTask = workTask?.JtTask;


            var report = new TaskTimeReport
            {
                TaskClocking = new MobileTaskClockingRow()
            };

            // Defaults run first because they set the category-specific clocking type and the keys
            // the row needs before the resource fields are added.
            CreateTaskClockingDefaults(ctx, executionInstance, jtTask, report, taskClockingCategory, userInfo);

            var autoResourceSeq = GetAutoResourceSeq(ctx, userInfo, jtTask);

            report.TaskClocking.ResourceSeq = autoResourceSeq;
            // The resource group depends on the resource sequence just found; if that is null the
            // group is null too.
            report.TaskClocking.ResourceGroupSeq = GetAutoResourceGroupSeq(ctx, autoResourceSeq, jtTask, taskClockingCategory, userInfo, executionInstance);

            report.TaskClocking.StartTime = DateTime.Now;
            // InsertOnSubmit only queues the row on the context; this helper never submits it.
            ctx.MobileTaskClockings.InsertOnSubmit(report.TaskClocking);
        }

        /// <summary>
        /// Finds the resource sequence for the user: the task's Site and Company are used when set,
        /// otherwise the user's Contract and Company.
        /// </summary>
        private static long? GetAutoResourceSeq(AppsDataContext ctx, IUser user, JtTaskRow jtTask)
        {
            var contract = string.IsNullOrEmpty(jtTask?.Site) ? user.Contract : jtTask.Site;
            var company = string.IsNullOrEmpty(jtTask?.Company) ? user.Company : jtTask.Company;
            // Groups are filtered by employee and company only; contract is used afterwards to
            // pick among them.
            var resourceGroups = ctx.MobileResourceGroups.Where(x => (x.EmpNo == user.EmployeeNo) && (x.Company == company));

            if (resourceGroups != null && resourceGroups.Any())
            {
                // Example: the employee has groups in company C for contracts A and B and the task
                // site is B, so B's group is used; if no group has contract B, the first group in
                // company C is taken instead.
                var resourceGroup = resourceGroups.Where(x => x.Contract == contract).FirstOrDefault()
                             ?? resourceGroups.FirstOrDefault();

                if (resourceGroup != null)
                    return resourceGroup.ResourceSeq;
            }
            else
            {
                // With no resource group in the company, the first employee record with the same
                // employee number is used, whatever its company or contract.
                var employees = ctx.MaintPersonEmployees.Where(x => x.EmpNo == user.EmployeeNo);
                var employee = employees.FirstOrDefault();

                if (employee != null)
                    return employee.ResourceSeq;
            }

            return null;
        }

        /// <summary>
        /// Resolves the resource group for a new row; a null resource sequence always gives null,
        /// and only Work and Travel categories can give a value.
        /// </summary>
        private static long? GetAutoResourceGroupSeq(AppsDataContext ctx, long? resourceSeq, JtTaskRow jtTask,
            JtTaskClockingCategory taskClockingCategory, IUser user, JtExecutionInstanceRow executionInstance)
        {
            if (resourceSeq != null)
            {
                var resSeq = resourceSeq.Value;
                var contract = string.IsNullOrEmpty(jtTask?.Site) ? user.Contract : jtTask.Site;
                var company = string.IsNullOrEmpty(jtTask?.Company) ? user.Company : jtTask.Company;
                var resourceGroups = ctx.MobileResourceGroups.Where(x => x.ResourceSeq == resSeq 
                                                                      && x.Contract == contract 
                                                                      && x.Company == company);
                // Work prefers the group recorded on the task resource that matches the task and
                // the instance's TaskResourceSeq.
                if (taskClockingCategory == JtTaskClockingCategory.Work)
                {
                    var taskResource = ctx.JtTaskResources.FirstOrDefault(x => (x.TaskSeq == jtTask.TaskSeq) 
                                                                            && (x.TaskResourceSeq == executionInstance.TaskResourceSeq));

                    if (taskResource != null)
                    {
                        return taskResource.ResourceGroupSeq;
                    }

                    // Without such a task resource, the parent of the resource's primary group for
                    // this contract and company is used; no primary group gives null.
                    var primaryResourceGroup = resourceGroups.FirstOrDefault(x => x.IsPrimaryParentResource == "TRUE");
                    if (primaryResourceGroup != null)
                    {
                        return primaryResourceGroup.ResourceParentSeq;
                    }
                }
                else if (taskClockingCategory == JtTaskClockingCategory.Travel)
                {
                    // Travel takes the travel resource group from the employee record matching the
                    // resource, contract and company.
                    var employee = ctx.MaintPersonEmployees.FirstOrDefault(x => (x.ResourceSeq == resSeq) && (x.Contract == contract) && (x.Company == company));
                    if (employee != null)
                    {
                        return employee.TravelResourceGroupSeq;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Closes without options, so any existing clock-out comment is kept.
        /// </summary>
        private static bool CreateUpdateTimeData(AppsDataContext ctx, JtExecutionInstanceRow executionInstance)
        {
            return CreateUpdateTimeData(ctx, executionInstance, null);
        }

        private static bool CreateUpdateTimeData(AppsDataContext ctx, JtExecutionInstanceRow executionInstance, ExecutionInstanceTransitionOptions options)
        {
            // Picks the open row for this task and execution instance (started, not stopped); if
            // several are open, the one with the latest StartTime is closed.
            MobileTaskClockingRow previousEntry = ctx.MobileTaskClockings
                                                    .Where(x => x.TaskSeq     == executionInstance.TaskSeq 
                                                             && x.ExecutionInstanceSeq == executionInstance.ExecutionInstanceSeq
                                                             && x.StartTime   != null
                                                             && x.StopTime    == null)
                                                    .OrderByDescending(x => x.StartTime)
                                                    .FirstOrDefault();



            // The result tells whether a row was found and closed; callers in this class do not
            // use it.
            return SetupTimeReportUpdate(ctx, previousEntry, options);
        }

        /// <summary>
        /// Closes a given clocking row as of now; a null row leaves the context unchanged and
        /// returns false.
        /// </summary>
        public static bool SetupTimeReportUpdate(AppsDataContext ctx, MobileTaskClockingRow previousEntry, ExecutionInstanceTransitionOptions options)
        {
            if (previousEntry != null)
            {
                var stopDate = DateTime.Now;

                // starting update
                ctx.MobileTaskClockings.Attach(previousEntry);
                // The row is attached to the context before its fields change so the edits are
                // tracked as an update.
                previousEntry.ClockingType = JtTaskClockingType.ClockedOut;
                previousEntry.StopTime = stopDate;
                // WorkHours is cleared instead of being computed from start and stop time.
                previousEntry.WorkHours = null;

                // With options, the comment is replaced by ReasonNote even when that note is null
                // or empty.
                if (options != null)
                    previousEntry.ClockoutComment = options.ReasonNote;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fills the common fields of a clocking row, creating the row if the report has none;
        /// jtTask must not be null because Site and Company are read from it directly.
        /// </summary>
        private static void CreateTaskClockingDefaults(AppsDataContext ctx, JtExecutionInstanceRow executionInstance, JtTaskRow jtTask,
            TaskTimeReport woTimeReport, JtTaskClockingCategory taskClockingCategory, IUser user)
        {
            if (woTimeReport.TaskClocking == null)
                woTimeReport.TaskClocking = new MobileTaskClockingRow();

            // Each call draws a new clocking sequence from the context, so calling this twice on
            // one row gives it a second number.
            woTimeReport.TaskClocking.ClockingSeq = ctx.GetNextTaskClockingSequence();
            woTimeReport.TaskClocking.Site = jtTask.Site;
            woTimeReport.TaskClocking.TaskSeq = executionInstance?.TaskSeq;
            woTimeReport.TaskClocking.ExecutionInstanceSeq = executionInstance?.ExecutionInstanceSeq;
            woTimeReport.TaskClocking.Company = jtTask.Company;
            woTimeReport.TaskClocking.CreatedBy = user.UserId;
            woTimeReport.TaskClocking.EmployeeId = user.EmployeeNo;

            // Only Travel gives TravelStarted; every other category, including null-like or
            // unknown values, is stored as a ClockedIn Work row.
            if (taskClockingCategory == JtTaskClockingCategory.Travel)
            {
                woTimeReport.TaskClocking.ClockingType = JtTaskClockingType.TravelStarted;
                woTimeReport.TaskClocking.ClockingCategory = JtTaskClockingCategory.Travel;
            }
            else
            {
                woTimeReport.TaskClocking.ClockingType = JtTaskClockingType.ClockedIn;
                woTimeReport.TaskClocking.ClockingCategory = JtTaskClockingCategory.Work;
            }
        }


        /// <summary>
        /// Like GetAutoResourceSeq but both lookups require contract and company to match, and
        /// there is no fallback to another contract.
        /// </summary>
        private static long? GetDefaultResourceSeqForTaskClocking(AppsDataContext ctx, IUser user, JtTaskRow jtTask)
        {
            var contract = string.IsNullOrEmpty(jtTask?.Site) ? user.Contract : jtTask.Site;
            var company = string.IsNullOrEmpty(jtTask?.Company) ? user.Company : jtTask.Company;
            // The resource group is tried first; its resource sequence wins over the employee
            // record.
            var resourceGroup = ctx.MobileResourceGroups.FirstOrDefault(x => x.EmpNo == user.EmployeeNo
                                                                          && x.Contract == contract
                                                                          && x.Company == company);
            if (resourceGroup != null)
                return resourceGroup.ResourceSeq;

            // Fallback when the employee has no resource group for this contract and company; no
            // match on either gives null.
            var employee = ctx.MaintPersonEmployees.FirstOrDefault(x => x.EmpNo == user.EmployeeNo
                                                                     && x.Contract == contract
                                                                     && x.Company == company);
            if (employee != null)
                return employee.ResourceSeq;

            return null;
        }

        /// <summary>
        /// Prepares a manually entered time report; it does nothing and returns false when the
        /// report has no clocking row or the call is for an automatic report.
        /// </summary>
        public static bool SetTaskTimeReportDefaults(AppsDataContext ctx, JtExecutionInstanceRow executionInstance,
            JtTaskRow jtTask, TaskTimeReport taskTimeReport, IUser user, JtTaskClockingCategory? automaticTimeReportType,
            bool isAutomaticTimeReport = false)
        {
            if (taskTimeReport.TaskClocking != null && !isAutomaticTimeReport)
            {
                taskTimeReport.TaskClocking.CreatedDate = DateTime.Now;
                taskTimeReport.TaskClocking.EmployeeId = user.EmployeeNo;
                taskTimeReport.TaskClocking.DemandType = JtTaskDemandType.Person;
                // ResourceSeq is set before the shared defaults, which leave it alone, while
                // EmployeeId, Site and Company set here are then overwritten from the user and
                // task.
                taskTimeReport.TaskClocking.ResourceSeq = GetDefaultResourceSeqForTaskClocking(ctx, user, jtTask);
                
                // Shared defaults always mark a manual report as a ClockedIn Work row, whatever
                // automaticTimeReportType says.
                CreateTaskClockingDefaults(ctx, executionInstance, jtTask, taskTimeReport, JtTaskClockingCategory.Work, user);


                // An allowed-site row for the task's site replaces the task's company with that
                // row's company.
                var userAllowedSite = ctx.MobileUserAllowedSites.FirstOrDefault(x => x.Contract == jtTask.Site);

                if (userAllowedSite != null)
                {
                    taskTimeReport.TaskClocking.Company = userAllowedSite.Company;
                }

                var resourceGroups = ctx.MobileResourceGroups
                    .Where(x => (x.Company == taskTimeReport.TaskClocking.Company) 
                             && (x.EmpNo == userAllowedSite.EmployeeId));
                // A resource group is preset only when the employee has exactly one group in that
                // company; zero or several leave it for SetManualDefaultResourceGroup.
                if (userAllowedSite != null && resourceGroups.Count() == 1)
                {
                    taskTimeReport.ResourceGroup = resourceGroups.FirstOrDefault();
                }

                // The employee is looked up with the EmployeeId and Company as they stand now,
                // before the user row may change EmployeeId below.
                taskTimeReport.Employee = ctx.MaintEmployees.FirstOrDefault(x => (x.Company == taskTimeReport.TaskClocking.Company) 
                                                                               && (x.EmpNo == taskTimeReport.TaskClocking.EmployeeId));

                var userRow = ctx.UserInfos.FirstOrDefault(x => x.UserId == user.UserId);
                // When the user belongs to the clocking's company, the user's own employee number
                // is used and the site follows that employee's contract if it has one; otherwise
                // the site comes from the task.
                if (userRow != null && (taskTimeReport.TaskClocking.Company == userRow.Company))
                {
                    taskTimeReport.TaskClocking.EmployeeId = userRow.EmpNo;
					var empSite = ctx.MaintEmployees.Where(x => (x.Company == taskTimeReport.TaskClocking.Company) 
					                                         && (x.EmpNo == taskTimeReport.TaskClocking.EmployeeId)).Select(x => x.Contract).FirstOrDefault();
                    if (!string.IsNullOrEmpty(empSite))
                        taskTimeReport.TaskClocking.Site = empSite;
                }
                else
                    taskTimeReport.TaskClocking.Site = jtTask.Site;

                MaintEmployeeRow employeeRow = null;

                // If no employee number is set yet, the employee is found through the user's
                // person id in the clocking's company.
                if (taskTimeReport.TaskClocking.EmployeeId == null && userRow != null)
                {
                    employeeRow = ctx.MaintEmployees.FirstOrDefault(x => (x.Company == taskTimeReport.TaskClocking.Company) 
                                                                      && (x.PersonId == userRow.PersonId));
                    if (employeeRow != null)
                        taskTimeReport.TaskClocking.EmployeeId = employeeRow.EmpNo;
                }

                // Time type is chosen before the resource group because
                // SetManualDefaultResourceGroup filters roles by the TimeTypeId set here.
                SetManualDefaultTimeType(ctx, executionInstance, taskTimeReport,
                        user.UserId, automaticTimeReportType, isAutomaticTimeReport);

                SetManualDefaultResourceGroup(ctx, taskTimeReport, automaticTimeReportType, userRow);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Picks the resource group and resource for a manual report from the time type roles of
        /// the clocking's company and site; it only acts when such roles exist and no automatic
        /// type is given.
        /// </summary>
        private static void SetManualDefaultResourceGroup(AppsDataContext ctx, TaskTimeReport taskTimeReport, JtTaskClockingCategory? automaticTimeReportType, AppUserInfo userRow)
        {
            MobileTimeTypeRoleRow[] timeTypeRoles = null;
            
            // Without a time type all roles of the company and site are considered; with one, only
            // roles for that time type.
            if (taskTimeReport.TaskClocking.TimeTypeId == null)
            {
                timeTypeRoles = ctx.MobileTimeTypeRoles.Where(x => (x.Company == taskTimeReport.TaskClocking.Company) 
                                                                && (x.Contract == taskTimeReport.TaskClocking.Site)).ToArray();
            }
            else
            {
                timeTypeRoles = ctx.MobileTimeTypeRoles.Where(x => (x.Company == taskTimeReport.TaskClocking.Company) && 
                                                                (x.Contract == taskTimeReport.TaskClocking.Site) && 
                                                                (x.TimeTypeId == taskTimeReport.TaskClocking.TimeTypeId)).ToArray();
            }

            if (timeTypeRoles != null && timeTypeRoles.Any() && !automaticTimeReportType.HasValue)
            {
                bool resourceGroupFound = false;
                var resourceGroups = ctx.MobileResourceGroups.Where(x => (x.Contract == taskTimeReport.TaskClocking.Site) 
                                                                      && (x.Company == taskTimeReport.TaskClocking.Company)).ToList();

                // Pairs each of the user's resource groups with the roles whose ResourceSeq equals
                // the group's parent, marking pairs from the user's primary group as default.
                var timeTypeUserRoles = resourceGroups.Join(timeTypeRoles, resourceGroup => resourceGroup.ResourceParentSeq, timeTypeRole => timeTypeRole.ResourceSeq, (resourceGroup, timeTypeRole) => new { resourceGroup, timeTypeRole })
                                            .Where(a => userRow != null && (a.resourceGroup.EmpNo == userRow.EmpNo))
                                            .Select(a => new TimeTypeUserRole
                                            {
                                                MobileTimeTypeRole = a.timeTypeRole,
                                                IsDefaultRole = a.resourceGroup.IsPrimaryParentResource == "TRUE",
                                            }).ToArray();

                if (timeTypeUserRoles != null && timeTypeUserRoles.Any())
                {
                    // The first default pair sets the group sequence; the matching resource group
                    // is looked for only when a resource sequence is already known, and if found
                    // its resource becomes the clocking's resource.
                    var defaultRole = timeTypeUserRoles.Where(x => x.IsDefaultRole).FirstOrDefault();
                    if (defaultRole != null)
                    {
                        var timeTypeRole_ResourceSeq = defaultRole.MobileTimeTypeRole.ResourceSeq;
                        taskTimeReport.TaskClocking.ResourceGroupSeq = timeTypeRole_ResourceSeq;
                        if (taskTimeReport.TaskClocking.ResourceSeq.HasValue)
                        {
                            var curResSeq = taskTimeReport.TaskClocking.ResourceSeq.Value;
                            taskTimeReport.ResourceGroup = resourceGroups.Where(x => (x.ResourceParentSeq == timeTypeRole_ResourceSeq) 
                                                                                  && (x.ResourceSeq == curResSeq)).FirstOrDefault();
                        }
                        if (taskTimeReport.ResourceGroup != null)
                        {
                            taskTimeReport.TaskClocking.ResourceSeq = taskTimeReport.ResourceGroup.ResourceSeq;
                        }
                    }

                    // A ResourceGroup preset earlier in SetTaskTimeReportDefaults also counts as
                    // found here, even if no default role matched.
                    if (taskTimeReport.ResourceGroup != null)
                    {
                        resourceGroupFound = true;
                    }
                }

                // Last fallback, only when no time type is set: the user's primary group in this
                // site and company supplies resource and parent group.
                if ((!resourceGroupFound) && (taskTimeReport.TaskClocking.TimeTypeId == null))
                {
                    var resourceGroup = resourceGroups.Where(x => (userRow != null && (x.EmpNo == userRow.EmpNo) && (x.IsPrimaryParentResource == "TRUE"))).FirstOrDefault();
                    if (resourceGroup != null)
                    {
                        taskTimeReport.ResourceGroup = resourceGroup;
                        taskTimeReport.TaskClocking.ResourceSeq = taskTimeReport.ResourceGroup.ResourceSeq;
                        taskTimeReport.TaskClocking.ResourceGroupSeq = resourceGroup.ResourceParentSeq;
                    }
                }

            }
        }

        /// <summary>
        /// Chooses a default time type: Onroute instances get the employee's travel default, others
        /// the normal default.
        /// </summary>
        private static void SetManualDefaultTimeType(AppsDataContext ctx, JtExecutionInstanceRow executionInstance,
            TaskTimeReport taskTimeReport, string userId, JtTaskClockingCategory? automaticTimeReportType, bool isAutomaticTimeReport)
        {
            // With no time type roles for the company and site, the employee's default is applied
            // directly, looked up only by employee number, with no check against roles or groups.
            if (ctx.MobileTimeTypeRoles.Any(x => (x.Company == taskTimeReport.TaskClocking.Company) && (x.Contract == taskTimeReport.TaskClocking.Site)) == false)
            {
                // A missing Employee makes the lookup search for a null employee number.
                var employeeNo = taskTimeReport.Employee?.EmpNo;
                var employee = ctx.MaintPersonEmployees.FirstOrDefault(x => x.EmpNo == employeeNo);
                if (employee != null)
                {
                    var company = taskTimeReport.TaskClocking.Company;
                    var timeTypeId = ((executionInstance.Objstate == JtExecutionInstanceStates.Onroute) ? employee.DefaultTravelTimeType : employee.DefaultTimeType);
                    taskTimeReport.TaskClocking.TimeTypeId = timeTypeId;
                    taskTimeReport.TimeType  = ctx.MobileTimeTypes.FirstOrDefault(x => x.Company == company && x.TimeTypeId == timeTypeId);
                }
            }
            else
            {
                // With roles present, a default is taken only if it is among the site's time types
                // and connected to one of the employee's resource groups; states other than
                // Onroute, Accepted and Workstarted get none.
                MobileTimeTypeRow[] timeTypes = ctx.MobileTimeTypes.Where(x => (x.Company == taskTimeReport.TaskClocking.Company)
                                              && (x.Contract == taskTimeReport.TaskClocking.Site)).ToArray();

                if (timeTypes != null && timeTypes.Any())
                {
				    string employeeRowEmpNo = taskTimeReport?.Employee?.EmpNo;

                    MaintPersonEmployeeRow[] employees = ctx.MaintPersonEmployees.Where(x => (x.Company == taskTimeReport.TaskClocking.Company)
												      && (x.Contract == taskTimeReport.TaskClocking.Site)
													  && (x.EmpNo == employeeRowEmpNo)).ToArray();

                    if (executionInstance.Objstate == JtExecutionInstanceStates.Onroute)
                    {
                        var defaultTravelTimeType = employees.Select(x => x.DefaultTravelTimeType).FirstOrDefault();
                        if (defaultTravelTimeType != null && timeTypes.Any(x => x.TimeTypeId == defaultTravelTimeType) && TimeTypeHasConnectedResourceGroup(ctx, defaultTravelTimeType, taskTimeReport.TaskClocking.Company, taskTimeReport.TaskClocking.Site, employeeRowEmpNo))
                        {
                            taskTimeReport.TaskClocking.TimeTypeId = defaultTravelTimeType;
                            taskTimeReport.TimeType = timeTypes.Where(x => (x.TimeTypeId == defaultTravelTimeType)).FirstOrDefault();
                        }
                    }
                    else if ((executionInstance.Objstate == JtExecutionInstanceStates.Accepted)
                             || (executionInstance.Objstate == JtExecutionInstanceStates.Workstarted))
                    {
                        var defaultTimeType = employees.Select(x => x.DefaultTimeType).FirstOrDefault();
                        if (defaultTimeType != null && timeTypes.Any(x => x.TimeTypeId == defaultTimeType) && TimeTypeHasConnectedResourceGroup(ctx, defaultTimeType, taskTimeReport.TaskClocking.Company, taskTimeReport.TaskClocking.Site, employeeRowEmpNo))
                        {
                            taskTimeReport.TaskClocking.TimeTypeId = defaultTimeType;
                            taskTimeReport.TimeType = timeTypes.Where(x => (x.TimeTypeId == defaultTimeType)).FirstOrDefault();
                        }
                    }

                    // The user assigned to the instance's work order decides whether the chosen
                    // time type is kept.
                    var mobileWorkOrderResourceUserId = ctx.MobileWorkOrders
                                                       .Where(x => x.TaskSeq == executionInstance.TaskSeq
                                                                && x.ExecutionInstanceSeq == executionInstance.ExecutionInstanceSeq)
                                                       .Select(x => x.UserId)
                                                       .FirstOrDefault();
                    // The time type is cleared when the current user is not that work order's user
                    // or an automatic type is given; isAutomaticTimeReport is always false here
                    // because SetTaskTimeReportDefaults only calls this for manual reports.
                    if ((userId != mobileWorkOrderResourceUserId) || automaticTimeReportType != null || isAutomaticTimeReport)
                    {
                        taskTimeReport.TaskClocking.TimeTypeId = null;
                        taskTimeReport.TimeType = null;
                    }
                }
            }
        }

        /// <summary>
        /// True when any of the employee's resource groups has a parent resource that holds a role
        /// for this time type, company and contract.
        /// </summary>
        private static bool TimeTypeHasConnectedResourceGroup(AppsDataContext ctx, string timeTypeId, string company, string contract, string empNo)
        {
            // The join links a resource group's parent sequence to a role's resource sequence;
            // only existence matters, so each match is projected to a constant.
            return ctx.MobileResourceGroups.Join(
                                            ctx.MobileTimeTypeRoles,
                                            resourceGroup => resourceGroup.ResourceParentSeq,
                                            timeTypeRole => timeTypeRole.ResourceSeq, (
                                            resourceGroup, timeTypeRole) => new { resourceGroup, timeTypeRole })
                                            .Where(
                                            h => h.resourceGroup.EmpNo == empNo
                                                && h.timeTypeRole.Company == company
                                                && h.timeTypeRole.Contract == contract
                                                && h.timeTypeRole.TimeTypeId == timeTypeId)
                                            .Select(h => 1)
                                            .Any();
        }
    }
}
