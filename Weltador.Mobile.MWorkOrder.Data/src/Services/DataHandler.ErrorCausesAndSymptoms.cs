/*
 * Builds pick lists and lookups for maintenance error causes and symptoms from an AppsDataContext.
 * Each public method runs its query inside WithDataContextAsync, tagged with its own name, and
 * turns the results into a list, an array or a single row before the delegate returns. Cause
 * queries join Causes to MaintenanceCauseCodes on ErrCause, keep codes whose BlockLovUse equals
 * _FALSE, and sort by the code's description. Symptom lookups either join ErrorAnalyses to
 * Symptoms or go through GetErrorSymptoms.
 */
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using WelriVio.Data;
using System.Threading.Tasks;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Data.Services
{
    public partial class DataHandler : WelriVio.Framework.Data.DataAccessor<AppsDataContext>, IDataHandler
    {
        /// <summary>
        /// Returns a selection list whose first entry is always a placeholder with empty text and a
        /// null value. Without an item class it lists every maintenance cause code. The BlockLovUse
        /// and errType filters apply only in the item-class branch.
        /// </summary>
        private static List<WelriVio.UI.Observables.SelectableItem<string>> GetSelectableErrCauses(AppsDataContext ctx, string itemClassId, string errType)
        {
            var causeTypes = new List<WelriVio.UI.Observables.SelectableItem<string>>();

            // Inserts a new row at the beginning of the collection.
            causeTypes.Insert(0, WelriVio.UI.Observables.SelectableItem<string>.Create(string.Empty, null));
            // An empty string is handled the same as null, so it selects the unfiltered branch.
            if (string.IsNullOrEmpty(itemClassId))
            {

                foreach (MaintenanceCauseCodeRow cause in ctx.MaintenanceCauseCodes.OrderBy(x => x.Description).ThenBy(x => x.ErrCause))
                {
                    // The label falls back to the code when the description is null or empty. For
                    // example, a description of "" with code "C1" shows "C1".
                    causeTypes.Add(new WelriVio.UI.Observables.SelectableItem<string>((!string.IsNullOrEmpty(cause.Description))? cause.Description: cause.ErrCause, cause.ErrCause));
                }
            }

            else
            {
                // The inner join drops causes that have no matching code row. A code that occurs
                // in several rows of either table yields one entry per matching pair.
                var causes = ctx.Causes
                .Join(
                     ctx.MaintenanceCauseCodes,
                     th => th.ErrCause,
                     bx => bx.ErrCause,
                     (ca, mcc) => new { ca, mcc })
                .Where(h => h.ca.ItemClassId == itemClassId && h.mcc.BlockLovUse == _FALSE &&
                   (errType == null || h.ca.ErrType == errType))
                .OrderBy(h => h.mcc.Description)
                .Select(h => new WelriVio.UI.Observables.SelectableItem<string>((h.mcc.Description) ?? (h.ca.ErrCause), h.ca.ErrCause))
                .ToArray()
                ;
                causeTypes.AddRange(causes);
            }
            // The result is never empty, because the placeholder is always present.
            return causeTypes;
        }

        /// <summary>
        /// Gets the cause detail asynchronous.
        /// </summary>
        /// <param name="itemClassId">The item class identifier.</param>
        /// <param name="errCause">The error cause.</param>
        /// <param name="errType">Type of the error.</param>
        /// <param name="functionId">The function identifier.</param>
        /// <param name="failingComponent">The failing component.</param>
        public async Task<CauseRow> GetCauseDetailAsync(string itemClassId, string errCause, string errType, string functionId, string failingComponent)
        {

            return await WithDataContextAsync(ctx =>
            {
                // A null or empty cause code returns null without running any query.
                if (string.IsNullOrEmpty(errCause))
                {
                    return null;
                }

                // Each later argument that is not null adds an equality filter, and a null
                // argument leaves that column unfiltered. For example, itemClassId "A" with all
                // other arguments null gives the first cause with this code in class "A".
                var query = ctx.Causes.Where(a => a.ErrCause == errCause);

                if (itemClassId != null)
                {
                    query = query.Where(a => a.ItemClassId == itemClassId);
                }

                if (errType != null)
                {
                    query = query.Where(a => a.ErrType == errType);
                }

                if (functionId != null)
                {
                    query = query.Where(a => a.FunctionId == functionId);
                }

                if (failingComponent != null)
                {
                    query = query.Where(a => a.FailingComponent == failingComponent);
                }

                // The query sets no ordering, so when several rows match it does not pin down
                // which one is returned.
                return query.FirstOrDefault();
            }, "GetCauseDetailAsync");

        }
        /// <summary>
        /// Gets the err causes asynchronous.
        /// </summary>
        /// <param name="itemClassId">The item class identifier.</param>
        /// <param name="errType">Type of the error.</param>
        public async Task<IEnumerable<CauseRow>> GetErrCausesAsync(string itemClassId, string errType)
        {

            return await WithDataContextAsync(ctx =>
            {
                // Uses the same row logic as GetErrCauseRows and returns the list it builds.
                return GetErrCauseRows(ctx, itemClassId, errType);
            }, "GetErrCausesAsync");
        }
        /// <summary>
        /// Returns the joined Cause rows themselves, sorted by code description and then by cause
        /// code. Both branches differ only in the item-class filter, and a null or empty
        /// itemClassId includes every class.
        /// </summary>
        private static List<CauseRow> GetErrCauseRows(AppsDataContext ctx, string itemClassId, string errType)
        {
            if (string.IsNullOrEmpty(itemClassId))
            {
                return ctx.Causes.OrderBy(x => x.ErrCause)
                             .Join(
                                 ctx.MaintenanceCauseCodes,
                                 th => th.ErrCause,
                                 bx => bx.ErrCause,
                                  (ca, mcc) => new { ca, mcc })
                             .Where(h => h.mcc.BlockLovUse == _FALSE
                                && (errType == null || h.ca.ErrType == errType))
                             .OrderBy(h => h.mcc.Description).ThenBy(h => h.ca.ErrCause)
                             .Select(h => h.ca)
                             .ToList();


            }
            else
            {
                return ctx.Causes.OrderBy(x => x.ErrCause)
                            .Join(
                                ctx.MaintenanceCauseCodes,
                                th => th.ErrCause,
                                bx => bx.ErrCause,
                                 (ca, mcc) => new { ca, mcc })
                            .Where(h => h.ca.ItemClassId == itemClassId && h.mcc.BlockLovUse == _FALSE
                               && (errType == null || h.ca.ErrType == errType))
                            .OrderBy(h => h.mcc.Description).ThenBy(h => h.ca.ErrCause)
                            .Select(h => h.ca)
                            .ToList();
            }
        }

        /// <summary>
        /// Gets the err symptoms asynchronous.
        /// </summary>
        /// <param name="itemClassId">The item class identifier.</param>
        /// <param name="errType">Type of the error.</param>
        public async Task<IEnumerable<SymptomRow>> GetErrSymptomsAsync(string itemClassId, string errType)
        {
            return await WithDataContextAsync(ctx =>
            {
                // Symptoms come from ErrorAnalyses rows that match both item class and error type.
                // Unlike the cause queries, errType is always used as a filter here, and a null
                // value does not mean "any".
                var symans = from ean in ctx.ErrorAnalyses
                             join sym in ctx.Symptoms
                             on ean.ErrSymptom equals sym.ErrSymptom
                             where ean.ItemClassId == itemClassId &&
                             ean.ErrType == errType
                             orderby sym.ErrSymptom
                             select sym;

                // The list is built while the context is still open, so callers get no query that
                // runs later.
                return symans.ToList();
            }, "GetErrSymptomsAsync");
        }

        /// <summary>
        /// Gets the err symptoms asynchronous.
        /// </summary>
        /// <param name="itemClassId">The item class identifier.</param>
        /// <param name="errType">Type of the error.</param>
        /// <param name="functionId">The function identifier.</param>
        public async Task<IEnumerable<SymptomRow>> GetErrSymptomsAsync(string itemClassId, string errType, string functionId)
        {
            // Passes null as the symptom to GetErrorSymptoms and copies the matches into an array.
            return await WithDataContextAsync(ctx => GetErrorSymptoms(ctx, itemClassId, errType, functionId, null).ToArray(), "GetErrSymptomsAsync");
        }
        /// <summary>
        /// Gets the err symptom asynchronous.
        /// </summary>
        /// <param name="itemClassId">The item class identifier.</param>
        /// <param name="errType">Type of the error.</param>
        /// <param name="errSymptom">The error symptom.</param>
        /// <param name="functionId">The function identifier.</param>
        public async Task<SymptomRow> GetErrSymptomAsync(string itemClassId, string errType, string errSymptom, string functionId)
        {
            return await WithDataContextAsync(ctx =>
            {
                // A null or empty symptom code returns null before the shared symptom query is
                // run.
                if (string.IsNullOrEmpty(errSymptom))
                {
                    return null;
                }
                // Runs the same filtered symptom query as the list overload, narrowed to this
                // symptom, and takes the first match or null.
                return GetErrorSymptoms(ctx, itemClassId, errType, functionId, errSymptom).FirstOrDefault();
            }, "GetErrSymptomAsync");
        }

       
    }
}
