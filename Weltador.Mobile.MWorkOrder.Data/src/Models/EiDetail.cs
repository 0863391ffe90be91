/*
 * Pairs task data and a work task with a PM action and the actual equipment object, and resolves
 * the mobile work order sequence from whichever of the first two carries it.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    public class EiDetail
    {
        public TaskData TaskData { get; set; }
        public WorkTask WorkTask { get; set; }
        public PmActionRow PmAction { get; set; }
        public EquipmentObjectRow ActualObject { get; set; }

        public long MobileWorkOrderSeq 
        {
            get
            {
                // TaskData's work order wins when present; otherwise WorkTask is read, so WorkTask
                // must be set whenever TaskData or its MobileWorkOrder is null.
                if ((this.TaskData != null) && (this.TaskData.MobileWorkOrder != null))
                {
                    return this.TaskData.MobileWorkOrder.MobileWorkOrderSeq;
                }

                return this.WorkTask.MobileWorkOrder.MobileWorkOrderSeq;
            }
        }
    }
}
