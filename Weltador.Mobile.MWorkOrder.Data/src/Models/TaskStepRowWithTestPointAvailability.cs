namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// Returned task step along with has test point flag.
    /// </summary>
    public class TaskStepRowWithTestPointAvailability
    {
        /// <summary>
        /// The task step
        /// </summary>
        public JtTaskStepRow TaskStep { get; set; }

        /// <summary>
        /// To indicate whether the test point is defined for the step.
        /// </summary>
        public bool HasTestPoint { get; set; }

        /// <summary>
        /// Initialize task step along with test points
        /// </summary>
        public TaskStepRowWithTestPointAvailability(JtTaskStepRow taskStepRow, bool testPointDefined)
        {
            // The flag comes from the caller and is not checked against the step.
            TaskStep = taskStepRow;
            HasTestPoint = testPointDefined;
        }
    }
}
