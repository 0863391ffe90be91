/*
 * Asynchronous cancel and save for numeric technical data.
 */
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface ITechnicalDataNumeric
    {
        Task Cancel();

        Task SaveChanges();
    }
}
