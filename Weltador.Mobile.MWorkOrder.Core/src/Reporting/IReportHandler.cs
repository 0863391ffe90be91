/*
 * Declares asynchronous generation of an HTML work-order report string for a WorkTask.
 */
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Models;

namespace Weltador.Mobile.MWorkOrder.Core.Reporting
{
    public interface IReportHandler
    {
        Task<string> GetWorkOrderHtmlReportAsync(WorkTask wt);
    }
}
