/*
 * Asynchronous cancel and save for alpha technical data.
 */
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface ITechnicalDataAlpha
    {
        Task Cancel();

        Task SaveChanges();
    }
}
