/*
 * Decides which mobile workflow configuration applies to a task, and which actions that
 * configuration allows or marks as mandatory. Each public query first calls
 * GetMatchingWorkflowConfigurationFilter. That method loads the candidate filters for the task's
 * TaskSeq and drops every filter that fails one of its checks on contract, customer, work type,
 * priority, object, item class or PM data. The ConfigurationSeq of the first filter left then
 * selects rows from MobileWorkflowCfgActions. The class holds no state, so every call queries the
 * context again. The two switch methods translate between workflow action codes and
 * ExecutionInstanceActionType values.
 */
using System.Collections.Generic;
using System.Linq;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;

namespace Weltador.Mobile.MWorkOrder.Data.Utility
{
    public static class WorkflowHelper
    {

        /// <summary>
        /// Gets the allowed transitions according to workflow.
        /// </summary>
        /// <returns>The allowed transitions according to workflow.</returns>
        /// <param name="ctx">Context.</param>
        /// <param name="jtTask">Task.</param>
        public static List<MobileWorkflowCfgActionRow> GetAllowedTransitions(AppsDataContext ctx, JtTaskRow jtTask)
        {
            // When no filter matches, the caller gets an empty list rather than null.
            List<MobileWorkflowCfgActionRow> result = new List<MobileWorkflowCfgActionRow>();

            MobileWorkflowCfgFilterRow mobileWorkflowCfgFilter = GetMatchingWorkflowConfigurationFilter(ctx, jtTask);

            if (mobileWorkflowCfgFilter == null)
            {
                return result;
            }

            // Only actions flagged as used in the application count as transitions.
            result = ctx.MobileWorkflowCfgActions.Where(a => a.ConfigurationSeq == mobileWorkflowCfgFilter.ConfigurationSeq && a.UsedInApplication == FndBoolean.True).ToList();
            return result;
        }

        public static MobileWorkflowCfgFilterRow GetMatchingWorkflowConfigurationFilter(AppsDataContext ctx, JtTaskRow jtTask)
        {
            // The query result is copied into a list so that filters can be removed from it below.
            List<MobileWorkflowCfgFilterRow> matchingFilters = new List<MobileWorkflowCfgFilterRow>(ctx.GetWorkflowConfigurationFilters(jtTask.TaskSeq));

            // The loop runs over an array snapshot because removing from a List while enumerating
            // it would throw. The else-if chain stops at the first failed check, so later checks,
            // including the object lookups, are skipped for a filter already removed.
            foreach (MobileWorkflowCfgFilterRow filter in matchingFilters.ToArray())
            {
                if (ShouldRemoveWorkflowFilter(filter.ContractId, filter.AllowNullContractId, jtTask.ContractId))
                {
                    matchingFilters.Remove(filter);
                }
                else if (ShouldRemoveWorkflowFilter(filter.CustomerNo, filter.AllowNullCustomerNo, jtTask.CustomerNo))
                {
                    matchingFilters.Remove(filter);
                }
                else if (ShouldRemoveWorkflowFilter(filter.WorkTypeId, filter.AllowNullWorkTypeId, jtTask.WorkTypeId))
                {
                    matchingFilters.Remove(filter);
                }
                else if (ShouldRemoveWorkflowFilter(filter.PriorityId, filter.AllowNullPriorityId, jtTask.PriorityId))
                {
                    matchingFilters.Remove(filter);
                }
                else if (RemoveActualObjectFilter(ctx, jtTask, filter) || RemoveReportedObjectFilter(ctx, jtTask, filter))
                {
                    matchingFilters.Remove(filter);
                }
                else if (!TaskMatchesItemClass(jtTask, filter))
                {
                    matchingFilters.Remove(filter);
                }
                else if (!TaskMatchesMobilePmInformation(jtTask, filter))
                {
                    matchingFilters.Remove(filter);
                }
            }
            // The surviving filter that comes first in the order GetWorkflowConfigurationFilters
            // returned wins. The result is null if every filter was removed.
            return matchingFilters.FirstOrDefault();
        }

