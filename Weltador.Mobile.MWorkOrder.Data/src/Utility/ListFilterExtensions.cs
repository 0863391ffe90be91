using System;
using System.Linq;
using System.Linq.Expressions;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;

namespace Weltador.Mobile.MWorkOrder.Data.Utility
{
    /// <summary>
    /// Filters of lookup lists: which rows a list offers.
    /// </summary>
    public static class ListFilterExtensions
    {
        /// <summary>
        /// The cancel causes that apply to what is cancelled: a work assignment or a task step.
        /// </summary>
        public static Expression<Func<CancelWorkOrderCauseRow, bool>> ToListFilter(this CancelCauseFilter filter)
        {
            if (filter == CancelCauseFilter.TaskStep)
                return x => x.JtTaskStep == FndBoolean.True;
            return x => x.JtExecutionInstance == FndBoolean.True;
        }

        /// <summary>
        /// The rows that pass every filter.
        /// </summary>
        public static IQueryable<T> ApplyFilters<T>(this IQueryable<T> rows, params Expression<Func<T, bool>>[] filters)
        {
            return filters.Aggregate(rows, Queryable.Where);
        }
    }
}
