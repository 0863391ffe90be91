/*
 * Reports a change to a work task: what kind of change it was, and the keys of the affected
 * execution instance, task, mobile work order and work order.
 */
using System;

namespace Weltador.Mobile.MWorkOrder.Events.EventArguments
{
    public class WorkTaskChangedEventArgs : EventArgs
    {
        public ExecutionInstanceChangeType ChangeType { get; private set; }

        /// <summary>
        /// Each key is nullable, so a publisher can pass null for any key it lacks.
        /// </summary>
        public long? ExecutionInstanceSeq { get; private set; }

        public long? TaskSeq { get; private set; }

        public long? MobileWorkOrderSeq { get; private set; }

        public long? WoNo { get; private set; }

        public WorkTaskChangedEventArgs(ExecutionInstanceChangeType type, long? executionInstanceSeq, long? taskSeq, long? mobileWorkOrderSeq, long? woNo)
        {
            ChangeType = type;
            ExecutionInstanceSeq = executionInstanceSeq;
            TaskSeq = taskSeq;
            MobileWorkOrderSeq = mobileWorkOrderSeq;
            WoNo = woNo;
        }
    }
}
