using Weltador.Mobile.MWorkOrder.Data.Models;

namespace Weltador.Mobile.MWorkOrder.Data
{
    /// <summary>
    /// A work task or task data with its reported and actual objects and the task address.
    /// </summary>
    public class TaskObject
    {
        public WorkTask WorkTask { get; set; }
        public TaskData TaskData { get; set; }
        public EquipmentObjectRow ReportedObject { get; set; }
        public EquipmentObjectRow ActualObject { get; set; }
        public JtTaskAddressRow Address { get; set; }

        /// <summary>
        /// False when the user's settings do not allow the object on the task to be changed.
        /// </summary>
        public bool CanChangeObject { get; set; }
    }
}
