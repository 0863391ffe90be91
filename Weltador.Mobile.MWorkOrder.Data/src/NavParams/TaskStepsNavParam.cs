/*
 * Carries a task step position to a task-steps screen: the task and work order keys, the current
 * step, an optional row id and an optional list of step sequences to limit the steps to. The three
 * FromTaskStep overloads fill different subsets, and none of them sets WoNo, Rank, TotalCount or
 * CompletedCount, so these stay 0 on any instance they build. Equals compares only the step, task,
 * rank and total count.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using WelriVio.UI;

namespace Weltador.Mobile.MWorkOrder.Data.NavParams
{
    [DataContract]
    public class TaskStepsNavParam : NavigationParameter<TaskStepsNavParam>
    {
        [DataMember]
        public long WoNo { get; private set; }
        [DataMember]
        public int Rank { get; private set; }
        [DataMember]
        public int TotalCount { get; private set; }
        [DataMember]
        public int CompletedCount { get; private set; }
        /// <summary>
        /// Not nullable, so a null execution instance on the key becomes 0.
        /// </summary>
        [DataMember]
        public long ExecutionInstanceSeq { get; private set; }
        [DataMember]
        public long TaskSeq { get; private set; }
        [DataMember]
        public long TaskStepSeq { get; private set; }
        [DataMember]
        public long MobileWorkOrderSeq { get; private set; }
        [DataMember]
        public long? TaskStepRowID { get; private set; }
        /// <summary>
        /// Holds the caller's sequence as passed; it is null when no list is given.
        /// </summary>
        [DataMember]
        public IEnumerable<long> FilteredTaskStepSeqs { get; private set; }

        public TaskStepsNavParam()
        {
        }

        /// <summary>
        /// Sets task, work order and row id only; TaskStepSeq stays 0 and the filter list stays
        /// null.
        /// </summary>
        public static TaskStepsNavParam FromTaskStep(long mobileWorkOderSeq, long taskSeq, long taskStepRowID)
        {
            return new TaskStepsNavParam()
            {
                MobileWorkOrderSeq = mobileWorkOderSeq,
                TaskSeq = taskSeq,
                TaskStepRowID = taskStepRowID
            };
        }

        public static TaskStepsNavParam FromTaskStep(long mobileWorkOderSeq, long taskSeq, long taskStepSeq, long taskStepRowID, IEnumerable<long> taskStepSeqs)
        {
            return new TaskStepsNavParam()
            {
                MobileWorkOrderSeq = mobileWorkOderSeq,
                TaskSeq = taskSeq,
                TaskStepSeq = taskStepSeq,
                TaskStepRowID = taskStepRowID,
                FilteredTaskStepSeqs = taskStepSeqs
            };
        }


        /// <summary>
        /// A null execution instance or null step leaves the field at 0, and a null list leaves
        /// FilteredTaskStepSeqs null; TaskStepRowID is never set here.
        /// </summary>
        public static TaskStepsNavParam FromTaskStep(WorkTaskKey wtKey, IEnumerable<long> taskStepSeqs, long? taskStepSeq)
        {
            var obj = new TaskStepsNavParam();
            if (wtKey.ExecutionInstanceSeq.HasValue)
            {
                obj.ExecutionInstanceSeq = wtKey.ExecutionInstanceSeq.Value;
            }
            obj.TaskSeq = wtKey.TaskSeq;
            obj.MobileWorkOrderSeq = wtKey.MobileWorkOrderSeq;
            if (taskStepSeq.HasValue)
            {
                obj.TaskStepSeq = taskStepSeq.Value;
            }
            if (taskStepSeqs != null)
            {
                obj.FilteredTaskStepSeqs = taskStepSeqs;
            }

            return obj;
        }

        /// <summary>
        /// MobileWorkOrderSeq, ExecutionInstanceSeq, TaskStepRowID and the filter list are not
        /// compared; for example, two parameters for task 10, step 3 with different filter lists
        /// compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var objectRevision = obj as TaskStepsNavParam;
            if (objectRevision == null)
            {
                return false;
            }

            if (objectRevision.TaskStepSeq != TaskStepSeq)
            {
                return false;
            }
            if (objectRevision.TaskSeq != TaskSeq)
            {
                return false;
            }
            if (objectRevision.Rank != Rank)
            {
                return false;
            }
            if (objectRevision.TotalCount != TotalCount)
            {
                return false;
            }

            return true;
        }
    }
}
