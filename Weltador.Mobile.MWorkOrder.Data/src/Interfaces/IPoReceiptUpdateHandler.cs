/*
 * Declares one asynchronous operation that receives a quantity, with serial rows, against a
 * purchase order line.
 */
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Models;

namespace Weltador.Mobile.MWorkOrder.Data.Interfaces
{
  public interface IPoReceiptUpdateHandler
  {
    Task Receive(PurchaseOrderLineRow poReceipt, double quantityToReceive, ReceiveSerialRow[] serials, bool issue);
  }
}
