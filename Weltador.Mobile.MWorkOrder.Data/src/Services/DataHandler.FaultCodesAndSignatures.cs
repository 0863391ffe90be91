/*
 * Reads lookup data for fault reporting (symptoms, fault types, fault causes, maintenance cause
 * codes), builds a parameter dictionary for a work task, and hands out new negative line numbers
 * and ids for signatures and outgoing transport task lines. Each public method runs its query
 * inside WithDataContextAsync, passing a lambda that receives the data context and a name string
 * for the operation. The symptom lookups share the private GetSymptoms builder, and the current
 * user comes from the shared _userInfo field. The numbering methods all follow one rule: the next
 * value is one below the current minimum, or -1 when that minimum is not negative.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Localisation;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Framework.Data;
using WelriVio.Utility;
using Microsoft.Practices.ObjectBuilder2;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Data.Services
{
    using WelriVio.UI.Observables;

    public partial class DataHandler : DataAccessor<AppsDataContext>, IDataHandler
    {
        #region IDataHandler Members

        #region Symptoms

        /// <summary>
        /// Builds a pick list of symptoms as label/value pairs, where the value is the symptom
        /// code. One of three queries is chosen: with neither class nor error type it lists every
        /// unblocked symptom code; with an error type it joins class symptoms to symptom codes and
        /// filters by class and error type; with only a class it does the same join without the
        /// error type filter. Every query keeps only codes whose BlockLovUse equals _FALSE and
        /// sorts by description.
        /// </summary>
        private static List<SelectableItem<string>> GetSymptoms(AppsDataContext ctx, string itemClassId, string errorType = null)
        {
            List<SelectableItem<string>> finalList = new List<SelectableItem<string>>();
            // The blank entry sits at index 0 ahead of every query result, so the list always
            // holds at least one item even when no symptom matches.
            finalList.Insert(0, SelectableItem<string>.Create(string.Empty));

            if (string.IsNullOrEmpty(itemClassId) && string.IsNullOrEmpty(errorType))
            {
                // The label falls back to the code when the description is null, so a code "S1"
                // with no description shows as "S1".
                ctx.WorkOrderSymptCodes.Where(x => x.BlockLovUse == _FALSE)
                    .OrderBy(x => x.Description)
                    .ForEach(x => finalList.Add(new SelectableItem<string>((x.Description ?? x.ErrSymptom), x.ErrSymptom)));
            }
            else
            {
                // A non-empty error type selects this branch even when itemClassId is empty, and
                // the class is still compared in the query.
                if (!string.IsNullOrEmpty(errorType))
                {
                    var items =
                        (from sym in ctx.Symptoms
                        join wosc in ctx.WorkOrderSymptCodes on sym.ErrSymptom equals wosc.ErrSymptom
                        where sym.ItemClassId == itemClassId && wosc.BlockLovUse == _FALSE && sym.ErrType == errorType
                        orderby wosc.Description
                        select new
                        {
                            ErrSymptom = (wosc.Description ?? sym.ErrSymptom),
                            Sym = sym.ErrSymptom
                        }).ToArray();

                    finalList.AddRange(from item in items
                                       select new SelectableItem<string>(item.ErrSymptom, item.Sym));
                }
                else
                {
                    // The query has no Distinct, so a symptom that appears in several Symptoms
                    // rows for the class, for example under two error types, yields one entry per
                    // row.
                    var items =
                        (from sym in ctx.Symptoms
                        join wosc in ctx.WorkOrderSymptCodes on sym.ErrSymptom equals wosc.ErrSymptom
                        where sym.ItemClassId == itemClassId && wosc.BlockLovUse == _FALSE
                        orderby wosc.Description
                        select new
                        {
                            ErrSymptom = wosc.Description ?? sym.ErrSymptom,
                            Sym = sym.ErrSymptom
                        }).ToArray();

                    finalList.AddRange(from item in items
                                       select new SelectableItem<string>(item.ErrSymptom, item.Sym));
                }
            }

            return finalList;
        }

        /// <summary>
        /// Builds the full pick list for the class without an error type, then returns the first
        /// entry whose Value equals errorSymptom, or null when none matches.
        /// </summary>
        public async Task<SelectableItem<string>> GetClassErrorSymptom(string itemClassId, string errorSymptom)
        {
            return await this.WithDataContextAsync(ctx =>
            {
                return (from cem in GetSymptoms(ctx, itemClassId)
                                where cem.Value == errorSymptom
                                select cem).FirstOrDefault();
            }, "GetClassErrorSymptom");
        }

        #endregion Symptoms

        #region Fault Type

        /// <summary>
        /// Retrieves distinct Error Types (Fault Codes)for a given Class or Symptom.
        /// </summary>
        /// <returns></returns>
        public async Task<IEnumerable<FaultTypeRow>> GetErrorTypesFromSymptom(string itemClassId, string selectedSymptom, string functionId)
        {
            // Each matching Symptoms row yields one FaultTypeRow that carries only ErrType; no
            // other field is filled, and no Distinct is applied.
            return await this.WithDataContextAsync(ctx => (from errorTypes in ctx.Symptoms
                                                           where errorTypes.ItemClassId == itemClassId && errorTypes.ErrSymptom == selectedSymptom
                                                                 && errorTypes.FunctionId == functionId
                                                           select new FaultTypeRow
                                                           {
                                                               ErrType = errorTypes.ErrType
                                                           }).ToArray(), "GetErrorTypesFromSymptom");
        }

        public async Task<FaultTypeRow> GetFaultType(string itemClassId, string errorType, string functionId)
        {
            return await this.WithDataContextAsync(ctx =>
            {
                // A null or empty error type returns null without querying.
                if (!string.IsNullOrEmpty(errorType))
                {
                    var faultTypes = ctx.FaultTypes.Where(x => x.ErrType == errorType);
                    // A null argument leaves its filter off, while an empty string is compared
                    // like any other value, so itemClassId "" matches only rows whose class id
                    // equals "".
                    if (itemClassId != null) faultTypes = faultTypes.Where(x => x.ItemClassId == itemClassId);
                    if (functionId != null) faultTypes = faultTypes.Where(x => x.FunctionId == functionId);

                    // No ordering is applied, so when several rows match, the first one the store
                    // returns is used.
                    return faultTypes?.FirstOrDefault();
                }
                else
                {
                    return null;
                }
            }, "GetFaultType");
        }


        public async Task<MaintenanceCauseCodeRow> GetMaintenanceCauseDetailAsync(string errorCause)
        {
            // Returns the first cause code row whose ErrCause equals the argument, or null when
            // none matches.
            return await this.WithDataContextAsync(ctx => ctx.MaintenanceCauseCodes.FirstOrDefault(a => a.ErrCause == errorCause)
            , "GetMaintenanceCauseDetailAsync");
        }

        #endregion Fault Type

        #region Fault Cause

        /// <summary>
        /// Retrieves Fault causes of Classification.
        /// </summary>
        /// <returns></returns>
        public async Task<IEnumerable<CauseRow>> GetErrorCausesFromType(string itemClassId, string errorType,
                                                                       string functionId, string failingComponent)
        {
            return await this.WithDataContextAsync(ctx =>
            {
                // The query runs when either argument is non-empty, and both ErrType and
                // ItemClassId are always compared against the given values.
                if (!string.IsNullOrEmpty(itemClassId) || !string.IsNullOrEmpty(errorType))
                {
                    var causes = ctx.Causes.Where(x => x.ErrType == errorType && x.ItemClassId == itemClassId);

                    // A null functionId or failingComponent skips that filter; an empty string
                    // filters for that exact value.
                    if (functionId != null) causes = causes.Where(x => x.FunctionId == functionId);
                    if (failingComponent != null) causes = causes.Where(x => x.FailingComponent == failingComponent);

                    return causes.ToArray();
                }
                else
                {
                    // When both class and error type are null or empty the result is null, not an
                    // empty array, so callers must check for null.
                    return null;
                }
            }, "GetErrorCausesFromType");
        }
        #endregion Fault Cause


        #region Execution Instance

        /// <summary>
        /// Alllows mobile user interface controls to be bound
        /// using an SourceObject.MemberName like format within
        /// the Mobile Action Meta Data
        /// </summary>
        public async Task<IDictionary<string, object>> GetExecutionInstanceIntegrationParametersAsync(long mobileWorkOrderSeq)
        {
            return await this.WithDataContextAsync(ctx =>
            {
                // Only a work task belonging to the current user is used; when none is found an
                // empty dictionary comes back.
                var workTask = GetWorkTask(ctx, mobileWorkOrderSeq, _userInfo.UserId);

                if (workTask != null)
                {
                    IMetaModel meta = _db.GetMetaModel();
                    // Keys are bare property names with no table prefix, so a property name shared
                    // by two tables keeps the value from the table copied last; the order is user
                    // info, active work order, execution instance, address, task.
                    IDictionary<string, object> parameters = new Dictionary<string, object>();

                    // Takes the first UserInfos row as the user whose values are copied.
                    AppUserInfo userInfo = ctx.UserInfos.FirstOrDefault();
                    meta.GetTable(typeof(AppUserInfo)).DataMembers.ForEach(member => parameters[member.PropertyName] = member.GetValue(userInfo));

                    meta.GetTable(typeof(ActiveWorkOrderRow)).DataMembers.ForEach(member => parameters[member.PropertyName] = member.GetValue(workTask.ActiveWorkOrder));
                    
                    // Execution instance fields are added only when the task has one, so those
                    // keys may be absent.
                    if (workTask.HasExecutionInstance)
                        meta.GetTable(typeof(JtExecutionInstanceRow)).DataMembers.ForEach(member => parameters[member.PropertyName] = member.GetValue(workTask.JtExecutionInstance));

                    // The address is looked up by the task sequence and its fields are added only
                    // when a row exists.
                    var address = GetJtTaskAddressRow(ctx, workTask.TaskSeq);
                    if (address != null)
                        meta.GetTable(typeof(JtTaskAddressRow)).DataMembers.ForEach(member => parameters[member.PropertyName] = member.GetValue(address));


                    meta.GetTable(typeof(JtTaskRow)).DataMembers.ForEach(member => parameters[member.PropertyName] = member.GetValue(workTask.JtTask));

                    return parameters;
                }

                return new Dictionary<string, object>();
            }, "GetExecutionInstanceIntegrationParametersAsync");
        }


        public async Task<bool> GetExecutionInstanceReportObject(long executionInstanceSeq, long taskSeq, EiReportObject woReportObject)
        {
            return await this.WithDataContextAsync(ctx =>
            {

                // The detail method fills woReportObject in place; the true passed in is its last
                // argument.
                GetExecutionInstanceReportObjectDetail(executionInstanceSeq, taskSeq, woReportObject, ctx, true);

                // The result is always true once the detail call returns; the report data travels
                // through woReportObject, not the return value.
                return true;
            }, "GetExecutionInstanceReportObject");
        }

        /// <summary>
        /// Collects descendant work order numbers depth first into the shared list, adding each
        /// number only once.
        /// </summary>
        private void GetChildWorkorderNumbersForPrint(AppsDataContext ctx, long woNo, ref List<long> childWorkOrderNumbers)
        {
            foreach (var workorderNumers in ctx.GetChildWorkOrderNumbers(woNo))
            {
                if (!childWorkOrderNumbers.Contains(workorderNumers))
                {
                    childWorkOrderNumbers.Add(workorderNumers);
                }

                // The recursion descends into every child whether or not that child was already in
                // the list.
                GetChildWorkorderNumbersForPrint(ctx, workorderNumers, ref childWorkOrderNumbers);
            }
        }


        #endregion Execution Instance

        #region Mobile Task Signature

        public async Task<MobileTaskSignatureRow> GetMobileTaskSignatureRow(long executionIndexSeq, long taskSeq, MobileTaskSignatureType signatureType, long? mobSignatureLineNo)
        {
            // The execution index argument is not part of the filter. Only signatures from the
            // current user match. A line number left unset takes the newest line of the type
            // (each save adds a line).
            return await this.WithDataContextAsync(ctx =>
                ctx.MobileTaskSignatures.Where(
                    ss => ss.TaskSeq == taskSeq &&
                          ss.ActualSignee == _userInfo.UserId &&
                          ss.MobSignatureType == signatureType &&
                          (mobSignatureLineNo == null || ss.MobSignatureLineNo == mobSignatureLineNo))
                   .OrderByDescending(ss => ss.RegTime)
                   .FirstOrDefault(), "GetMobileTaskSignatureRow");
        }

        /// <summary>
        /// Retrieves Mobile Task Signatures for the specified taskseq.
        /// </summary>
        public async Task<long> GetNextTaskSignatureLineNo(long executionIndexSeq, long taskSeq, MobileTaskSignatureType mobileSignatureType)
        {
            return await this.WithDataContextAsync(ctx =>
            {                
                // The minimum is taken over the task's signatures of every type, since the
                // signature type argument is not used in the filter.
                var taskSignatures = ctx.MobileTaskSignatures.ForTask(ctx, taskSeq).OrderBy(x => x.MobSignatureLineNo).FirstOrDefault();

                // The result is one below the task's smallest signature line number, so if that
                // number is -3 the result is -4. As with the transport counters, a non-negative
                // minimum gives -1, so a smallest line number of 2 gives -1. A task with no
                // signatures gets -1.
                return taskSignatures != null ? (taskSignatures.MobSignatureLineNo >= 0 ? -1 : taskSignatures.MobSignatureLineNo - 1) : -1;
            }, "GetNextTaskSignatureLineNo");
        }

        public async Task<long> GetNextOutgoingTransportTaskLineTransportTaskId()
        {
            return await this.WithDataContextAsync(ctx =>
            {
                // Uses the smallest TransportTaskId over all outgoing transport task lines; a
                // smallest id of -7 gives -8, and a smallest id of 5 gives -1.
                var outgoingTransportTaskLine = ctx.OutgoingTransportTaskLines.OrderBy(x => x.TransportTaskId).FirstOrDefault();

                return outgoingTransportTaskLine != null ? (outgoingTransportTaskLine.TransportTaskId >= 0 ? -1 : outgoingTransportTaskLine.TransportTaskId - 1) : -1;
            }, "GetNextOutgoingTransportTaskLineTransportTaskId");
        }

        /// <summary>
        /// Retrieves Outgoing Transport Task Lines with the specified transportTaskId.
        /// </summary>
        public async Task<long> GetNextOutgoingTransportTaskLineNo(long? transportTaskId = null)
        {
            return await this.WithDataContextAsync(ctx =>
            {
                // With a transport task id that has lines, the minimum is taken only over that
                // task's lines.
                if (transportTaskId != null)
                {
                    var outgoingTransportTaskLineByTransportTaskId = ctx.OutgoingTransportTaskLines.Where(x => x.TransportTaskId == transportTaskId);

                    if (outgoingTransportTaskLineByTransportTaskId != null && outgoingTransportTaskLineByTransportTaskId.Any())
                    {
                        // Example: lines of that task numbered -2 and -5 give -6.
                        var outgoingTransportTaskLine = outgoingTransportTaskLineByTransportTaskId.OrderBy(x => x.LineNo).FirstOrDefault();

                        return outgoingTransportTaskLine != null ? (outgoingTransportTaskLine.LineNo >= 0 ? -1 : outgoingTransportTaskLine.LineNo - 1) : -1;
                    }
                }

                // A null id, or an id with no lines, falls back to the minimum line number over
                // all outgoing transport task lines.
                var result = ctx.OutgoingTransportTaskLines.OrderBy(x => x.LineNo).FirstOrDefault();

                return result != null ? (result.LineNo >= 0 ? -1 : result.LineNo - 1) : -1;
            }, "GetNextOutgoingTransportTaskLineNo");
        }
        #endregion Mobile Signature

    }

    #endregion IDataHandler Members
}
