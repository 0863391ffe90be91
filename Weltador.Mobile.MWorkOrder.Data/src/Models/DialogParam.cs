using Weltador.Mobile.MWorkOrder.Data.Enumerations;

namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// Dialog parameter
    /// </summary>
    public class DialogParam
    {
        /// <summary>
        /// Step type
        /// </summary>
        public WizardStepType StepType { get; set; }

        /// <summary>
        /// Work task
        /// </summary>
        public WorkTask WorkTask { get; set; }

        /// <summary>
        /// Custom parameter
        /// </summary>
        public object Parameter { get; set; }

        /// <summary>
        /// To indicate whether back navigation is allowed.
        /// </summary>
        public bool CantStepBack { get; set; }
    }
}
