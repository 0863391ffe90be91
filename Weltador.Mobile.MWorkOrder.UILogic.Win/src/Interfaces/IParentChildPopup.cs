/*
 * Parent-child popup for a work order row; the parent number may be null.
 */
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IParentChildPopup
    {
        Task<bool> ParentChild(ActiveWorkOrderRow row, long? parentWorkOrder);
    }
}
