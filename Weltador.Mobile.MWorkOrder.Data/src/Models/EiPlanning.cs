using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Models;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// Groups a work task with its loaded task data for planning.
    /// </summary>
    public class EiPlanning
    {
        /// <summary>
        /// Work task
        /// </summary>
        public WorkTask WorkTask { get; set; }

        /// <summary>
        /// Task data
        /// </summary>
        public TaskData TaskData { get; set; }
    }
}
