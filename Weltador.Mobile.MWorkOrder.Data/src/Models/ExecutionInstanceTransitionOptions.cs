using Weltador.Mobile.MWorkOrder.Data.Enumerations;

namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// Contains all options that needed for execution instance transition
    /// </summary>
    public class ExecutionInstanceTransitionOptions
    {
        /// <summary>
        /// KeepType used in suspend or cancelation.
        /// </summary>
        public MobileKeepReturn? ReturnType { get; set; }

        /// <summary>
        /// The transition that needs to be performed
        /// </summary>
        public ExecutionInstanceTransition Transition { get; set; }

        /// <summary>
        /// Reason for transition (Mostly to be set in EI suspend or cancellation)
        /// </summary>
        public string ReasonCode { get; set; }

        /// <summary>
        /// Reason for transition (Mostly to be set in EI suspend or cancellation)
        /// </summary>
        public string ReasonDescription { get; set; }

        /// <summary>
        /// Reason massages (Mostly to be set in EI cancellation)
        /// </summary>
        public string ReasonNote { get; set; }

        /// <summary>
        /// Only applicable when transition is Suspend or Cancel.
        /// True if the task is created through pool keep that control on the backend has been dismissed. 
        /// Otherwise pool keep popup will open when suspend or cancel.
        /// </summary>
        public bool IsPoolKeep { get; set; }

        /// <summary>
        /// True if only need to re-assign the task to the mechanic. This is used when execution instance is taken from pool with the reassignment flag on.
        /// The idea behind this is if we take the task from the pool and suspend it, it will not be re-assigned even the re-assignment flag is on
        /// in Navigo. To avoid that, the mobile app need to issue a special call.
        /// </summary>
        public bool RemovePoolKeepTask { get; set; }

        /// <summary>
        /// True or false. Set to true to raise transition events. Default is true.
        /// </summary>
        public bool RaiseTransitionEvents { get; set; } = true;
    }
}
