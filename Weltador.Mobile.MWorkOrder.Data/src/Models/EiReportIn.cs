using Weltador.Mobile.MWorkOrder.Data.Models;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// Pairs a work task with its loaded task data for reporting in.
    /// </summary>
    public class EiReportIn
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
