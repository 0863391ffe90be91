using System.Threading.Tasks;
namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// Task data
    /// </summary>
    public class TaskData
    {
        /// <summary>
        /// Active work order
        /// </summary>
        public ActiveWorkOrderRow ActiveWorkOrder { get; set; }

        /// <summary>
        /// Mobile work order
        /// </summary>
        public MobileWorkOrderRow MobileWorkOrder { get; set; }

        /// <summary>
        /// Jt task
        /// </summary>
        public JtTaskRow JtTask { get; set; }

        /// <summary>
        /// User id
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// Maintenance priority
        /// </summary>
        public MaintenancePriorityRow Priority { get; set; }
    }
}
