using Weltador.Mobile.MWorkOrder.Data.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weltador.Mobile.MWorkOrder.Data.Utility
{
    /// <summary>
    /// Utility class to provide all methods used by the Survey entry point logic
    /// </summary>
    public static class SurveyHelper
    {
        /// <summary>
        /// Determines whether the requested survey is applicable to the given entry point and work task, as determined by all the criteria defined on the survey.
        /// </summary>
        public static bool CanShowSurvey(AppsDataContext ctx, SurveyEntryPoint entryPoint, MobileSurvey survey, WorkTask wo)
        {
            var md = survey.SurveyMobileDetails;

            // With "answer once", any stored answer for this survey hides it, regardless of which
            // task or work order it was answered for.
            if (md.AnswerOnce == FndBoolean.True)
            {
                if (ctx.SurveyAnswers.Any(x => x.SurveyId == md.SurveyId))
                {
                    return false;
                }
            }

            if (wo != null)
            {
                if (!WorkTaskMatchesSurveyMobileDetails(wo, md, ctx))
                {
                    return false;
                }
            }
            else
            {
                // With no task, only the new-work-order criteria are tested, and only when the
                // entry point carries them; otherwise this stage passes.
                if (entryPoint.NewWorkOrder != null && !NewWorkOrderMatchesMobileDetails(entryPoint.NewWorkOrder, md))
                {
                    return false;
                }
            }

            // OI contract and object id may be directly passed in via OI arguments: these need to be tested as well
            if (entryPoint.Workflow == MobileWorkflowType.ObjectInformation)
            {
                // In the object-information workflow a null or "*" criterion matches any value
                // passed in by the entry point.
                if (md.MchCodeContract != null && md.MchCodeContract != "*" && md.MchCodeContract != entryPoint.MchCodeContract)
                {
                    return false;
                }

                if (md.MchCode != null && md.MchCode != "*" && md.MchCode != entryPoint.MchCode)
                {
                    return false;
                }
            }

            return true; // passed all tests
        }

        /// <summary>
        /// All criteria groups must pass; the first failing group ends the check. Several groups
        /// dereference JtTask, so a task without one fails or throws here.
        /// </summary>
        private static bool WorkTaskMatchesSurveyMobileDetails(WorkTask wt, SurveyMobileDetailsRow md, AppsDataContext ctx)
        {
            if (!IsWorkTaskAndSurveyDetailContractMatched(wt, md))
            {
                return false;
            }

            if (!TaskMatchesMobileObject(wt, md, ctx))
            {
                return false;
            }

            if (!IsWorkTaskAndSurveyDetailObjectTypeMatched(wt, md, ctx))
            {
                return false;
            }

            if (!TaskMatchesMobilePlanning(wt, md))
            {
                return false;
            }

            if (!TaskMatchesMobileOrder(wt, md))
            {
                return false;
            }

            if (!TaskMatchesMobilePmInformation(wt, md))
            {
                return false;
            }

            if (!IsWorkTaskAndSurveyDetailConnectionTypeMatched(wt, md))
            {
                return false;
            }

            return true; // passed all tests
        }

        /// <summary>
        /// A null criterion matches any task; there is no "*" wildcard here, unlike for new work
        /// orders.
        /// </summary>
        private static bool IsWorkTaskAndSurveyDetailContractMatched(WorkTask wt, SurveyMobileDetailsRow md)
        {
            if (md.CompanyId != null && md.CompanyId != wt.JtTask.Company)
            {
                return false;
            }

            if (md.WoContract != null && md.WoContract != wt.JtTask.Site)
            {
                return false;
            }

            return true;
        }

        private static bool TaskMatchesMobileObject(WorkTask wt, SurveyMobileDetailsRow md, AppsDataContext ctx)
        {
            if (md.MchCode == null)
                return true;

            EquipmentObjectRow reportedObject = ctx.EquipmentObjects
                    .FirstOrDefault(i => i.ObjectRowKey == wt.JtTask.ReportedObjConnRowkey && i.LuName == wt.JtTask.ReportedObjConnLuName);
            EquipmentObjectRow actualObject = ctx.EquipmentObjects
                .FirstOrDefault(i => i.ObjectRowKey == wt.JtTask.ActualObjConnRowkey && i.LuName == wt.JtTask.ActualObjConnLuName);

            // Strips every "%", including any in the middle, so "A%B" becomes "AB" before the
            // comparisons below.
            var millCodeWithoutPerc = md.MchCode.Replace("%", string.Empty);

            // A missing reported or actual object makes the code match inconclusive, so the survey
            // is not excluded by the object; the type check further down is skipped as well.
            if (reportedObject == null || actualObject == null)
            {
                return true; // not reported or actual object so mchCode match is inconclusive: return true.
            }
            // A leading and/or trailing "%" acts as a wildcard: "%AB%" means contains "AB", "%AB"
            // ends with, "AB%" starts with, no "%" means exact. Either the reported or the actual
            // object matching is enough.
            if (md.MchCode.StartsWith("%", StringComparison.Ordinal))
            {
                if (md.MchCode.EndsWith("%", StringComparison.Ordinal))
                {
                    if (!reportedObject.MchCode.Contains(millCodeWithoutPerc) && !actualObject.MchCode.Contains(millCodeWithoutPerc))
                    {
                        return false;
                    }
                }
                else
                {
                    if (!reportedObject.MchCode.EndsWith(millCodeWithoutPerc, StringComparison.Ordinal) && !actualObject.MchCode.EndsWith(millCodeWithoutPerc, StringComparison.Ordinal))
                    {
                        return false;
                    }
                }
            }
            else
            {
                if (md.MchCode.EndsWith("%", StringComparison.Ordinal))
                {
                    if (!reportedObject.MchCode.StartsWith(millCodeWithoutPerc, StringComparison.Ordinal) && !actualObject.MchCode.StartsWith(millCodeWithoutPerc, StringComparison.Ordinal))
                    {
                        return false;
                    }
                }
                else
                {
                    if (reportedObject.MchCode != md.MchCode && actualObject.MchCode != md.MchCode)
                    {
                        return false;
                    }
                }
            }

            // workaround to handle object whose type is derived from parent object.
            EquipmentObjectRow childWithParentInfo = ctx.EquipmentObjects.FirstOrDefault(x =>
                                                        wt.JtTask != null && x.Contract == wt.JtTask.Site
                                         && (x.MchCode == reportedObject.MchCode || x.MchCode == actualObject.MchCode)
                                         && (md.MchType == null || x.MchType == md.MchType));

            // Even after the code pattern matches, the result rests on the object type: it is true
            // only when an object on the task's site with the reported or actual code has the
            // survey's MchType, or when MchType is null.
            return md.MchType == null || childWithParentInfo?.MchType == md.MchType;
        }

        private static bool IsWorkTaskAndSurveyDetailObjectTypeMatched(WorkTask wt, SurveyMobileDetailsRow md, AppsDataContext ctx)
        {
            // A task without JtTask never matches, even when no type criterion is set.
            if (wt.JtTask == null)
                return false;

            if (md.MchType != null)
            {
                string reportedObjectMchCode = ctx.EquipmentObjects.Where(i => i.MchCode == wt.JtTask.ReportedObjectId)
                                    .Select(i => i.MchCode).FirstOrDefault();

                string actualObjectMchCode = ctx.EquipmentObjects.Where(i => i.MchCode == wt.JtTask.ActualObjectId)
                                               .Select(i => i.MchCode).FirstOrDefault();


                string workTaskContract = wt.JtTask.Site;

                // Either the reported or the actual object on the site having the survey's type is
                // enough; a null result only matches when MchType is also null, which cannot
                // happen inside this branch.
                string checkMchType = ctx.EquipmentObjects.FirstOrDefault(x =>
                                          x.Contract == workTaskContract
                                           && (x.MchCode == reportedObjectMchCode || x.MchCode == actualObjectMchCode)
                                           && x.MchType == md.MchType)?.MchType;


                if (md.MchType != checkMchType)
                {
                    return false;
                }
            }

            return true;
        }

        private static bool IsWorkTaskAndSurveyDetailConnectionTypeMatched(WorkTask wt, SurveyMobileDetailsRow md)
        {
            if (wt.JtTask == null)
                return false;

            // Null connection type means any connection type matches.
            if (md.MaintConnectionType == null)
                return true;

            if (md.MaintConnectionType != null)
            {
                if (wt.JtTask.ActualConnectionType != md.MaintConnectionType)
                {
                    return false;
                }
            }
            return true;
        }

        private static bool TaskMatchesMobilePlanning(WorkTask wt, SurveyMobileDetailsRow md)
        {
            if (md.OrgCode != null && md.OrgCode != wt.JtTask.OrganizationId)
            {
                return false;
            }

            if (md.WorkTypeId != null && md.WorkTypeId != wt.JtTask.WorkTypeId)
            {
                return false;
            }

            if (md.PriorityId != null && md.PriorityId != wt.JtTask.PriorityId)
            {
                return false;
            }

            return true;
        }

        private static bool TaskMatchesMobilePmInformation(WorkTask wt, SurveyMobileDetailsRow md)
        {
            // PM is not present on work order: PM No and Revision should be null in mobileDetails
            if (wt.JtTask.SourceConnectionLuName != "PmAction")
            {
                return !md.PmNo.HasValue
                    && md.PmRevision == null;
            }

            long mPmNo;
            // When SourceRef1 is not a whole number, the PM number criterion is skipped rather
            // than failing the match.
            if (md.PmNo.HasValue
                && long.TryParse(wt.JtTask.SourceRef1, out mPmNo))
            {

                if (md.PmNo.Value != mPmNo)
                {
                    return false;
                }
            }
            if (md.PmRevision != null && md.PmRevision != wt.JtTask.SourceRef2)
            {
                return false;
            }

            return true;
        }

        private static bool TaskMatchesMobileOrder(WorkTask wt, SurveyMobileDetailsRow md)
        {
            if (md.CustomerNo != null && !md.CustomerNo.Equals(wt.JtTask.CustomerNo))
            {
                return false;
            }

            if (md.LineNo.HasValue && md.LineNo.Value != wt.JtTask.LineNo)
            {
                return false;
            }

            if (md.ContractId != null && md.ContractId != wt.JtTask.ContractId)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each non-null criterion must equal the new work order's value; only the work order
        /// contract accepts "*".
        /// </summary>
        private static bool NewWorkOrderMatchesMobileDetails(SurveyEntryPoint.NewWorkOrderCriteria nwo, SurveyMobileDetailsRow md)
        {
            // "*" in survey mobile details table indicates a match to any contract e.g specific contract not present in siteForMchCodeContract
            if (md.WoContract != null && !md.WoContract.Equals(nwo.Contract) && md.WoContract != "*")
            {
                return false;
            }
            if (md.CompanyId != null && !md.CompanyId.Equals(nwo.Company))
            {
                return false;
            }
            if (md.MchCode != null && !md.MchCode.Equals(nwo.MchCode))
            {
                return false;
            }
            if (md.MchCodeContract != null && !md.MchCodeContract.Equals(nwo.MchCodeContract))
            {
                return false;
            }
            if (md.OrgCode != null && !md.OrgCode.Equals(nwo.OrgCode))
            {
                return false;
            }
            if (md.WorkTypeId != null && !md.WorkTypeId.Equals(nwo.WorkTypeId))
            {
                return false;
            }
            if (md.PriorityId != null && !md.PriorityId.Equals(nwo.PriorityId))
            {
                return false;
            }
            if (md.CustomerNo != null && !md.CustomerNo.Equals(nwo.CustomerNo))
            {
                return false;
            }
            // The nullable Equals compares values, so a null LineNo on the work order never
            // matches a set criterion.
            if (md.LineNo.HasValue)
            {
                if (!md.LineNo.Equals(nwo.LineNo))
                {
                    return false;
                }
            }
            // A route criterion can never be met by a new work order, so any survey with a route
            // is excluded.
            if (md.RouteId != null)
            {
                return false;
            }
            if (md.PmNo.HasValue)
            {
                if (!md.PmNo.Equals(nwo.PmNo))
                {
                    return false;
                }
            }
            if (md.PmRevision != null && !md.PmRevision.Equals(nwo.PmRevision))
            {
                return false;
            }
            return true; // passed all tests
        }
        /// <summary>
        /// How many surveys the entry point offers. Without a work task, the one of the entry
        /// point's execution instance is used.
        /// </summary>
        public static int GetSurveyCount(AppsDataContext ctx, SurveyEntryPoint entryPoint, WorkTask wt = null)
        {
            return GetSurveys(ctx, entryPoint, wt ?? GetWorkTask(ctx, entryPoint)).Count;
        }

        /// <summary>
        /// The surveys of the entry point's workflow that are published for mobile use and pass
        /// the survey criteria, ordered by rank. Only the survey and its mobile details are filled.
        /// </summary>
        public static List<MobileSurvey> GetSurveys(AppsDataContext ctx, SurveyEntryPoint entryPoint, WorkTask wt, string surveyId = null)
        {
            var details = ctx.SurveyMobileDetails.Where(x => x.MobileWorkflow == entryPoint.Workflow).ToArray()
                .Where(x => x.MobileSurvey != FndBoolean.False && (surveyId == null || x.SurveyId == surveyId));
            var surveys = ctx.Surveys.ToArray();
            return (from md in details
                    join survey in surveys on md.SurveyId equals survey.SurveyId
                    where survey.Objstate != SurveyStates.Closed && survey.Objstate != SurveyStates.Planned
                    orderby md.Rank, md.SeqNo
                    select new MobileSurvey { Survey = survey, SurveyMobileDetails = md })
                .Where(x => CanShowSurvey(ctx, entryPoint, x, wt))
                .ToList();
        }

        /// <summary>
        /// The work task of an entry point that names a mobile work order or an execution
        /// instance; null for any other entry point.
        /// </summary>
        public static WorkTask GetWorkTask(AppsDataContext ctx, SurveyEntryPoint entryPoint)
        {
            MobileWorkOrderRow mobileWorkOrder = null;
            if (entryPoint.MobileWorkOrderSeq != null)
            {
                mobileWorkOrder = ctx.MobileWorkOrders.FirstOrDefault(x => x.MobileWorkOrderSeq == entryPoint.MobileWorkOrderSeq);
            }
            else if (entryPoint.TaskSeq != null && entryPoint.ExecutionInstanceSeq != null)
            {
                mobileWorkOrder = ctx.MobileWorkOrders.FirstOrDefault(x => x.TaskSeq == entryPoint.TaskSeq && x.ExecutionInstanceSeq == entryPoint.ExecutionInstanceSeq);
            }
            return mobileWorkOrder == null ? null : ctx.GetWorkTask(mobileWorkOrder.MobileWorkOrderSeq, mobileWorkOrder.UserId);
        }
        /// <summary>
        /// Gets list of work flows from Execution instance state, we need to make this to generalize way of survey handling.
        /// </summary>
        /// <param name="wt"></param>
        /// <returns>List of workFlowtype by current execution instance state</returns>
        public static List<MobileWorkflowType> GetCurrentWorkflowsForState(WorkTask wt)
        {
            var workFlows = new List<MobileWorkflowType>();
            //New work order
            if (wt.ActiveWorkOrder.IsNew())
                workFlows.Add(MobileWorkflowType.NewWorkOrder);
            //Executing task related actions.
            if (wt.JtExecutionInstance?.Objstate != null)
                switch (wt.JtExecutionInstance?.Objstate)
                {
                    case JtExecutionInstanceStates.Accepted:
                        workFlows.Add(MobileWorkflowType.Accept);
                        break;
                    case JtExecutionInstanceStates.Onroute:
                        workFlows.Add(MobileWorkflowType.OnRoute);
                        break;
                    case JtExecutionInstanceStates.Workstarted:
                        workFlows.Add(MobileWorkflowType.OnSite);
                        break;
                    case JtExecutionInstanceStates.Completed:
                        workFlows.Add(MobileWorkflowType.CompletedBefore);
                        workFlows.Add(MobileWorkflowType.CompletedAfter);
                        break;
                    default:
                        break;

                }
            return workFlows;
        }
    }
}
