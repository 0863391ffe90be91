/*
 * Builds the pool task list for a user by joining task records with their mobile and active work
 * order rows within a pooled context.
 */
using System.Collections.Generic;
using System.Linq;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using WelriVio.Data;
using WelriVio.Framework.Data;

namespace Weltador.Mobile.MWorkOrder.Data.Services
{
    /// <summary>
    /// Handles all the data access for the module.
    /// </summary>
    public partial class DataHandler : DataAccessor<AppsDataContext>, IDataHandler
    {
        #region IDataHandler members

        /// <summary>
        /// Returns one PoolTask per matching task, mobile row and active row; tasks lacking either
        /// joined row are dropped, and a task with several matching mobile rows appears once per
        /// match.
        /// </summary>
        public List<PoolTask> GetPoolTasks(string userId, string sourceId, string taskSeq)
        {
            // ToList runs the query inside the callback, while ctx is in scope, and the user's
            // NewKeep rows may match by either sourceId or taskSeq.
            return ExecuteInContextPool(ctx =>
                (from task in ctx.JtTasks
                 join mwo in ctx.MobileWorkOrders on task.TaskSeq equals mwo.TaskSeq
                 join awo in ctx.ActiveWorkOrders on task.WoNo equals awo.WoNo
                 where mwo.UserId == userId && mwo.AssignmentType == MobileAssignmentType.NewKeep && (mwo.SourceTaskId == sourceId || mwo.SourceTaskId == taskSeq)
                 select new PoolTask(task, awo, mwo, ctx.Model.Source)).ToList());
        }

        #endregion
    }
}