        /// <summary>
        /// Returns true when the filter does not fit the task value. Null or whitespace on either
        /// side counts as empty. Example with allowNull not True and filter "A;B": task "B" is
        /// kept, task "C" is removed, and an empty task is removed. An empty filter keeps any task
        /// value. With allowNull True, any non-empty task value removes the filter.
        /// </summary>
        private static bool ShouldRemoveWorkflowFilter(string filterValue, FndBoolean? allowNull, string taskValue)
        {
            if (string.IsNullOrWhiteSpace(filterValue))
            {
                filterValue = string.Empty;
            }
            if (string.IsNullOrWhiteSpace(taskValue))
            {
                taskValue = string.Empty;
            }
            // Does not match if filter allows null & task value is not empty
            if (allowNull == FndBoolean.True && taskValue.Length > 0)
            {
                return true;
            }

            // Does not match if filter value is not empty, but task value is
            if (filterValue.Length > 0 && taskValue.Length == 0)
            {
                return true;
            }

            // Does not match if task value not found in filter value delimited list.
            // Filter values are separated with a ;
            return filterValue.Length > 0 && taskValue.Length > 0 && !filterValue.Split(';').Contains(taskValue);
        }

        /// <summary>
        /// Removes the filter only when it names an actual object, the task's actual object can be
        /// found, and its MchCode fails the name check. With no object id on the filter, or no
        /// object found, the filter stays.
        /// </summary>
        private static bool RemoveActualObjectFilter(AppsDataContext ctx, JtTaskRow jtTask, MobileWorkflowCfgFilterRow mobileWorkflowCfgFilter)
        {
            if (string.IsNullOrEmpty(mobileWorkflowCfgFilter?.ActualObjectId) || jtTask == null)
            {
                return false;
            }

            EquipmentObjectRow objectDetails = ctx.GetActualEquipmentObjectDetails(jtTask);
            return objectDetails != null && !DoesObjectNameMatchFilter(mobileWorkflowCfgFilter.ActualObjectId, objectDetails.MchCode, mobileWorkflowCfgFilter.PartialMchCode);
        }

        /// <summary>
        /// Works the same way as the actual-object check, but uses the reported object and the
        /// filter's ReportedObjectId. It shares the same PartialMchCode flag.
        /// </summary>
        private static bool RemoveReportedObjectFilter(AppsDataContext ctx, JtTaskRow jtTask, MobileWorkflowCfgFilterRow mobileWorkflowCfgFilter)
        {
            if (string.IsNullOrEmpty(mobileWorkflowCfgFilter?.ReportedObjectId) || jtTask == null)
            {
                return false;
            }

            EquipmentObjectRow objectDetails = ctx.GetReportedEquipmentObjectDetails(jtTask);
            return objectDetails != null && !DoesObjectNameMatchFilter(mobileWorkflowCfgFilter.ReportedObjectId, objectDetails.MchCode, mobileWorkflowCfgFilter.PartialMchCode);
        }

        /// <summary>
        /// When the partial flag is True, this is a case-sensitive prefix test: filter "PUMP"
        /// matches "PUMP-01" but not "PUM" or "pump-01". Otherwise the whole code must be equal.
        /// </summary>
        private static bool DoesObjectNameMatchFilter(string filterObject, string objectMchCode, FndBoolean? partialName)
        {
            if (partialName == FndBoolean.True)
            {
                return (objectMchCode != null && filterObject.Length <= objectMchCode.Length && filterObject == objectMchCode.Substring(0, filterObject.Length));
            }

            return filterObject == objectMchCode;
        }

        private static bool TaskMatchesItemClass(JtTaskRow jtTask, MobileWorkflowCfgFilterRow filter)
        {
            // A filter with no item class matches tasks of any item class.
            return filter.ItemClassId == null || jtTask.ItemClassId == filter.ItemClassId;
        }

