/*
 * Reads the lookup lists used in work-order fault analysis: fault types, symptoms, causes, error
 * classes, performed actions, work types, priorities and discoveries. Each public method runs its
 * queries inside one WithDataContextAsync callback, tagged with a label string. The result is
 * materialized rows, a bool, or an EiSelectableData filled by helper methods that share the same
 * context. GetErrorSymptoms returns an unexecuted query that later filters narrow. A null argument
 * there means that column is not filtered.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.Data;
using WelriVio.Framework.Data;
using Weltador.Mobile.MWorkOrder.Data.Models;
using WelriVio.UI.Observables;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;

namespace Weltador.Mobile.MWorkOrder.Data.Services
{
  public partial class DataHandler : DataAccessor<AppsDataContext>, IDataHandler
  {
    /// <summary>
    /// Gets the work order symptoms.
    /// </summary>
    /// <param name="ctx">The Context.</param>
    /// <param name="itemClassId">The Item Class identifier.</param>
    /// <param name="errType">Type of the Error.</param>
    /// <param name="functionId">The Function Identifier.</param>
    /// <param name="errSymptom">The error symptom.</param>
    private IQueryable<SymptomRow> GetErrorSymptoms(AppsDataContext ctx, string itemClassId, string errType, string functionId, string errSymptom)
    {
      IQueryable<SymptomRow> symptoms = null;

      // With no specific symptom, every symptom whose code row has BlockLovUse equal to _FALSE is
      // returned, ordered by the code description. With a symptom, only rows matching it are
      // returned, and no ordering is applied.
      if (errSymptom == null)
      {
        // The join matches single-member anonymous keys on ErrSymptom. A symptom matched by
        // several code rows therefore appears once per matching row.
        symptoms = ctx.Symptoms.Join(ctx.WorkOrderSymptCodes, sym => new { sym.ErrSymptom }, mcc => new { mcc.ErrSymptom },
                   (sym, mcc) => new { sym, mcc })
                   .Where(h => h.mcc.BlockLovUse == _FALSE)
                   .OrderBy(h => h.mcc.Description)
                   .Select(h => h.sym);
      }
      else
      {
        symptoms = ctx.Symptoms.Join(ctx.WorkOrderSymptCodes, sym => new { sym.ErrSymptom }, mcc => new { mcc.ErrSymptom },
                   (sym, mcc) => new { sym, mcc })
                   .Where(h => h.mcc.BlockLovUse == _FALSE && h.sym.ErrSymptom == errSymptom)
                   .Select(h => h.sym);
      }

      // Filters stack as further Where clauses. For example, itemClassId and errType given with
      // functionId null narrow the query on the first two columns only.
      if (itemClassId != null)
        symptoms = symptoms?.Where(x => x.ItemClassId == itemClassId);

      if (errType != null)
        symptoms = symptoms?.Where(x => x.ErrType == errType);

      if (functionId != null)
        symptoms = symptoms?.Where(x => x.FunctionId == functionId);

      return symptoms;
    }

    /// <summary>
    /// ToArray runs the query inside the context callback. Only itemClassId affects the result.
    /// </summary>
    public async Task<IEnumerable<FaultTypeRow>> GetFaultTypes(string itemClassId, string selectedSymptom, string selectedCause)
    {
      return await WithDataContextAsync(ctx =>
      {
        return ctx
        .FaultTypes
        .Where(x => x.ItemClassId == itemClassId)
        .ToArray();
      }, "GetFaultTypes");
    }

    public async Task<bool> ItemClassHasErrorTypeChildren(string itemClassId, string errorType, string errorSymptom, string errorCause, string functionId)
    {
      return await WithDataContextAsync(ctx =>
      {
        // The result starts true only when the item class has a fault type with exactly errorType.
        // If it starts false, the other checks are skipped and false is returned.
        var fals = ctx.FaultTypes
        .Where(x => x.ItemClassId == itemClassId)               // primary:   ItemClassId
        .Any(x => x.ErrType == errorType);           // secondary: ErrType

        if (fals)
        {
          // Each non-null argument adds one check that is ANDed into the result, so a single
          // failed check gives false. For example, if the type exists and the symptom matches but
          // the cause is absent under that class and type, the result is false.
          if (errorCause != null)
          {
            var falsx = ctx.Causes.Where(x => x.ItemClassId == itemClassId && x.ErrType == errorType)
            .Any(x => x.ErrCause == errorCause);         // secondary: ErrCause

            fals &= falsx;
          }

          if (errorSymptom != null)
          {
            var falsxx = ctx.Symptoms.Where(x => x.ItemClassId == itemClassId && x.ErrType == errorType)
            .Any(x => x.ErrSymptom == errorSymptom);        // secondary: ErrSymptom

            fals &= falsxx;
          }

          if (functionId != null)
          {
            // Unlike the cause and symptom checks, the function check is scoped by item class
            // alone, not by error type.
            var falsxxx = ctx.ItemClassFunctions.Where(x => x.ItemClassId == itemClassId)
            .Any(x => x.FunctionId == functionId);

            fals &= falsxxx;
          }
        }

        return fals;
      }, "ItemClassHasErrorTypeChildren");
    }

    public async Task<EiSelectableData> GetFaultAnalysisDataAsync(string itemClassId, string symptom, string errType = null)
    {
      return await WithDataContextAsync(ctx =>
      {
        var data = new EiSelectableData()
        {
          ErrorClasses = GetWorkOrderClassCodes(ctx)
        };

        var types = GetSelectableWOErrTypeCodes(ctx, itemClassId, symptom);

        data.Types = types;

        // When exactly two type entries come back, causes are looked up for the last entry's
        // Value. In every other case, including a null list, the passed errType is used, and it
        // may itself be null.
        if (types != null && (types.Count == 2))
        {
          var causes = GetSelectableErrCauses(ctx, itemClassId, types.LastOrDefault().Value);

          data.Causes = causes;
        }
        else
        {
          var causes = GetSelectableErrCauses(ctx, itemClassId, errType);

          data.Causes = causes;
        }

        // Symptoms are filtered by the errType argument, not by the type chosen above. The symptom
        // argument only affects the type list.
        data.Symptoms = GetSymptoms(ctx, itemClassId, errType);

        return data;
      }, "GetFaultAnalysisDataAsync");
    }

    public async Task<EiSelectableData> GetErrorClassesAndPerformedActionsDataAsync()
    {
      // Both lists are read through the same context within one callback.
      return await WithDataContextAsync(ctx =>
      {
        var data = new EiSelectableData()
        {
          ErrorClasses = GetWorkOrderClassCodes(ctx),
          PerformedActions = GetSelectablePerformedActions(ctx)
        };

        return data;
      }, "GetErrorClassesAndPerformedActionsDataAsync");
    }

    public async Task<EiSelectableData> GetWorkTypesPrioritiesDiscoveriesDataAsync()
    {
      // Three independent lookup lists are read with no filtering arguments.
      return await WithDataContextAsync(ctx =>
      {
        var data = new EiSelectableData()
        {
          WorkTypes = GetSelectableWorkTypes(ctx),
          Discoveries = GetSelectableDiscoveryCodes(ctx),
          Priorities = GetSelectablePriorities(ctx),
        };

        return data;
      }, "GetWorkTypesPrioritiesDiscoveriesDataAsync");
    }

    public async Task<EiSelectableData> GetWorkTypesPrioritiesDiscoveriesSymptomsDataAsync(string itemClassId = null)
    {
      return await WithDataContextAsync(ctx =>
      {
        var data = new EiSelectableData()
        {
          WorkTypes = GetSelectableWorkTypes(ctx),
          Discoveries = GetSelectableDiscoveryCodes(ctx),
          Priorities = GetSelectablePriorities(ctx),
          Symptoms = GetSymptoms(ctx, itemClassId, null)
        };

        return data;
      }, "GetWorkTypesPrioritiesDiscoveriesSymptomsDataAsync");
    }

    public async Task<EiSelectableData> GetFaultAnalysisSymptomDataAsync(string itemClassId, string symptom, string errType = null)
    {
      // Only Symptoms is set; the other lists on the returned object are left as the initializer
      // leaves them.
      return await WithDataContextAsync(ctx =>
      {
        var data = new EiSelectableData()
        {
          Symptoms = GetSymptoms(ctx, itemClassId, errType)
        };

        return data;

      }, "GetFaultAnalysisSymptomDataAsync");
    }


  }
}
