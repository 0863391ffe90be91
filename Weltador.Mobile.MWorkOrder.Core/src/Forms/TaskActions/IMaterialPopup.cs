/*
 * Contract for a popup that issues or unissues one material requisition line, each call completing
 * with a bool.
 */
using Weltador.Mobile.MWorkOrder.Data;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions
{
    public interface IMaterialPopup
    {
        Task<bool> UnIssueMaterial(MobileMaterialReqLineRow material);
        Task<bool> IssueMaterial(MobileMaterialReqLineRow material);
    }
}
