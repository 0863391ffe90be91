/*
 * Holds the identifiers a screen needs when new work is started from elsewhere. The static
 * factories copy keys from a work task, a work task key, task rows or plain numbers, and Type
 * records where the flow began. The WorkTaskKey property joins the nullable keys back into one key
 * object for the receiving side.
 */
using Weltador.Mobile.MWorkOrder.Data.Models;
using WelriVio.UI;

namespace Weltador.Mobile.MWorkOrder.Data.NavParams
{
    /// <summary>
    /// Unlike the other parameters, this one has no DataContract attributes. Every key is nullable,
    /// and each factory fills only some of them.
    /// </summary>
    public class NewWorkNavParam : NavigationParameter<NewWorkNavParam>
    {
        public enum NewWorkType
        {
            Task,
            WorkAssignment,
            WorkOrder,
            LinkedWorkOrder,
            FromExecutionInstance,
            TaskStepAdded,
            StepLogJournal,
            NewWork,
            NonWorkOrder,
            /// <summary>
            /// FromFeatureMenu and QuickWo have the same value as WorkOrder. A switch cannot give
            /// them separate cases, and a Type set to either one compares equal to WorkOrder.
            /// </summary>
            FromFeatureMenu = WorkOrder,
            QuickWo = WorkOrder
        }

        public long? WoNo { get; set; }

        public long? MobileWorkOrderSeq { get; set; }

        public long? TaskSeq { get; set; }

        public long? TaskStepSeq { get; set; }

        public long? ExecutionInstanceSeq { get; set; }

        /// <summary>
        /// Type is not nullable, so a parameter built without setting it holds Task, the member
        /// with value 0.
        /// </summary>
        public NewWorkType Type { get; set; }

        /// <summary>
        /// Only the two factories that take a WorkTask set State; every other factory leaves it
        /// null.
        /// </summary>
        public JtExecutionInstanceStates? State { get; set; }

        public MobileWorkflowType? WorkflowType { get; set; }

        public WorkTaskKey WorkTaskKey 
        { 
            get
            {
                // Missing keys become 0, but ExecutionInstanceSeq stays null, so a key built from
                // the shorter factories has a zero MobileWorkOrderSeq.
                return new WorkTaskKey(WoNo.GetValueOrDefault(), MobileWorkOrderSeq.GetValueOrDefault(), TaskSeq.GetValueOrDefault(), ExecutionInstanceSeq);
            }
        }

        /// <summary>
        /// This is the only factory that fills MobileWorkOrderSeq, ExecutionInstanceSeq and
        /// WorkflowType, so only its result rebuilds a full WorkTaskKey.
        /// </summary>
        public static NewWorkNavParam FromExecutionInstance(WorkTask wt, NewWorkType type, MobileWorkflowType workflowType)
        {
            return new NewWorkNavParam 
            { 
                WoNo = wt.WoNo, 
                MobileWorkOrderSeq = wt.MobileWorkOrderSeq, 
                TaskSeq = wt.TaskSeq, 
                ExecutionInstanceSeq = wt.ExecutionInstanceSeq, 
                Type = type, 
                State = wt.ExecutionInstanceState.CurrentState,
                WorkflowType = workflowType
            };
        }

        /// <summary>
        /// This overload leaves MobileWorkOrderSeq, ExecutionInstanceSeq and WorkflowType unset,
        /// unlike the three-argument one.
        /// </summary>
        public static NewWorkNavParam FromExecutionInstance(WorkTask wt, NewWorkType type)
        {
            return new NewWorkNavParam
            {
                WoNo = wt.WoNo,
                TaskSeq = wt.TaskSeq,
                Type = type,
                State = wt.ExecutionInstanceState.CurrentState
            };
        }

        /// <summary>
        /// The key is built from plain numbers, so State and WorkflowType stay null.
        /// </summary>
        public static NewWorkNavParam FromExecutionInstance(long woNo, long taskSeq, NewWorkType type)
        {
            return new NewWorkNavParam
            {
                WoNo = woNo,
                TaskSeq = taskSeq,
                Type = type
            };
        }

        /// <summary>
        /// Only WoNo and TaskSeq are taken from the key. Reading WorkTaskKey back gives a
        /// MobileWorkOrderSeq of 0 and a null ExecutionInstanceSeq, so the round trip keeps only
        /// those two parts.
        /// </summary>
        public static NewWorkNavParam FromWorkTaskKey(WorkTaskKey wtk, NewWorkType type)
        {
            return new NewWorkNavParam
            {
                WoNo = wtk.WoNo,
                TaskSeq = wtk.TaskSeq,
                Type = type
            };
        }

        public static NewWorkNavParam FromTask(JtTaskRow task, NewWorkType type)
        {
            return new NewWorkNavParam
            {
                WoNo = task.WoNo,
                TaskSeq = task.TaskSeq,
                Type = type
            };
        }

        /// <summary>
        /// This is the same as FromTask, plus TaskStepSeq, which no other factory sets.
        /// </summary>
        public static NewWorkNavParam FromTaskStep(JtTaskRow task, JtTaskStepRow taskStep, NewWorkType type)
        {
            return new NewWorkNavParam
            {
                WoNo = task.WoNo,
                TaskSeq = task.TaskSeq,
                Type = type,
                TaskStepSeq = taskStep.TaskStepSeq
            };
        }

        /// <summary>
        /// No keys are set; only the type says that a new work order is being created.
        /// </summary>
        public static NewWorkNavParam ForNewWorkOrder()
        {
            // With every key null, WorkTaskKey here gives 0 for WoNo, MobileWorkOrderSeq and
            // TaskSeq, and a null ExecutionInstanceSeq.
            return new NewWorkNavParam
            {
                Type = NewWorkType.WorkOrder
            };
        }
    }
}
