/*
 * Gathers row inserts, updates and deletes into one pending data context and submits them
 * together. After the submit it adjusts stock, allocations and reservations for changed material
 * requisition lines, requests a background sync and publishes a data-changed event for the touched
 * rows. Attach, DeleteOnSubmit and Detach fill the pending context and two tracking collections
 * under one lock. SubmitChangesAsync or SubmitChangesAsyncLocally flush them, and ForgetChanges
 * drops them. Before the flush, the stored locations of returned material lines are read, so
 * post-processing in a second context can credit stock to them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

using Prism.Events;
using WelriVio.Database;
using WelriVio.Data;
using WelriVio.Framework;
using WelriVio.Utility;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Framework.Data;
using DataChangedEvent = WelriVio.AppData.DataChangedEvent;
using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;

namespace Weltador.Mobile.MWorkOrder.Data.Services
{
    /// <summary>
    /// Each instance holds one batch of pending changes; CreateUpdateHandler gives an independent
    /// batch.
    /// </summary>
    public class MWOUpdateHandler : IUpdateHandler
    {
        private readonly IAppsDataContextProvider _db;

        private readonly ILogger _logger;

        private readonly ISyncController _syncController;

        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Created on first use by Attach or DeleteOnSubmit and set to null after each submit or
        /// ForgetChanges, so every batch starts with a fresh context.
        /// </summary>
        private AppsDataContext _transitionDataContext;

        /// <summary>
        /// Guards the pending context and both tracking collections; every method that reads or
        /// changes them does so while holding it.
        /// </summary>
        private object _transitionLock = new object();

        /// <summary>
        /// Material requisition lines in the batch, in attach order; a line attached twice appears
        /// twice.
        /// </summary>
        private List<MobileMaterialReqLineRow> _requisitionLines = new List<MobileMaterialReqLineRow>();

        /// <summary>
        /// Rows reported in the data-changed event after a submit; equal rows are kept once.
        /// </summary>
        private HashSet<RowBase> _attachedRows = new HashSet<RowBase>();

        public MWOUpdateHandler(IAppsDataContextProvider db, ILogger logger, ISyncController syncController, IEventAggregator eventAggregator)
        {
            _db = db;
            _logger = logger;
            _syncController = syncController;
            _eventAggregator = eventAggregator;
        }

        public void Attach<T>(T row) where T : RowBase
        {
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            lock (_transitionLock)
            {
                // Make sure there's an instance of AppsDataContext in the transition field.
                if (_transitionDataContext == null)
                {
                    _transitionDataContext = _db.CreateDataContext();
                }

                // A RowId of zero or less marks a row not yet in the database, so it is queued for
                // insert; a positive id is attached so its changes are written as an update.
                if (row.RowId <= 0)
                {
                    _transitionDataContext.GetTable<T>().InsertOnSubmit(row);
                }
                else
                {
                    _transitionDataContext.GetTable<T>().Attach(row);
                }

                // Requisition lines are remembered so the submit can adjust stock, allocations and
                // reservations for them.
                MobileMaterialReqLineRow materialReqLine = row as MobileMaterialReqLineRow;
                if (materialReqLine != null)
                {
                    _requisitionLines.Add(materialReqLine);
                }

                // Track all attached rows for firing the update event
                _attachedRows.Add(row);
            }
        }

        /// <summary>
        /// Issues all database updates specified as pending against the
        /// database in a transaction. The pending updates are then cleared.
        /// </summary>
        public async Task SubmitChangesAsync()
        {
            await Task.Run(() =>
            {
                // Stays null when nothing was pending, which skips the event, though the sync
                // request below still runs.
                HashSet<RowBase> rows = null;

                lock (_transitionLock)
                {
                    if (_transitionDataContext != null)
                    {
                        // Stored locations must be read before SubmitChanges, because afterwards
                        // the database holds the line's new values.
                        var previousLocations = FindMaterialRequisitionLinesPreviousLocations();
                        _transitionDataContext.SubmitChanges();
                        // Clearing the field makes the next Attach start a new context rather than
                        // reuse a submitted one.
                        _transitionDataContext = null;

                        // Runs while the lock is still held, so no line can be attached while the
                        // list is processed and cleared.
                        PostProcessMaterialRequisitionLines(previousLocations);

                        // Detach all rows and copy the queue of changes to check later.
                        rows = _attachedRows;
                        _attachedRows = new HashSet<RowBase>();
                    }
                }

                // request background syncronization
                _syncController.RequestSync();

                // refresh
                if (rows != null)
                {
                    // Fired after the lock is released, with the swapped-out set, so new attaches
                    // are not blocked while the event is built.
                    FireDataChangeEvent(rows);
                }
            });
        }

        /// <summary>
        /// Issues all database updates specified as pending against the
        /// database in a transaction. The pending updates are then cleared.
        /// </summary>
        public async Task SubmitChangesAsyncLocally()
        {
            await Task.Run(() =>
            {
                HashSet<RowBase> rows = null;

                lock (_transitionLock)
                {
                    if (_transitionDataContext != null)
                    {
                        var previousLocations = FindMaterialRequisitionLinesPreviousLocations();
                        // Same flow as SubmitChangesAsync except that the pending context is
                        // written with SubmitChangesLocally; post-processing still submits its own
                        // context with SubmitChanges(false).
                        _transitionDataContext.SubmitChangesLocally();
                        _transitionDataContext = null;

                        PostProcessMaterialRequisitionLines(previousLocations);

                        // Detach all rows and copy the queue of changes to check later.
                        rows = _attachedRows;
                        _attachedRows = new HashSet<RowBase>();
                    }
                }

                // request background syncronization
                _syncController.RequestSync();

                // refresh
                if (rows != null)
                {
                    FireDataChangeEvent(rows);
                }
            });
        }

        private void FireDataChangeEvent(HashSet<RowBase> rows)
        {
            // Nothing is published without an event aggregator or when the batch touched no rows.
            if (_eventAggregator != null && rows.Any())
            {
                // The meta model is fetched on the calling thread and captured by the background
                // task.
                var metaModel = _db.GetMetaModel();

                // Schedule the work on the thread pool and return immediately.
                #pragma warning disable 4014
                Task.Run(() =>
                {
                    // No caller awaits this task, so any exception while building or publishing
                    // the event is logged as Information and swallowed.
                    try
                    {
                        var args = DataChangedEventArgs.FromRows(metaModel, rows, "User");

                        _eventAggregator.GetEvent<DataChangedEvent>().Publish(args);
                    }
                    catch (Exception e)
                    {
                        if (_logger != null)
                        {
                            _logger.HandleException(ExceptionType.Information, e);
                        }
                    }
                });
                #pragma warning restore 4014
            }
        }

        public void ForgetChanges()
        {
            lock (_transitionLock)
            {
                // Drops the pending context without submitting it and empties both collections, so
                // nothing from the batch is written or reported.
                _transitionDataContext = null;
                _requisitionLines.Clear();
                _attachedRows.Clear();
            }
        }

        public void DeleteOnSubmit<T>(T row) where T : RowBase
        {
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            // Only a RowId of exactly zero is rejected; negative ids pass this check.
            if (row.RowId == 0)
            {
                throw new ArgumentException("Row does not exist in the database.", "row");
            }

            lock (_transitionLock)
            {
                // Make sure there's an instance of AppsDataContext in the transition field.
                if (_transitionDataContext == null)
                {
                    _transitionDataContext = _db.CreateDataContext();
                }

                _transitionDataContext.GetTable<T>().DeleteOnSubmit(row);
                // Deleted rows are reported in the change event but not added to the requisition
                // list, so deleting a line adjusts no stock.
                _attachedRows.Add(row);
            }
        }

        public void Detach<T>(T row) where T : RowBase
        {
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            lock (_transitionLock)
            {
                // With no pending context there is nothing to detach from, but the row is still
                // removed from both tracking collections.
                if (_transitionDataContext != null)
                {
                    _transitionDataContext.GetTable<T>().Detach(row);
                }

                MobileMaterialReqLineRow materialReqLine = row as MobileMaterialReqLineRow;
                if (materialReqLine != null)
                {
                    // List.Remove drops only the first occurrence of a line attached more than
                    // once.
                    _requisitionLines.Remove(materialReqLine);
                }

                // This row should exist in the list of attached ones. No check for return value.
                _attachedRows.Remove(row);
            }
        }

        /// <summary>
        /// Create a new update handler instance.
        /// </summary>
        public IUpdateHandler CreateUpdateHandler()
        {
            // The new instance shares the dependencies but has its own pending context, lock and
            // collections, so its batch is submitted separately.
            return new MWOUpdateHandler(_db, _logger, _syncController, _eventAggregator);
        }

        /// <summary>
        /// Maps each returned material line to its location as stored before the submit; lines
        /// without an entry are looked up again with their new values in
        /// PostProcessMaterialRequisitionLines.
        /// </summary>
        private Dictionary<MobileMaterialReqLineRow, MobileMaterialLocationRow> FindMaterialRequisitionLinesPreviousLocations()
        {
            var previousLocations = new Dictionary<MobileMaterialReqLineRow, MobileMaterialLocationRow>();
            if (_requisitionLines.Count > 0)
            {
                var dataCtx = _db.CreateDataContext();
                foreach (MobileMaterialReqLineRow material in _requisitionLines)
                {
                    // Only saved lines with a negative quantity to issue are looked up, such as
                    // QtyToIssue -2; new lines and positive quantities get no entry.
                    if (material.QtyToIssue != null && material.QtyToIssue < 0 && !material.IsNew())
                    {
                        // Located this specific material requisition line in the database to be able to check the the old quantity to issue
                        var existingMaterials = dataCtx.MobileMaterialReqLines.Where(a => a.RowId == material.RowId);
                        MobileMaterialReqLineRow previous = existingMaterials.FirstOrDefault();

                        // If no stored location matches, null is stored for the line, which later
                        // skips both the fallback lookup and the stock update; Dictionary.Add
                        // throws if the same line object occurs twice in the list.
                        if (previous != null)
                        {
                            // A null activity sequence on the line is matched as 0 against the
                            // location's activity sequence.
                            long actSeq = material.ActivitySeq ?? 0;
                            // Locate the location object for this material requisition line in the database (if any exists)
                            var location = dataCtx.MobileMaterialLocations.FirstOrDefault(x => x.LocaNo == previous.LocationNo
                                                     && x.PartNo == previous.PartNo && x.Contract == previous.SpareContract
                                                     && x.LbNo == previous.LotBatchNo && x.SerialNo == previous.SerialNo
                                                     && x.EcLevel == previous.EngChgLevel && x.ConfigurationId == previous.ConfigurationId
                                                     && x.ActivitySeq == actSeq);
                            // Store the location object for later use
                            previousLocations.Add(material, location);
                        }
                    }
                }
            }

            return previousLocations;
        }

        /// <summary>
        /// Performs post processing on the material requisitions that has been changed according to the "requisitionLines" list.
        /// It will update inventory even though we are using the mobile context instead of the actual context
        /// </summary>
        private void PostProcessMaterialRequisitionLines(Dictionary<MobileMaterialReqLineRow, MobileMaterialLocationRow> previousLocations)
        {
            // Does nothing when the batch had no requisition lines; otherwise every change below
            // goes into one new context that is submitted at the end.
            if (_requisitionLines.Count > 0)
            {
                var dataCtx = _db.CreateDataContext();
                var materialReqLineMetaTable = dataCtx.Model.GetTable(typeof(MobileMaterialReqLineRow));

                foreach (MobileMaterialReqLineRow material in _requisitionLines)
                {
                    // The clone, not the original row, receives the changes below and is written
                    // by this context's submit.
                    var clonedMaterial = (MobileMaterialReqLineRow)materialReqLineMetaTable.CloneRow(material);
                    dataCtx.MobileMaterialReqLines.Attach(clonedMaterial);

                    if (clonedMaterial.QtyToIssue != null)
                    {
                        long actSeq = material.ActivitySeq ?? 0;
                        MobileMaterialLocationRow location;
                        // A line with a stored entry uses that location, even when it is null;
                        // other lines are matched on their current location values.
                        if (!previousLocations.TryGetValue(material, out location))
                        {
                            // If the previous location object is not available attempt to find it in the database
                            location = dataCtx.MobileMaterialLocations.FirstOrDefault(x => x.LocaNo == material.LocationNo
                                                     && x.PartNo == material.PartNo && x.Contract == material.SpareContract
                                                     && x.LbNo == material.LotBatchNo && x.SerialNo == material.SerialNo
                                                     && x.EcLevel == material.EngChgLevel && x.ConfigurationId == material.ConfigurationId
                                                     && x.ActivitySeq == actSeq);
                        }

                        // Set only when an allocation was reduced, so reserved stock at the
                        // location is lowered only in that case.
                        bool reservationChanged = false;

                        // Only attempt to update the allocation and material requisition line if the requisitioned qty is > 0
                        if (clonedMaterial.QtyToIssue.Value > 0)
                        {
                            // Locate the allocation in the database
                            MaintMaterialAllocationRow allocation = dataCtx.MaintMaterialAllocations.FirstOrDefault(x => x.SpareContract == clonedMaterial.SpareContract
                                                && x.PartNo == clonedMaterial.PartNo && x.MaintMaterialOrderNo == clonedMaterial.MaintMaterialOrderNo
                                                && x.ActivitySeq == actSeq && x.LineItemNo == clonedMaterial.LineItemNo && x.LocationNo == clonedMaterial.LocationNo
                                                && x.LotBatchNo == clonedMaterial.LotBatchNo && x.SerialNo == clonedMaterial.SerialNo
                                                && x.ConfigurationId == clonedMaterial.ConfigurationId && x.EngChgLevel == clonedMaterial.EngChgLevel
                                                && x.WaivDevRejNo == clonedMaterial.WaivDevRejNo);

                            // Locate the requisition lines in the database
                            var materialReqLine = dataCtx.MaintMaterialReqLines.FirstOrDefault(x => x.LineItemNo == clonedMaterial.LineItemNo
                                                && x.MaintMaterialOrderNo == clonedMaterial.MaintMaterialOrderNo);

                            // The requisition line, found by line item and order number, is
                            // attached so that closing it and reducing its assigned quantity are
                            // written with the batch.
                            if (materialReqLine != null)
                            {
                                dataCtx.MaintMaterialReqLines.Attach(materialReqLine);
                            }

                            // Null quantities count as 0, so QtyIssued 4 with PlanQty 4 closes the
                            // line, and a line with neither value set is closed too.
                            if (clonedMaterial.QtyIssued.GetValueOrDefault(0) >= clonedMaterial.PlanQty.GetValueOrDefault(0))
                            {
                                // Mark the material requisition line as closed
                                clonedMaterial.IsClosed = 1;
                                if (materialReqLine != null)
                                {
                                    // Mark the material requisition line as closed
                                    materialReqLine.IsClosed = 1;
                                }
                            }

                            // The allocation changes only if it exists and still has a positive
                            // assigned quantity.
                            if (allocation != null && allocation.QtyAssigned != null && allocation.QtyAssigned > 0)
                            {
                                dataCtx.MaintMaterialAllocations.Attach(allocation);
                                allocation.QtyAssigned = allocation.QtyAssigned.Value - clonedMaterial.QtyToIssue.Value;
                                // Clamped at zero: QtyAssigned 5 with QtyToIssue 8 gives -3, which
                                // is stored as 0.
                                allocation.QtyAssigned = Math.Max(0, allocation.QtyAssigned.Value);
                                reservationChanged = true;

                                if (materialReqLine != null)
                                {
                                    if (materialReqLine.QtyAssigned != null)
                                    {
                                        // Make sure that the quantity assigned at the material requisition lines follows the quantity assigned at the allocation
                                        materialReqLine.QtyAssigned = materialReqLine.QtyAssigned.Value - clonedMaterial.QtyToIssue.Value;
                                        materialReqLine.QtyAssigned = Math.Max(0, materialReqLine.QtyAssigned.Value);
                                    }
                                }
                            }
                        }

                        // Update the qty available at the part location if a part location object is available
                        if (location != null && location.QtyOnhand != null)
                        {
                            // Issuing subtracts from on-hand stock and returning adds to it:
                            // QtyOnhand 10 becomes 7 with QtyToIssue 3, or 12 with QtyToIssue -2.
                            dataCtx.MobileMaterialLocations.Attach(location);

                            if (location.QtyOnhand != null)
                            {
                                location.QtyOnhand = location.QtyOnhand.Value - clonedMaterial.QtyToIssue.Value;
                                // Lines whose SerialNo is "*" leave CurrentPos unchanged;
                                // otherwise a positive issue marks it Issued only when IssueDone
                                // is "TRUE", and any return marks it InInventory.
                                if (clonedMaterial.SerialNo != "*")
                                {
                                    if (clonedMaterial.IssueDone == "TRUE" && (clonedMaterial.QtyToIssue > 0 && clonedMaterial.QtyToIssue != null))
                                    {
                                        location.CurrentPos = "Issued";
                                    }
                                    if (clonedMaterial.QtyToIssue < 0 && clonedMaterial.QtyToIssue != null)
                                    {
                                        location.CurrentPos = "InInventory";
                                    }
                                }
                            }

                            // Reserved quantity drops by the issued amount only for positive
                            // issues whose allocation was reduced, and is clamped at zero like the
                            // allocation.
                            if (reservationChanged && location.QtyReserved != null)
                            {
                                if (clonedMaterial.QtyToIssue.Value > 0)
                                {
                                    location.QtyReserved = location.QtyReserved.Value - clonedMaterial.QtyToIssue.Value;
                                    location.QtyReserved = Math.Max(0, location.QtyReserved.Value);
                                }
                            }
                        }
                    }

                    // This prevents increasing the material stock once more after posting the material requisition
                    clonedMaterial.QtyToIssue = null;
                }

                // Everything attached above is written in this one call, and the list is then
                // cleared for the next batch.
                dataCtx.SubmitChanges(false);
                _requisitionLines.Clear();
            }
        }
    }
}
