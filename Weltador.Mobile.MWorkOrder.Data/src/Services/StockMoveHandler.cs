using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Framework;
using WelriVio.Framework.Data;
using WelriVio.Utility;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataChangedEvent = WelriVio.AppData.DataChangedEvent;
using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;
namespace Weltador.Mobile.MWorkOrder.Data.Services
{

    /// <summary>
    /// Handler for updating the stock
    /// </summary>
    public class StockMoveHandler : DataAccessor<AppsDataContext>, IStockMoveHandler
    {
        private readonly IAppsDataContextProvider _dbContext;
        private readonly ILogger _logger;
        private readonly ISyncController _syncController;
        private readonly IPerfLogger _perfLogger;
        private readonly IAppPermissions _permissions;
        private readonly IUser _userInfo;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="db">DB Context Provider</param>
        /// <param name="logger">Application logger</param>
        /// <param name="perfLogger">Performance logger</param>
        /// <param name="syncController">Synchronisation controller</param>
        /// <param name="permissions">Application permissions</param>
        /// <param name="userInfo">Includes name and mail address</param>
        /// <param name="eventAggregator">Event aggregator</param>
        public StockMoveHandler(IAppsDataContextProvider db, ILogger logger, IPerfLogger perfLogger, ISyncController syncController, IAppPermissions permissions, IUser userInfo, IEventAggregator eventAggregator)
            : base(db, logger, perfLogger)
        {
            _dbContext = db;
            _logger = logger;
            _perfLogger = perfLogger;
            _syncController = syncController;
            _permissions = permissions;
            _userInfo = userInfo;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Updates Incoming TASK stock via execute
        /// </summary>
        /// <param name="inventoryInTransitRows">InTransit row to update</param>
        /// <returns>True for success and False for failure</returns>
        public async Task<bool> UpdateIncomingTaskStockAsync(IEnumerable<InventoryInTransitRow> inventoryInTransitRows)
        {
            // Marks each in-transit row as fully received, then adds the received amount to the
            // matching material location. Returns false for a null or empty input and writes
            // nothing in that case.
            return await WithDataContextAsync
            (
                ctx =>
                {
                    if (inventoryInTransitRows == null || !inventoryInTransitRows.Any())
                    {
                        return false;
                    }

                    // Collects every row changed in either phase so one data-change notification
                    // covers both the in-transit and the location updates.
                    var rows = new HashSet<RowBase>();

                    // update in transit records to zero
                    foreach (var inventoryInTransitRow in inventoryInTransitRows)
                    {
                        var row = ctx.CloneRow(inventoryInTransitRow);
                        rows.Add(row);
                        ctx.InventoryInTransits.Attach(row);

                        // The whole in-transit amount is added to QtyReceived, and a null amount
                        // counts as 0. Example: QtyReceived 2 and QtyInTransit 5 give QtyReceived 7
                        // and QtyInTransit 0.
                        row.QtyReceived = row.QtyReceived.GetValueOrDefault(0) + row.QtyInTransit.GetValueOrDefault(0);
                        row.QtyInTransit = 0;
                    }

                    // In-transit rows are submitted and a sync is requested before the location
                    // quantities change, so the sync is queued even if the second phase fails.
                    ctx.SubmitChanges(true);
                    _syncController.RequestSync();

                    foreach (var inventoryInTransitRow in inventoryInTransitRows)
                    {
                        // update the mmloc records
                        var updfromInventoryInTransitRow = ctx.CloneRow(inventoryInTransitRow);
                        // The quantity comes from a fresh clone of the caller's row, not from the
                        // row zeroed in the first loop, so it still carries the in-transit amount.
                        var qty = (updfromInventoryInTransitRow?.QtyInTransit).GetValueOrDefault(0);

                        // The lookup seeds a new location row from the in-transit keys when no
                        // match exists.
                        var mobileMaterialLocationRow = GetMobileMaterialLocation(ctx, inventoryInTransitRow);
                        if (mobileMaterialLocationRow != null)
                        {
                            var row = ctx.CloneRow(mobileMaterialLocationRow);
                            rows.Add(row);
                            ctx.MobileMaterialLocations.Attach(row);

                            row.QtyOnhand = row.QtyOnhand.GetValueOrDefault(0) + qty;
                        }
                    }

                    ctx.SubmitChanges(false);

                    FireDataChangeEvent(rows);

                    return true;
                }, "UpdateIncomingTaskStockAsync"
            );
        }

        /// <summary>
        /// Updates Incoming TASK stock at the client.
        /// </summary>
        /// <param name="inventoryInTransitRow">InTransit row to update</param>
        /// <param name="qtyRecieved">Quantity to be recieved</param>
        /// <returns>True for success and False for failure</returns>
        public async Task<bool> UpdateIncomingStockQuantityLevelInClientAsync(InventoryInTransitRow inventoryInTransitRow, double? qtyRecieved)
        {
            // Receives part of an in-transit quantity: moves qtyRecieved from QtyInTransit to
            // QtyReceived, then adds it to on-hand stock at the matching location. Returns false
            // only for a null row.
            return await WithDataContextAsync
            (
                ctx =>
                {
                    // return if the record cannot be located
                    if (inventoryInTransitRow == null)
                    {
                        return false;
                    }

                    var rows = new HashSet<RowBase>();

                    // update the inventory in transit record
                    var updtoInventoryInTransitRow = ctx.CloneRow(inventoryInTransitRow);
                    rows.Add(updtoInventoryInTransitRow);

                    ctx.InventoryInTransits.Attach(updtoInventoryInTransitRow);
                    // A null qtyRecieved counts as 0, leaving all quantities unchanged. Example:
                    // received 2, in transit 5 and qtyRecieved 3 give received 5 and in transit 2.
                    updtoInventoryInTransitRow.QtyReceived = updtoInventoryInTransitRow.QtyReceived.GetValueOrDefault(0) + qtyRecieved.GetValueOrDefault(0);

                    // update the qty in transit
                    updtoInventoryInTransitRow.QtyInTransit = updtoInventoryInTransitRow.QtyInTransit.GetValueOrDefault(0) - qtyRecieved.GetValueOrDefault(0);

                    // The in-transit change is saved and the sync requested before the location
                    // row is touched.
                    ctx.SubmitChanges(true);
                    _syncController.RequestSync();

                    // update the mmloc record
                    var mobileMaterialLocationRow = GetMobileMaterialLocation(ctx, inventoryInTransitRow);
                    if (mobileMaterialLocationRow != null)
                    {
                        var updfromMmLocationRow = ctx.CloneRow(mobileMaterialLocationRow);
                        rows.Add(updfromMmLocationRow);

                        ctx.MobileMaterialLocations.Attach(updfromMmLocationRow);
                        // On-hand rises by the same amount just taken off in transit, keeping the
                        // two records consistent. Example: on-hand 10 plus 3 gives 13.
                        updfromMmLocationRow.QtyOnhand = updfromMmLocationRow.QtyOnhand.GetValueOrDefault(0) + qtyRecieved.GetValueOrDefault(0);

                        ctx.SubmitChanges(false);
                    }

                    FireDataChangeEvent(rows);

                    return true;
                }, "UpdateIncomingStockQuantityLevelInClientAsync"
            );
        }

        /// <summary>
        /// Gets the mobile material location record that corresponds to the inputted in transit record.
        /// </summary>
        /// <param name="ctx">Application database context.</param>
        /// <param name="inventoryInTransitRow">InTransit row to update</param>
        private static MobileMaterialLocationRow GetMobileMaterialLocation(AppsDataContext ctx, InventoryInTransitRow inventoryInTransitRow)
        {
            // Matches on all nine identifying fields of the in-transit row. The configuration and
            // activity sequence come straight from that row, unlike the outgoing and offline-move
            // lookups.
            var mobileMaterialLocationRow = ctx.MobileMaterialLocations
                .Where(x => x.ActivitySeq == inventoryInTransitRow.ActivitySeq
                    && x.ConfigurationId == inventoryInTransitRow.ConfigurationId
                    && x.Contract == inventoryInTransitRow.Contract
                    && x.EcLevel == inventoryInTransitRow.EngChgLevel
                    && x.LbNo == inventoryInTransitRow.LotBatchNo
                    && x.LocaNo == inventoryInTransitRow.LocationNo
                    && x.PartNo == inventoryInTransitRow.PartNo
                    && x.SerialNo == inventoryInTransitRow.SerialNo
                    && x.WdrNo == inventoryInTransitRow.WaivDevRejNo)
                .FirstOrDefault();
            // seed the values here if it does not exist
            if (mobileMaterialLocationRow == null)
            {
                // When no match exists, a new unsaved row is returned whose key fields are copied
                // from the in-transit row. Its on-hand is null and counts as 0 in the callers.
                mobileMaterialLocationRow = new MobileMaterialLocationRow();

                mobileMaterialLocationRow.ActivitySeq = inventoryInTransitRow.ActivitySeq;
                mobileMaterialLocationRow.ConfigurationId = inventoryInTransitRow.ConfigurationId;
                mobileMaterialLocationRow.Contract = inventoryInTransitRow.Contract;
                mobileMaterialLocationRow.EcLevel = inventoryInTransitRow.EngChgLevel;
                mobileMaterialLocationRow.LbNo = inventoryInTransitRow.LotBatchNo;
                mobileMaterialLocationRow.LocaNo = inventoryInTransitRow.LocationNo;
                mobileMaterialLocationRow.PartNo = inventoryInTransitRow.PartNo;
                mobileMaterialLocationRow.SerialNo = inventoryInTransitRow.SerialNo;
                mobileMaterialLocationRow.WdrNo = inventoryInTransitRow.WaivDevRejNo;
            }

            return mobileMaterialLocationRow;
        }

        /// <summary>
        /// Executed an outgoing task.
        /// </summary>
        /// <param name="outgoingTransportTaskLines">Outgoing transport task line to execute.</param>
        /// <returns></returns>
        public async Task<bool> QuickExecuteTaskStockAsync(IEnumerable<OutgoingTransportTaskLineRow> outgoingTransportTaskLines)
        {
            // Marks every outgoing line as executed, then subtracts each line's quantity from
            // on-hand stock at its source location. Returns false for a null or empty input.
            return await WithDataContextAsync
            (
                // Run this lambda function asynchronously
                ctx =>
                {
                    // return if the inputted list is empty
                    if (outgoingTransportTaskLines == null || !outgoingTransportTaskLines.Any())
                    {
                        return false;
                    }

                    var rows = new HashSet<RowBase>();

                    // loop through each of the outgoing lines
                    foreach (var outgoingTransportTaskLine in outgoingTransportTaskLines)
                    {
                        // now we can attach all the outgoing task lines
                        var updfromOutgoingTransportTaskLine = ctx.CloneRow(outgoingTransportTaskLine);
                        rows.Add(updfromOutgoingTransportTaskLine);

                        ctx.OutgoingTransportTaskLines.Attach(updfromOutgoingTransportTaskLine);
                        // These two string values mark the line as executed; the other methods
                        // here set the same pair.
                        updfromOutgoingTransportTaskLine.HandlerMethod = "HANDLE_EXECUTE";
                        updfromOutgoingTransportTaskLine.TransportTaskStatusDb = "EXECUTED";
                        // Replaces a null quantity with 0 so the stored line always holds a
                        // number.
                        updfromOutgoingTransportTaskLine.Quantity = updfromOutgoingTransportTaskLine.Quantity.GetValueOrDefault(0);
                    }

                    ctx.SubmitChanges(true);
                    _syncController.RequestSync();
                    // The notification is sent here, after the task lines are saved. It covers
                    // only the task lines; the location rows changed below are not added to it.
                    FireDataChangeEvent(rows);

                    // next we will update the matching qty on hand values
                    foreach (var outgoingTransportTaskLine in outgoingTransportTaskLines)
                    {
                        // update the mmloc record
                        var mobileMaterialLocationRow = GetMobileMaterialLocation(ctx, outgoingTransportTaskLine);

                        var updfromMmLocationRow = ctx.CloneRow(mobileMaterialLocationRow);
                        ctx.MobileMaterialLocations.Attach(updfromMmLocationRow);
                        // The original line's quantity is subtracted, with null counted as 0.
                        // On-hand can go below zero. Example: on-hand 4 minus 6 gives -2.
                        updfromMmLocationRow.QtyOnhand = updfromMmLocationRow.QtyOnhand.GetValueOrDefault(0) - outgoingTransportTaskLine.Quantity.GetValueOrDefault(0);
                    }

                    ctx.SubmitChanges(false);

                    return true;
                }, "QuickExecuteTaskStockAsync"
            );
        }

        /// <summary>
        /// Updates Outgoing TASK stock quantity via execute. (This is used when the tranfer is moving from one location to another in the same warehouse).
        /// </summary>
        /// <param name="outgoingTransportTaskLine">Outgoing transport task line to execute.</param>
        /// <param name="outgoingQty">Quantity to be outgoing.</param>
        /// <returns></returns>
        public async Task<bool> UpdateOutgoingTaskStockQuantityViaExecuteAsync(OutgoingTransportTaskLineRow outgoingTransportTaskLine, double? outgoingQty)
        {
            // Sets the line's quantity to outgoingQty, marks the line executed, then subtracts
            // that quantity from on-hand stock at the source location. Always returns true.
            return await WithDataContextAsync
            (
                ctx =>
                {
                    var rows = new HashSet<RowBase>();

                    // update the outgoing task line
                    var updtoOutgoingTransportTaskLine = ctx.CloneRow(outgoingTransportTaskLine);
                    rows.Add(updtoOutgoingTransportTaskLine);

                    ctx.OutgoingTransportTaskLines.Attach(updtoOutgoingTransportTaskLine);
                    // The quantity is saved on its own before the status change, so it is stored
                    // even if the second submit fails.
                    updtoOutgoingTransportTaskLine.Quantity = outgoingQty.GetValueOrDefault(0);

                    ctx.SubmitChanges(true);

                    // now we can attach all the outgoing task lines and update them
                    ctx.OutgoingTransportTaskLines.Attach(updtoOutgoingTransportTaskLine);
                    // The status change is a second submit on the same attached clone.
                    updtoOutgoingTransportTaskLine.HandlerMethod = "HANDLE_EXECUTE";
                    updtoOutgoingTransportTaskLine.TransportTaskStatusDb = "EXECUTED";
                    ctx.SubmitChanges(true);

                    // first sync the changes
                    _syncController.RequestSync();

                    // next we will update the matching qty on hand values
                    var mobileMaterialLocationRow = GetMobileMaterialLocation(ctx, outgoingTransportTaskLine);
                    if (mobileMaterialLocationRow != null)
                    {
                        var updfromMmLocationRow = ctx.CloneRow(mobileMaterialLocationRow);
                        ctx.MobileMaterialLocations.Attach(updfromMmLocationRow);

                        rows.Add(updfromMmLocationRow); 

                        // outgoingQty, not the line's earlier quantity, is subtracted, so it
                        // matches what was just saved on the line. A null value counts as 0.
                        updfromMmLocationRow.QtyOnhand = updfromMmLocationRow.QtyOnhand.GetValueOrDefault(0) - outgoingQty.GetValueOrDefault(0);

                        ctx.SubmitChanges(false);
                    }

                    FireDataChangeEvent(rows);

                    return true;
                }, "UpdateOutgoingTaskStockQuantityViaExecuteAsync"
            );
        }

        /// <summary>
        /// Gets the mobile material location record that corresponds to the inputted transport line
        /// that is going to update the stock.
        /// </summary>
        /// <param name="ctx">Application database context.</param>
        /// <param name="outgoingTransportTaskLine">Outgoing transport task line to execute.</param>
        private static MobileMaterialLocationRow GetMobileMaterialLocation(AppsDataContext ctx, OutgoingTransportTaskLineRow outgoingTransportTaskLine)
        {
            // The match uses the line's source contract and location, and ConfigurationId must be
            // "*".
            var mobileMaterialLocationRow = ctx.MobileMaterialLocations
                .Where(x => x.ActivitySeq == outgoingTransportTaskLine.ActivitySeq
                    && x.ConfigurationId == "*"
                    && x.Contract == outgoingTransportTaskLine.FromContract
                    && x.EcLevel == outgoingTransportTaskLine.EngChgLevel
                    && x.LbNo == outgoingTransportTaskLine.LotBatchNo
                    && x.LocaNo == outgoingTransportTaskLine.FromLocationNo
                    && x.PartNo == outgoingTransportTaskLine.PartNo
                    && x.SerialNo == outgoingTransportTaskLine.SerialNo
                    && x.WdrNo == outgoingTransportTaskLine.WaivDevRejNo)
                .FirstOrDefault();

            // seed the values here if it does not exist
            if (mobileMaterialLocationRow == null)
            {
                mobileMaterialLocationRow = new MobileMaterialLocationRow();

                // A seeded row gets a new activity sequence from the context instead of the
                // line's, so it can never match a later lookup by the line's ActivitySeq.
                mobileMaterialLocationRow.ActivitySeq = ctx.GetNextMobileMaterialLocationActivitySeq();
                mobileMaterialLocationRow.ConfigurationId = "*";
                mobileMaterialLocationRow.Contract = outgoingTransportTaskLine.FromContract;
                mobileMaterialLocationRow.EcLevel = outgoingTransportTaskLine.EngChgLevel;
                mobileMaterialLocationRow.LbNo = outgoingTransportTaskLine.LotBatchNo;
                mobileMaterialLocationRow.LocaNo = outgoingTransportTaskLine.FromLocationNo;
                mobileMaterialLocationRow.PartNo = outgoingTransportTaskLine.PartNo;
                mobileMaterialLocationRow.SerialNo = outgoingTransportTaskLine.SerialNo;
                mobileMaterialLocationRow.WdrNo = outgoingTransportTaskLine.WaivDevRejNo;
            }

            return mobileMaterialLocationRow;
        }



        /// <summary>
        /// Updates Inventory Part Offline Move stock quantity.
        /// </summary>
        /// <param name="invPartOfflineMove">Inventory part offline move object.</param>
        /// <returns></returns>
        public async Task<bool> UpdateInventoryPartOfflineMoveStockQuantityAsync(MobileInvPartOfflineMoveRow invPartOfflineMove, StockLevel stockLevelChange)
        {
            // Raises or lowers on-hand stock at the move's source location by the move quantity.
            // Any value other than DECREASE raises it. Always returns true.
            return await WithDataContextAsync
            (
                ctx =>
                {
                    var rows = new HashSet<RowBase>();

                    // update the mmloc record
                    var mobileMaterialLocationRow = GetMobileMaterialLocation(ctx, invPartOfflineMove);
                    if (mobileMaterialLocationRow != null)
                    {
                        // A null quantity counts as 0. Example: on-hand 8 with quantity 3 gives 5
                        // on DECREASE and 11 otherwise.
                        var qty = invPartOfflineMove.Quantity.GetValueOrDefault(0);

                        var updfromMmLocationRow = ctx.CloneRow(mobileMaterialLocationRow);
                        ctx.MobileMaterialLocations.Attach(updfromMmLocationRow);
                        rows.Add(updfromMmLocationRow);

                        if (stockLevelChange == StockLevel.Decrease)
                        {
                            updfromMmLocationRow.QtyOnhand = updfromMmLocationRow.QtyOnhand.GetValueOrDefault(0) - qty;
                        }
                        else
                        {
                            updfromMmLocationRow.QtyOnhand = updfromMmLocationRow.QtyOnhand.GetValueOrDefault(0) + qty;
                        }

                        // No sync is requested here, unlike the task methods.
                        ctx.SubmitChanges(false);
                    }

                    FireDataChangeEvent(rows);

                    return true;
                }, "UpdateInventoryPartOfflineMoveStockQuantityAsync"
            );
        }

        /// <summary>
        /// Gets the mobile material location record that corresponds to the inputted offline move that is going to update the stock.
        /// </summary>
        /// <param name="ctx">Application database context.</param>
        /// <param name="inventoryPartOfflineMove">Inventory part offline move that updates the stock.</param>
        private static MobileMaterialLocationRow GetMobileMaterialLocation(AppsDataContext ctx, MobileInvPartOfflineMoveRow inventoryPartOfflineMove)
        {
            // The match uses the same source contract and location with ConfigurationId "*" rules
            // as the outgoing-line lookup.
            var mobileMaterialLocationRow = ctx.MobileMaterialLocations
                .Where(x => x.ActivitySeq == inventoryPartOfflineMove.ActivitySeq
                    && x.ConfigurationId == "*"
                    && x.Contract == inventoryPartOfflineMove.FromContract
                    && x.EcLevel == inventoryPartOfflineMove.EngChgLevel
                    && x.LbNo == inventoryPartOfflineMove.LotBatchNo
                    && x.LocaNo == inventoryPartOfflineMove.FromLocationNo
                    && x.PartNo == inventoryPartOfflineMove.PartNo
                    && x.SerialNo == inventoryPartOfflineMove.SerialNo
                    && x.WdrNo == inventoryPartOfflineMove.WaivDevRejNo)
                .FirstOrDefault();

            // seed the values here if it does not exist
            if (mobileMaterialLocationRow == null)
            {
                mobileMaterialLocationRow = new MobileMaterialLocationRow();

                // As with outgoing lines, a seeded row takes a new activity sequence from the
                // context and has ConfigurationId "*".
                mobileMaterialLocationRow.ActivitySeq = ctx.GetNextMobileMaterialLocationActivitySeq();
                mobileMaterialLocationRow.ConfigurationId = "*";
                mobileMaterialLocationRow.Contract = inventoryPartOfflineMove.FromContract;
                mobileMaterialLocationRow.EcLevel = inventoryPartOfflineMove.EngChgLevel;
                mobileMaterialLocationRow.LbNo = inventoryPartOfflineMove.LotBatchNo;
                mobileMaterialLocationRow.LocaNo = inventoryPartOfflineMove.FromLocationNo;
                mobileMaterialLocationRow.PartNo = inventoryPartOfflineMove.PartNo;
                mobileMaterialLocationRow.SerialNo = inventoryPartOfflineMove.SerialNo;
                mobileMaterialLocationRow.WdrNo = inventoryPartOfflineMove.WaivDevRejNo;
            }

            return mobileMaterialLocationRow;
        }

        /// <summary>
        /// Sends a notification if the global event aggregator has been set.
        /// </summary>
        /// <param name="rows">Rows that have been changed.</param>
        private void FireDataChangeEvent(HashSet<RowBase> rows)
        {
            // Does nothing when no event aggregator is set or when no row changed.
            if (_eventAggregator == null)
            {
                return;
            }

            if (!rows.Any())
            {
                return;
            }

            // get a copy of the meta model for sending the data change
            var model = _dbContext.GetMetaModel();

            // process everything in the background
            Task.Run(() =>
            {
                try
                {
                    // construct the event arguments
                    DataChangedEventArgs eventArgs = DataChangedEventArgs.FromRows(model, rows, "User");

                    _eventAggregator.GetEvent<DataChangedEvent>().Publish(eventArgs);
                }
                catch(Exception ex)
                {
                    // do not really mind if the change event failed, queued up items will make sure updates gets there eventually
                    if(_logger != null)
                    {
                        _logger.HandleException(ExceptionType.UNEXPECTED, ex);
                    }
                }
            });
        }
    }
}
