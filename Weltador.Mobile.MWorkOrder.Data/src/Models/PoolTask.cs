using WelriVio.Database;

namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// A task offered in the pool, with its mobile work order, work order and priority; a linked
    /// task comes with its additional data.
    /// </summary>
    public class PoolTask
    {
        public JtTaskRow JtTask { get; set; }
        public MobileWorkOrderRow MobileWorkOrder { get; set; }
        public ActiveWorkOrderRow ActiveWorkOrder { get; set; }
        public MaintenancePriorityRow Priority { get; set; }
        public JtTaskAdditionalDataRow TaskAdditionalData { get; set; }

        /// <summary>
        /// The enumeration map the pool tasks were read with, for showing their values.
        /// </summary>
        public static IMapEnumeration MappingSource { get; set; }
    }
}
