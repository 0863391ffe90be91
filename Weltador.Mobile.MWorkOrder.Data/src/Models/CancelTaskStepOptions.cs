/*
 * Carries a reason code, reason description and free-text note for cancelling a task step.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    public class CancelTaskStepOptions
    {
        public string ReasonCode { get; set; }
        public string ReasonDescription { get; set; }
        public string ReasonNote { get; set; }
    }
}
