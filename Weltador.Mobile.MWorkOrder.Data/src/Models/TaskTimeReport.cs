/*
 * Joins a task clocking row with its employee, resource group and time type, plus a separate
 * clocking sequence.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    public class TaskTimeReport
    {
        public MobileTaskClockingRow TaskClocking { get; set; }
        public MaintEmployeeRow Employee { get; set; }
        public MobileResourceGroupRow ResourceGroup { get; set; }
        public MobileTimeTypeRow TimeType { get; set; }
        public long ClockingSeq { get; set; }
    }
}
