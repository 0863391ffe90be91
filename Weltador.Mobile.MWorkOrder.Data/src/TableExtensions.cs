using System.Linq;
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    /// <summary>
    /// Query shortcuts over the app's tables.
    /// </summary>
    public static class TableExtensions
    {
        /// <summary>
        /// The rows that belong to the given task.
        /// </summary>
        public static IQueryable<T> ForTask<T>(this Table<T> table, AppsDataContext ctx, long taskSeq) where T : RowBase, ITaskChild
        {
            return table.Where(x => x.TaskSeq == taskSeq);
        }

        /// <summary>
        /// The mobile work orders created from a task, found through their source task id, which
        /// holds the task's mobile id or, once synchronised, its sequence.
        /// </summary>
        public static IQueryable<MobileWorkOrderRow> ForLinkedTasks(this Table<MobileWorkOrderRow> table, string mobileTaskId, long taskSeq)
        {
            var taskSeqText = taskSeq.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return table.Where(x => x.SourceTaskId != null && (x.SourceTaskId == mobileTaskId || x.SourceTaskId == taskSeqText) && x.TaskSeq != taskSeq);
        }
    }
}
