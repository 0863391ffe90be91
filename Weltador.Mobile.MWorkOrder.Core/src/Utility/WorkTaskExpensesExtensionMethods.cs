namespace Weltador.Mobile.MWorkOrder.Core.Utility
{
    using System.Collections.Generic;
    using Weltador.Mobile.MWorkOrder.Data;
    using Weltador.Mobile.MWorkOrder.Data.Models;

    public static class WorkTaskExpensesExtensionMethods
    {
        #region Business rules

        /// <summary>
        /// Checks if the workTasks expenses are readonly or not
        /// </summary>
        /// <returns>true or false</returns>
        public static bool AreExpensesReadOnly(this WorkTask workTask)
        {
            // Read-only for a null task, a task on hold, or a state of Completed or Cancelled. A
            // missing instance or state maps to the enum's default value, which also counts as
            // read-only.
            return workTask == null
                   || (workTask.JtExecutionInstance?.Objstate).GetValueOrDefault()
                            .IsIn(default(JtExecutionInstanceStates),
                                  JtExecutionInstanceStates.Completed,
                                  JtExecutionInstanceStates.Cancelled)
                   || workTask.IsOnHold;
        }
        #endregion

    }
}
