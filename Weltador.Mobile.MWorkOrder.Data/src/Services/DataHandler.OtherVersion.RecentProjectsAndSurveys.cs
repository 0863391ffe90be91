/*
 * Reads and writes the app data context for the data handler: it lists an employee's recent
 * resource groups, optionally filtered by time type, checks issued material lines and earlier
 * visits, and adds or replaces surveys. Only the survey methods write, through SubmitChanges.
 * ReplaceSurvey calls DeleteSurvey before AddNewSurvey because the add refuses any survey whose id
 * already exists.
 */
using System.Collections.Generic;
using System.Linq;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Utility;
using Weltador.Mobile.MWorkOrder.Data.Exceptions;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Localisation;

namespace Weltador.Mobile.MWorkOrder.Data.Services
{
   /// <summary>
   /// The class contains data operations for the app.
   /// </summary>
   public partial class DataHandler : DataAccessor<AppsDataContext>, IDataHandler
   {
      #region Public Methods

      /// <summary>
      /// The branch is picked by which of employeeNo and timeTypeId are non-empty, and every branch
      /// filters on company and contract. Rows are grouped by ResourceGroup and flattened back into
      /// key and value pairs. The pairs go into ToSafeDictionary keyed by ResourceGroup, so a group
      /// with several rows repeats its key. The returned list holds the dictionary's values.
      /// </summary>
      public IList<MobileResourceGroupRow> GetRecentProjects(string employeeNo = null, string timeTypeId = null, string company = null, string contract = null)
      {

         // Both employee and time type are given, so groups are kept only when a time type role of
         // that time type exists for their parent resource.
         if (!string.IsNullOrEmpty(employeeNo) && !string.IsNullOrEmpty(timeTypeId))
         {
            return
               (from rg in AppsContext.MobileResourceGroups
                  join ttr in AppsContext.MobileTimeTypeRoles
                     on new
                     {
                        rg.ResourceParentSeq,
                        rg.Company,
                        rg.Contract
                     } equals new
                     {
                        // The join compares anonymous objects, which need matching member names,
                        // so ResourceSeq is renamed to ResourceParentSeq.
                        ResourceParentSeq = ttr.ResourceSeq,
                        ttr.Company,
                        ttr.Contract
                     }
                  where rg.EmpNo == employeeNo && ttr.TimeTypeId == timeTypeId && rg.Company == company && rg.Contract == contract
                  select rg)
                  .ToList()
                  .GroupBy(x => x.ResourceGroup)
                  .SelectMany(g => g, (dic, v) => new { dic.Key, Value = v })
                  .ToSafeDictionary(g => g.Key, g => g.Value)
                  ?.Values
                  ?.ToList();
         }
         // With no time type, there is no join with the roles, so an employee's groups are
         // returned whether or not any role exists.
         if (!string.IsNullOrEmpty(employeeNo) && string.IsNullOrEmpty(timeTypeId))
         {
            return
               AppsContext.MobileResourceGroups
                  .Where(rg => rg.EmpNo == employeeNo && rg.Company == company && rg.Contract == contract)
                  .ToList()
                  .GroupBy(x => x.ResourceGroup)
                  .SelectMany(g => g, (dic, v) => new { dic.Key, Value = v })
                  .ToSafeDictionary(g => g.Key, g => g.Value)
                  ?.Values
                  ?.ToList();
         }

         if (!string.IsNullOrEmpty(employeeNo))
         {
            return
               (from rg in AppsContext.MobileResourceGroups
                  join ttr in AppsContext.MobileTimeTypeRoles
                     on new
                     {
                        rg.ResourceParentSeq,
                        rg.Company,
                        rg.Contract
                     } equals new
                     {
                        ResourceParentSeq = ttr.ResourceSeq,
                        ttr.Company,
                        ttr.Contract
                     }
                  where rg.EmpNo == employeeNo && rg.Company == company && rg.Contract == contract
                  select rg)
                  .ToList()
                  .GroupBy(x => x.ResourceGroup)
                  .SelectMany(g => g, (dic, v) => new { dic.Key, Value = v })
                  .ToSafeDictionary(g => g.Key, g => g.Value)
                  ?.Values
                  ?.ToList();
         }

         // With no employee, every group for the company and contract is listed and timeTypeId is
         // ignored.
         return
            AppsContext.MobileResourceGroups
               .Where(a => a.Company == company && a.Contract == contract)
               .GroupBy(x => x.ResourceGroup)
               .SelectMany(g => g, (dic, v) => new { dic.Key, Value = v })
               .ToSafeDictionary(g => g.Key, g => g.Value)
               ?.Values
               ?.ToList();
      }

      public bool GetRecentMaterialRequisitionLines(long taskSeq)
      {
         // Returns true when any line of the task has issued more than zero. The cast makes the
         // comparison lifted, so a null QtyIssued never counts.
         return AppsContext.MobileMaterialReqLines.Any(i => i.TaskSeq == taskSeq && i.QtyIssued > (double?)0);
      }

      /// <summary>
      /// A visit is valid when every earlier visit (lower VisitId) for the same resource activity
      /// is Completed or Incompleted. For example, earlier visits 1 and 2 that are both Completed
      /// make visit 3 valid.
      /// </summary>
      public bool IsValidNextPreviousAssignment(double resourceActivitySeq, long visitId)
      {
         var query = AppsContext.
               JtExecutionInstances
               .Where(x => x.ResourceActivitySeq == resourceActivitySeq && x.VisitId < visitId)
               .OrderBy(x => x.VisitId);
         // With no earlier visits, the first visit is always valid.
         if (!query.Any())
         {
            return true;
         }

         return query.All(x => x.Objstate == JtExecutionInstanceStates.Completed
                          || x.Objstate == JtExecutionInstanceStates.Incompleted);
      }

      public ServiceResult AddNewSurvey(MobileSurvey survey)
      {
         // The id is checked first, so a duplicate returns UniqueIdViolation and nothing is added
         // or submitted.
         if (AppsContext.MobileSurveys.Any(x => x.Survey.SurveyId == survey.Survey.SurveyId))
            return ServiceResult.UniqueIdViolation;

         //Inserting basic Info
         AppsContext.MobileSurveys.Add(survey.Survey);
         // Commits the insert before Success is reported.
         AppsContext.SubmitChanges();
         return ServiceResult.Success;
      }

      public ServiceResult ReplaceSurvey(MobileSurvey oldSurvey, MobileSurvey newSurvey)
      {
         DeleteSurvey(oldSurvey);

         return AddNewSurvey(newSurvey);
      }

      #endregion

      private enum SortType
      {
         Name,
         Date,
      }
   }
}
