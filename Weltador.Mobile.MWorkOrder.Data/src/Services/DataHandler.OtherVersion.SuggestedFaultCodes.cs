/*
 * Runs lookups against the app's data context for fault reporting on work orders (symptoms,
 * causes, remedies and fault types), for task signatures and for mobile work orders raised from
 * tasks. Each public method passes a lambda to ExecuteQuery, which supplies the context as ctx and
 * returns whatever the lambda returns. The two mobile work order methods share one filter,
 * restricted to the current user through _userInfo.UserId.
 */
using System.Linq;
using System.Collections.Generic;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Model;
using WelriVio.Data;
using WelriVio.Framework.Data;
using Weltador.Mobile.MWorkOrder.Localisation;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Data.Services
{
   public partial class DataHandler : DataAccessor<AppsDataContext>, IDataHandler
   {
      /// <summary>
      /// Joins symptoms to symptom codes on ErrSymptom and keeps only pairs whose code has
      /// BlockLovUse equal to _FALSE, sorted by the code's description. A symptom that joins to
      /// several code rows appears once per match. A null errType matches every error type.
      /// </summary>
      public IList<SymptomRow> GetAvailableSuggestedSymptoms(WorkOrderClassification classification,
                                                             string itemClassId, string errType)
      {
         return ExecuteQuery(ctx =>
         {
            // A null or empty itemClassId skips the item-class filter, so symptoms of every class
            // are listed. Otherwise only symptoms of that exact class are kept.
            if(string.IsNullOrEmpty(itemClassId))
            {
               return ctx.Symptoms.Join(ctx.WorkOrderSymptCodes, sym => new { ErrSymptom = sym.ErrSymptom },
                                             mcc => new { ErrSymptom = mcc.ErrSymptom },
                                             (sym, mcc) => new { sym, mcc })
                                 .Where(h => h.mcc.BlockLovUse == _FALSE && (errType == null || h.sym.ErrType == errType))
                                 .OrderBy(h => h.mcc.Description)
                                 .Select(h => h.sym)
                                 .ToList();
            }

            return ctx.Symptoms.Join(ctx.WorkOrderSymptCodes, sym => new { ErrSymptom = sym.ErrSymptom },
                                          mcc => new { ErrSymptom = mcc.ErrSymptom },
                                          (sym, mcc) => new { sym, mcc })
                              .Where(h => h.sym.ItemClassId == itemClassId && h.mcc.BlockLovUse == _FALSE &&
                                     (errType == null || h.sym.ErrType == errType))
                              .OrderBy(h => h.mcc.Description)
                              .Select(h => h.sym)
                              .ToList();
         });
      }

      /// <summary>
      /// Joins causes to cause codes on ErrCause and keeps causes of the given item class and
      /// selected symptom whose code is not blocked for list use, sorted by the code's description.
      /// </summary>
      public IList<CauseRow> GetAvailableSuggestedCauses(WorkOrderClassification classification, string itemClassId, string selectedSymptom,
                                                         string selectedCause)
      {
         return ExecuteQuery(ctx =>
         {
            return ctx.Causes.Join(ctx.WorkOrderCauseCodes, cause => new { ErrCause = cause.ErrCause },
                                        mcc => new { ErrCause = mcc.ErrCause },
                                        (cause, mcc) => new { cause, mcc })
                             .Where(h => h.cause.ItemClassId == itemClassId && h.cause.ErrSymptom == selectedSymptom && h.mcc.BlockLovUse == false)
                                   .OrderBy(h => h.mcc.Description)
                                   .Select(h => h.cause)
                                   .ToList();
         });
      }

      public IList<RemedyRow> GetAvailableSuggestedRemedies(WorkOrderClassification classification, string itemClassId,
                                                            string selectedSymptom)
      {
         return ExecuteQuery(ctx =>
         {
            // Remedies are queried when at least one of the two keys is given. Both keys are still
            // compared by equality, so giving only the item class matches remedies whose
            // ErrSymptom equals the other argument as passed.
            if(!string.IsNullOrEmpty(itemClassId) || !string.IsNullOrEmpty(selectedSymptom))
            {
               return ctx.Remedies.Where(remedy => remedy.ItemClassId == itemClassId && remedy.ErrSymptom == selectedSymptom)
                                  .ToList();
            }
            // Callers get null rather than an empty list when both keys are missing.
            return null;
         });
      }

      /// <summary>
      /// Joins fault types to symptoms on the pair ErrType plus ItemClassId. Only fault types whose
      /// matching symptom has the given item class and symptom code are kept.
      /// </summary>
      public FaultTypeRow[] GetSymptomRelatedFaultTypes(WorkOrderClassification classification,
                                                        string errType, string itemClassId,
                                                        string selectedSymptom, string functionId)
      {
         return ExecuteQuery(ctx =>
         {
            if(!string.IsNullOrEmpty(itemClassId) || !string.IsNullOrEmpty(selectedSymptom))
            {
               var query = ctx.FaultTypes.Join(ctx.Symptoms, faultType => new { ErrType = faultType.ErrType, ItemClassId = faultType.ItemClassId },
                                                             sym => new { ErrType = sym.ErrType, ItemClassId = sym.ItemClassId },
                                                             (faultType, sym) => new { faultType, sym })
                                  .Where(h => h.sym.ItemClassId == itemClassId && h.sym.ErrSymptom == selectedSymptom)
                                  .Select(h => h.faultType);
               // A null functionId leaves the function filter off. Any other value, including an
               // empty string, narrows the result to that exact FunctionId.
               if(functionId != null)
               {
                  query = query?.Where(x => x.FunctionId == functionId);
               }
               return query.ToArray();
            }
            // Null rather than an empty array when neither key is given.
            return null;
         });
      }

      public MobileTaskSignatureRow GetMobileTaskSignatureDetailForJob(long executionIndexSeq,
                                                                              long taskSeq,
                                                                              MobileTaskSignatureType signatureType,
                                                                              long? mobSignatureLineNo = null)
      {
         return ExecuteQuery(ctx =>
         {
            // Without a line number, the newest signature by RegTime is returned for that
            // execution, task and type. With one, the first row carrying that exact line number is
            // returned. Either branch yields null when nothing matches.
            if(mobSignatureLineNo == null)
            {
               return ctx.MobileTaskSignatures.Where(i => i.ExecutionInstanceSeq == executionIndexSeq && i.TaskSeq == taskSeq && i.MobSignatureType == (int?)signatureType).OrderByDescending(x => x.RegTime).FirstOrDefault();
            }
            else
            {
               return ctx.MobileTaskSignatures.Where(i => i.ExecutionInstanceSeq == executionIndexSeq && i.TaskSeq == taskSeq && i.MobSignatureType == (int?)signatureType && i.MobSignatureLineNo == mobSignatureLineNo).FirstOrDefault();
            }
         });
      }

      public ActiveWorkOrderRow GetActiveWorkOrderFromMobileTask(string mobileTaskNo, long taskSeq = 0)
      {
         return ExecuteQuery(ctx =>
         {
            // Matches NewKeep assignments of the current user whose SourceTaskId equals
            // mobileTaskNo or, when taskSeq is positive, its decimal text; for example, taskSeq 42
            // also matches "42". The default of 0 turns the second match off.
            var query = ctx.MobileWorkOrders.Where(x => x.AssignmentType == (int?)MobileAssignmentType.NewKeep && x.UserId == _userInfo.UserId && (x.SourceTaskId == mobileTaskNo || (taskSeq > 0 && x.SourceTaskId == taskSeq.ToString())));
            if(query.Any())
            {
               // Several rows may match, so the first one that has a WoNo decides which active
               // work order is loaded. The result is null if no match has one.
               var woNo = query.FirstOrDefault(x => x.WoNo != null)?.WoNo;
               if(woNo != null)
               {
                  return ctx.ActiveWorkOrders.FirstOrDefault(x => x.WoNo == woNo);
               }
            }
            return null;
         });
      }

      public bool HaveMobileWorkOrderWithSourceTaskId(string mobileTaskNo, long taskSeq)
      {
         // Uses the same filter as GetActiveWorkOrderFromMobileTask, but reports true for any
         // match, even one without a WoNo.
         return ExecuteQuery(ctx =>
         {
            return ctx.MobileWorkOrders.Where(x => x.AssignmentType == (int?)MobileAssignmentType.NewKeep && x.UserId == _userInfo.UserId && (x.SourceTaskId == mobileTaskNo || (taskSeq > 0 && x.SourceTaskId == taskSeq.ToString()))).Any();
         });
      }
   }
}
