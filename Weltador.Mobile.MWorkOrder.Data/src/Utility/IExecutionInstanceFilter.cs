using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;

namespace Weltador.Mobile.MWorkOrder.Data.Utility
{
  /// <summary>
  /// This interface describes the functions used by the WorkOrder Filter,
  /// for both database queries and in Memory filtering.
  /// </summary>
  public interface IExecutionInstanceFilter
  {
    /// <summary>
    /// Call this so the filter picks up the latest settings before Apply or ApplyFilter is used.
    /// </summary>
    void Refresh();

    /// <summary>
    /// Works on a single row in memory and has no database context.
    /// </summary>
    bool IsPMTask(JtExecutionInstanceRow row);

    /// <summary>
    /// Lists the quick filters shown to the user.
    /// </summary>
    IEnumerable<FilterHolder> GetAvailableQuickFilters();

    /// <summary>
    /// In-memory version of ApplyFilter; both should match the same rows for the same filter.
    /// </summary>
    bool Apply(JtExecutionInstanceRow row, WorkOrderFilter filter);
    
    /// <summary>
    /// Apply filter to JtTaskRow
    ///
    /// This is used to apply filters to the Pool list, including Services Area Filter
    /// </summary>
    /// <param name="row">JtTaskRow row</param>
    /// <param name="filter">PoolTaskFilter filter</param>
    /// <returns>True or False depedning on whether the filter applies to the row row</returns>
    bool Apply(JtTaskRow row, PoolTaskFilter filter);

    /// <summary>
    /// Runs the Function Expression for the WorkOrder query
    /// </summary>
    /// <param name="ctx">AppsDataContext</param>
    /// <param name="filter">The WorkOrderFilter</param>
    /// <returns>A Function Expression</returns>
    Expression<Func<JtExecutionInstanceRow, bool>> ApplyFilter(AppsDataContext ctx, WorkOrderFilter filter);

    /// <summary>
    /// The user's execution instances whose task matches the given workflow configuration
    /// </summary>
    IEnumerable<JtExecutionInstanceRow> FilterAllExecutionInstances(string userId, AppsDataContext ctx, long? workflowConfigSeq);
  }
}