        /// <summary>
        /// Only tasks whose SourceConnectionLuName is "PmAction" carry PM data: SourceRef1 holds
        /// the PM number and SourceRef2 holds the revision.
        /// </summary>
        private static bool TaskMatchesMobilePmInformation(JtTaskRow jtTask, MobileWorkflowCfgFilterRow filter)
        {
            if (jtTask.SourceConnectionLuName != "PmAction")
            {
                // No Pm information in task row, so the filter must not have any either
                return !filter.PmNo.HasValue && filter.PmRevision == null;
            }
            long jtPmNo;

            // The PM number is compared only when the filter has one and SourceRef1 parses as a
            // long. For example, filter PmNo 12 with SourceRef1 "13" fails. If SourceRef1 does not
            // parse, the number check is skipped.
            if (filter.PmNo.HasValue && long.TryParse(jtTask.SourceRef1, out jtPmNo))
            {
                if (filter.PmNo.Value != jtPmNo)
                {
                    return false;
                }
            }

            // A null PmRevision on the filter accepts any revision. Otherwise the revision must
            // equal SourceRef2 exactly.
            if (filter.PmRevision != null && filter.PmRevision != jtTask.SourceRef2)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns Execution Instance Action Type which the given workflow action matches to.
        /// </summary>
        /// <returns>Action type of an Execution Instance.</returns>
        /// <param name="workflowAction">Workflow action.</param>
        public static ExecutionInstanceActionType GetEIActionTypeForWorkflow(string workflowAction)
        {
            // Codes are compared case-sensitively, so "materials" and a null code both fall
            // through to the default case.
            switch (workflowAction)
            {
                case "MATERIALS":
                    return ExecutionInstanceActionType.Materials;
                case "EXPENSES":
                    return ExecutionInstanceActionType.Expenses;
                case "PICTURES":
                    return ExecutionInstanceActionType.Pictures;
                case "DOCUMENT_ATTACHMENTS":
                    return ExecutionInstanceActionType.DocumentManagement;
                case "TIME":
                    return ExecutionInstanceActionType.Time;
                case "EFORMS":
                    return ExecutionInstanceActionType.Questionnaires;
                case "PURCHASE_REQUEST":
                    return ExecutionInstanceActionType.PurchaseRequest;
                case "WORK_ASSIGNMENT_JOURNAL":
                    return ExecutionInstanceActionType.Journal;
                case "PO_RECEIPTS":
                    return ExecutionInstanceActionType.PoReceipts;
                case "NEW_WO_ON_WO_ACTION":
                    return ExecutionInstanceActionType.NewWorkOrder;
                case "STOP_TIME":
                    return ExecutionInstanceActionType.StopTime;
                case "RETURNS":
                    return ExecutionInstanceActionType.Returns;
                case "INTEGRATION":
                    return ExecutionInstanceActionType.Integration;
                case "WO_REPORTS":
                    return ExecutionInstanceActionType.Reporting;
                case "REPORT_IN_WORK_ORDER":
                    return ExecutionInstanceActionType.ReportInWorkOrder;
                case "REPORT_IN_TASK":
                    return ExecutionInstanceActionType.ReportInTask;
                case "RESOURCES":
                    return ExecutionInstanceActionType.Resources;
                case "CONNECTED_WA":
                    return ExecutionInstanceActionType.ConnectedWa;
                case "NEW_TASK_ON_WO_ACTION":
                    return ExecutionInstanceActionType.NewTask;
                case "TASK_STEPS":
                    return ExecutionInstanceActionType.TaskSteps;
                case "LINKED_WORK_ORDER":
                    return ExecutionInstanceActionType.LinkedWorkOrder;
                case "LINKED_TASKS":
                    return ExecutionInstanceActionType.LinkedTasks;
                case "CONNECTED_WORK_ASSIGNMENTS":
                    return ExecutionInstanceActionType.ConnectedWorkAssignments;
                case "EDIT_WORK_ASSIGNMENT":
                    return ExecutionInstanceActionType.EditWorkAssignment;
                case "CUSTOMER_SIGNATURE":
                    return ExecutionInstanceActionType.CustomerSignature;
                case "ENGINEER_SIGNATURE":
                    return ExecutionInstanceActionType.EngineerSignature;
                case "MEASUREMENTS":
                    return ExecutionInstanceActionType.Measures;
                // Unrecognised codes map to Unknown, so this mapping
                // and the reverse one below are not symmetric.
                default:
                    return ExecutionInstanceActionType.Unknown;
            }
        }

        /// <summary>
        /// Returns workflow action which the given Execution Instance Action Type matches to.
        /// </summary>
        /// <returns>Action of a workflow.</returns>
        /// <param name="action">Execution instance action type.</param>
        public static string GetWorkflowActionForEIActionType(this ExecutionInstanceActionType action)
        {
            // PoReceipts, Integration, Resources, Unknown and any unlisted value return null.
            // ConnectedWa, LinkedWorkOrder and LinkedTasks all return
            // "CONNECTED_WORK_ASSIGNMENTS". The reverse method maps that code to
            // ConnectedWorkAssignments, so ConnectedWa does not come back as itself.
            switch (action)
            {
                case ExecutionInstanceActionType.Materials:
                    return "MATERIALS";
                case ExecutionInstanceActionType.Expenses:
                    return "EXPENSES";
                case ExecutionInstanceActionType.Pictures:
                    return "PICTURES";
                case ExecutionInstanceActionType.DocumentManagement:
                    return "DOCUMENT_ATTACHMENTS";
                case ExecutionInstanceActionType.Time:
                    return "TIME";
                case ExecutionInstanceActionType.Questionnaires:
                    return "EFORMS";
                case ExecutionInstanceActionType.PurchaseRequest:
                    return "PURCHASE_REQUEST";
                case ExecutionInstanceActionType.Journal:
                    return "WORK_ASSIGNMENT_JOURNAL";
                case ExecutionInstanceActionType.Measures:
                    return "MEASUREMENTS";
                case ExecutionInstanceActionType.PoReceipts:
                    return null;
                case ExecutionInstanceActionType.NewWorkOrder:
                    return "NEW_WO_ON_WO_ACTION";
                case ExecutionInstanceActionType.StopTime:
                    return "STOP_TIME";
                case ExecutionInstanceActionType.Returns:
                    return "RETURNS";
                case ExecutionInstanceActionType.Integration:
                    return null;
                case ExecutionInstanceActionType.Reporting:
                    return "WO_REPORTS";
                case ExecutionInstanceActionType.ReportInWorkOrder:
                    return "REPORT_IN_WORK_ORDER";
                case ExecutionInstanceActionType.ReportInTask:
                    return "REPORT_IN_TASK";
                case ExecutionInstanceActionType.ConnectedWa:
                    return "CONNECTED_WORK_ASSIGNMENTS";
                case ExecutionInstanceActionType.LinkedWorkOrder:
                    return "CONNECTED_WORK_ASSIGNMENTS";
                case ExecutionInstanceActionType.LinkedTasks:
                    return "CONNECTED_WORK_ASSIGNMENTS";
                case ExecutionInstanceActionType.ConnectedWorkAssignments:
                    return "CONNECTED_WORK_ASSIGNMENTS";
                case ExecutionInstanceActionType.NewTask:
                    return "NEW_TASK_ON_WO_ACTION";
                case ExecutionInstanceActionType.TaskSteps:
                    return "TASK_STEPS";
                case ExecutionInstanceActionType.EditWorkAssignment:
                     return "EDIT_WORK_ASSIGNMENT";
                case ExecutionInstanceActionType.CustomerSignature:
                    return "CUSTOMER_SIGNATURE";
                case ExecutionInstanceActionType.EngineerSignature:
                    return "ENGINEER_SIGNATURE";
                default:
                    return null;
            }
        }

       /// <summary>
        /// Checks if given workflow action is allowed in workflow configurations.
        /// </summary>
        /// <returns>True if given action is allowed; otherwise false.</returns>
        /// <param name="ctx">Context.</param>
        /// <param name="jtTask">Task.</param>
        /// <param name="action">Action.</param>
        public static bool IsActionAllowedByWorkflow(AppsDataContext ctx, JtTaskRow jtTask, string action)
        {
            // When no configuration filter matches the task, every action is allowed.
            MobileWorkflowCfgFilterRow mobileWorkflowCfgFilter = GetMatchingWorkflowConfigurationFilter(ctx, jtTask);

            if (mobileWorkflowCfgFilter == null)
            {
                return true;
            }

            // The action code must match exactly, and the action row must be flagged as used in
            // the application.
            return ctx.MobileWorkflowCfgActions.Any(a =>
                a.ConfigurationSeq == mobileWorkflowCfgFilter.ConfigurationSeq &&
                a.UsedInApplication == FndBoolean.True &&
                a.Action == action);
        }

        /// <summary>
        /// Checks if given workflow action is marked as mandatory in workflow configurations.
        /// </summary>
        /// <returns>True if given action is marked as mandatory; otherwise false.</returns>
        /// <param name="ctx">Context.</param>
        /// <param name="jtTask">Task.</param>
        /// <param name="action">Action.</param>
        public static bool IsWorkflowActionMandatory(AppsDataContext ctx, JtTaskRow jtTask, string action)
        {
            // Unlike IsActionAllowedByWorkflow, a task with no matching configuration has no
            // mandatory actions.
            MobileWorkflowCfgFilterRow mobileWorkflowCfgFilter = GetMatchingWorkflowConfigurationFilter(ctx, jtTask);

            if (mobileWorkflowCfgFilter == null)
            {
                return false;
            }

            // An action counts as mandatory only if it is also flagged as used in the application.
            return ctx.MobileWorkflowCfgActions.Any(a =>
                a.ConfigurationSeq == mobileWorkflowCfgFilter.ConfigurationSeq &&
                a.UsedInApplication == FndBoolean.True &&
                a.Mandatory == FndBoolean.True &&
                a.Action == action);
        }
    }
}
