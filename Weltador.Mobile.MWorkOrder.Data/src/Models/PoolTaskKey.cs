/*
 * Identifies a task by work order sequence, task sequence and execution instance sequence.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    public class PoolTaskKey
    {
        public long MobileWorkOrderSeq { get; set; }
        public long TaskSeq { get; set; }
        public long ExecutionInstanceSeq { get; set; }
    }
}
