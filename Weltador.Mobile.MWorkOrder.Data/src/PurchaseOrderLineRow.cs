/*
 * Holds one purchase order line: part, quantities, delivery dates, locations and state. It is
 * keyed by a composite unique index over LineNo, OrderNo and ReleaseNo, all three marked
 * Mandatory. Most properties use the guarded setter that calls the inherited SetProperty only on a
 * change. CanIssue combines PartNo, InventoryPartDb and DemandOrderNo into one check, and
 * QtyReceived is a plain property outside the Column-mapped set.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    using WelriVio.Data;
    using System;

    /// <summary>
    /// The three key columns are strings, so a line is identified by LineNo, OrderNo and ReleaseNo
    /// together. The same LineNo may repeat under another order or release.
    /// </summary>
    [Table]
    [Index(Name = "ix_purchase_order_line", Unique = true, Columns = "LineNo, OrderNo, ReleaseNo")]
    public class PurchaseOrderLineRow : RowBase
    {
        #region private variable 
        /// <summary>
        /// The lifted != on nullable enums like GenYesNo? and PurchaseOrderLineStates? treats null
        /// as a distinct value, so setting either one to null after a value still calls
        /// SetProperty.
        /// </summary>
        private GenYesNo? _addrFlag;
        private string _buyUnitMeas;
        private string _conditionCode;
        private string _contract;
        private string _demandOrderNo;
        private string _description;
        private string _engChgLevel;
        /// <summary>
        /// InventoryPartDb is a string, and CanIssue tests it against the literal "TRUE".
        /// </summary>
        private string _inventoryPartDb;
        private string _lineNo;
        private string _locationNo;
        private string _lotBatchNo;
        private string _objevents;
        /// <summary>
        /// Objstate is a typed enum, while State and Objevents are free strings. They are stored in
        /// separate columns and no code here keeps them in sync.
        /// </summary>
        private PurchaseOrderLineStates? _objstate;
        private string _orderNo;
        private string _partNo;
        private DateTime? _plannedDeliveryDate;
        private double? _qty;
        private double? _receiptsInvoiced;
        private string _receiveFlag;
        private string _releaseNo;
        private string _serialNo;
        private string _state;
        private string _unitMeas;
        private string _vendorName;
        private DateTime? _wantedDeliveryDate;
        #endregion

        #region Public Properties
        /// <summary>
        /// Returns true only when all three conditions hold. PartNo is not null, InventoryPartDb
        /// equals "TRUE", and DemandOrderNo is not null.
        /// </summary>
        public bool CanIssue()
        {
            // The == comparison on strings is ordinal and case-sensitive, so "True" or "true"
            // makes this false. An empty PartNo or DemandOrderNo counts as present because only
            // null is rejected. For example, PartNo "P-1", InventoryPartDb "TRUE" and
            // DemandOrderNo null gives false.
            return PartNo != null && InventoryPartDb == "TRUE" && DemandOrderNo != null;
        }

        [Column(Storage = "_addrFlag")]
        public GenYesNo? AddrFlag
        {
            get { return _addrFlag; }
            set
            {
                if (_addrFlag != value)
                {
                    SetProperty(ref _addrFlag, value);
                }
            }
        }

        [Column(Storage = "_buyUnitMeas")]
        public string BuyUnitMeas
        {
            get { return _buyUnitMeas; }
            set
            {
                if (_buyUnitMeas != value)
                {
                    SetProperty(ref _buyUnitMeas, value);
                }
            }
        }

        [Column(Storage = "_conditionCode")]
        public string ConditionCode
        {
            get { return _conditionCode; }
            set
            {
                if (_conditionCode != value)
                {
                    SetProperty(ref _conditionCode, value);
                }
            }
        }

        [Column(Storage = "_contract")]
        public string Contract
        {
            get { return _contract; }
            set
            {
                if (_contract != value)
                {
                    SetProperty(ref _contract, value);
                }
            }
        }

        [Column(Storage = "_demandOrderNo")]
        public string DemandOrderNo
        {
            get { return _demandOrderNo; }
            set
            {
                if (_demandOrderNo != value)
                {
                    SetProperty(ref _demandOrderNo, value);
                }
            }
        }

        [Column(Storage = "_description")]
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    SetProperty(ref _description, value);
                }
            }
        }

        [Column(Storage = "_engChgLevel")]
        public string EngChgLevel
        {
            get { return _engChgLevel; }
            set
            {
                if (_engChgLevel != value)
                {
                    SetProperty(ref _engChgLevel, value);
                }
            }
        }

        [Column(Storage = "_inventoryPartDb")]
        public string InventoryPartDb
        {
            get { return _inventoryPartDb; }
            set
            {
                if (_inventoryPartDb != value)
                {
                    SetProperty(ref _inventoryPartDb, value);
                }
            }
        }

        /// <summary>
        /// LineNo, OrderNo and ReleaseNo are the only columns marked Mandatory, matching the three
        /// columns of the unique index.
        /// </summary>
        [Column(Storage = "_lineNo", Mandatory = true)]
        public string LineNo
        {
            get { return _lineNo; }
            set
            {
                if (_lineNo != value)
                {
                    SetProperty(ref _lineNo, value);
                }
            }
        }

        [Column(Storage = "_locationNo")]
        public string LocationNo
        {
            get { return _locationNo; }
            set
            {
                if (_locationNo != value)
                {
                    SetProperty(ref _locationNo, value);
                }
            }
        }

        [Column(Storage = "_lotBatchNo")]
        public string LotBatchNo
        {
            get { return _lotBatchNo; }
            set
            {
                if (_lotBatchNo != value)
                {
                    SetProperty(ref _lotBatchNo, value);
                }
            }
        }

        [Column(Storage = "_objevents")]
        public string Objevents
        {
            get { return _objevents; }
            set
            {
                if (_objevents != value)
                {
                    SetProperty(ref _objevents, value);
                }
            }
        }

        [Column(Storage = "_objstate")]
        public PurchaseOrderLineStates? Objstate
        {
            get { return _objstate; }
            set
            {
                if (_objstate != value)
                {
                    SetProperty(ref _objstate, value);
                }
            }
        }

        [Column(Storage = "_orderNo", Mandatory = true)]
        public string OrderNo
        {
            get { return _orderNo; }
            set
            {
                if (_orderNo != value)
                {
                    SetProperty(ref _orderNo, value);
                }
            }
        }

        [Column(Storage = "_partNo")]
        public string PartNo
        {
            get { return _partNo; }
            set
            {
                if (_partNo != value)
                {
                    SetProperty(ref _partNo, value);
                }
            }
        }

        [Column(Storage = "_plannedDeliveryDate")]
        public DateTime? PlannedDeliveryDate
        {
            get { return _plannedDeliveryDate; }
            set
            {
                if (_plannedDeliveryDate != value)
                {
                    SetProperty(ref _plannedDeliveryDate, value);
                }
            }
        }

        /// <summary>
        /// Qty and ReceiptsInvoiced are separate stored values, and this class never relates them
        /// to each other or to QtyReceived.
        /// </summary>
        [Column(Storage = "_qty")]
        public double? Qty
        {
            get { return _qty; }
            set
            {
                if (_qty != value)
                {
                    SetProperty(ref _qty, value);
                }
            }
        }

        [Column(Storage = "_receiptsInvoiced")]
        public double? ReceiptsInvoiced
        {
            get { return _receiptsInvoiced; }
            set
            {
                if (_receiptsInvoiced != value)
                {
                    SetProperty(ref _receiptsInvoiced, value);
                }
            }
        }

        [Column(Storage = "_receiveFlag")]
        public string ReceiveFlag
        {
            get { return _receiveFlag; }
            set
            {
                if (_receiveFlag != value)
                {
                    SetProperty(ref _receiveFlag, value);
                }
            }
        }

        [Column(Storage = "_releaseNo", Mandatory = true)]
        public string ReleaseNo
        {
            get { return _releaseNo; }
            set
            {
                if (_releaseNo != value)
                {
                    SetProperty(ref _releaseNo, value);
                }
            }
        }

        [Column(Storage = "_serialNo")]
        public string SerialNo
        {
            get { return _serialNo; }
            set
            {
                if (_serialNo != value)
                {
                    SetProperty(ref _serialNo, value);
                }
            }
        }

        [Column(Storage = "_state")]
        public string State
        {
            get { return _state; }
            set
            {
                if (_state != value)
                {
                    SetProperty(ref _state, value);
                }
            }
        }

        [Column(Storage = "_unitMeas")]
        public string UnitMeas
        {
            get { return _unitMeas; }
            set
            {
                if (_unitMeas != value)
                {
                    SetProperty(ref _unitMeas, value);
                }
            }
        }

        [Column(Storage = "_vendorName")]
        public string VendorName
        {
            get { return _vendorName; }
            set
            {
                if (_vendorName != value)
                {
                    SetProperty(ref _vendorName, value);
                }
            }
        }

        [Column(Storage = "_wantedDeliveryDate")]
        public DateTime? WantedDeliveryDate
        {
            get { return _wantedDeliveryDate; }
            set
            {
                if (_wantedDeliveryDate != value )
                {
                    SetProperty(ref _wantedDeliveryDate, value);
                }
            }
        }

        /// <summary>
        /// QtyReceived has no Column attribute and a plain auto-property setter, so assigning it
        /// never calls SetProperty. Nothing in this class reads it.
        /// </summary>
        public double? QtyReceived { get; set; }

        #endregion
    }
}
