/*
 * Report view model that generates a report file for a work task, with commands to save, show and
 * send it.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Windows.Storage;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IReportControlViewModel
    {
        string ReportFileName { get; set; }
        WorkTask WorkTask { get; set; }
        Task<StorageFile> GenerateReportAsync(WorkTask workTask);

        ICommand SaveReportCommand { get; }

        ICommand ShowReportCommand { get; }

        ICommand SendReportCommand { get; }
    }
}
