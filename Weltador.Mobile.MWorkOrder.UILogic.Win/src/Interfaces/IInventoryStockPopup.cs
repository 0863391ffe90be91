/*
 * Popups showing QR codes for unplanned outgoing and incoming stock moves.
 */
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IInventoryStockPopup
    {
        Task<bool> ShowUnplannedOutgoingStockQRCode(MobileInvPartOfflineMoveRow inventoryPartPfflineMove);
        Task<string> ShowUnplannedIncomingStockQRCode();
    }
}
