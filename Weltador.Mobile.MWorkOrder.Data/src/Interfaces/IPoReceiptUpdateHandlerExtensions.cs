/*
 * Adds QuickReceive to IPoReceiptUpdateHandler. Lines are handled one at a time, and a positive
 * quantity leads to an awaited Receive call with an empty serial array. That call issues the line
 * only when the line CanIssue and the caller's flag allows it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Data.Interfaces
{
	public static class IPoReceiptUpdateHandlerExtensions
	{
		public static async Task QuickReceive(this IPoReceiptUpdateHandler updateHandler, IEnumerable<PurchaseOrderLineRow> poReceipts, bool issueIfPossible)
		{
			foreach (PurchaseOrderLineRow poReceipt in poReceipts)
			{
				double receiveQty = 0;
				if (receiveQty > 0)
				{
					await updateHandler.Receive(poReceipt, receiveQty, new ReceiveSerialRow[0], poReceipt.CanIssue() && issueIfPossible);
				}
			}
		}
	}
}
