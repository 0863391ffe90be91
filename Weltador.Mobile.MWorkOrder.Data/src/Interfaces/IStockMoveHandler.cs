using System.Collections.Generic;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Models;

namespace Weltador.Mobile.MWorkOrder.Data.Interfaces
{
  /// <summary>
  /// Client-side stock adjustments for incoming and outgoing transport tasks and offline moves;
  /// every method reports success as a bool.
  /// </summary>
  public interface IStockMoveHandler
  {
    /// <summary>
    /// Updates incoming task stock for the given incoming task list
    /// </summary>
    /// <param name="inventoryInTransitRows">Incoming Task List</param>
    Task<bool> UpdateIncomingTaskStockAsync(IEnumerable<InventoryInTransitRow> inventoryInTransitRows);

    /// <summary>
    /// Updates incoming task stock for the given incoming task item
    /// </summary>
    /// <param name="inventoryInTransitRow">Incoming Task item</param>
    /// <param name="qtyRecieved">Qty recieved</param>
    Task<bool> UpdateIncomingStockQuantityLevelInClientAsync(InventoryInTransitRow inventoryInTransitRow, double? qtyRecieved);

    ///<summary>
    /// Quickly executes the tasks
    /// </summary>
    /// <param name="outgoingTransportTaskLines">Outgoing transport task lines</param>
    Task<bool> QuickExecuteTaskStockAsync(IEnumerable<OutgoingTransportTaskLineRow> outgoingTransportTaskLines);

    /// <summary>
    /// Updates outgoing task stock via the execute for the given outgoing task list
    /// </summary>
    /// <param name="outgoingTransportTaskLine">Outgoing Task List</param>
    /// <param name="outgoingQty">Outgoing Qty Filter</param>
    Task<bool> UpdateOutgoingTaskStockQuantityViaExecuteAsync(OutgoingTransportTaskLineRow outgoingTransportTaskLine, double? outgoingQty);

    /// <summary>
    /// Updates offline inventory move stock change quantity
    /// </summary>
    /// <param name="mobileOutgoingStock">MobileOutgoingStockRow</param>
    /// <param name="stockLevelChange">StockLevel</param>
    Task<bool> UpdateInventoryPartOfflineMoveStockQuantityAsync(MobileInvPartOfflineMoveRow mobileOutgoingStock, StockLevel stockLevelChange);
  }
}
