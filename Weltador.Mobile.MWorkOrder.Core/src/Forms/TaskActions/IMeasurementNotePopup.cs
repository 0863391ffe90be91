/*
 * Contract for a popup that takes one object measurement row and completes with a bool.
 */
using Weltador.Mobile.MWorkOrder.Data;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions
{
    public interface IMeasurementNotePopup
    {
        Task<bool> MeasurementNote(MobileObjectMeasurementRow measurement);
    }
}
