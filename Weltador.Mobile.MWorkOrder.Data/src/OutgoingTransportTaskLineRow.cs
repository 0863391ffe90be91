/*
 * Describes one line of an outgoing transport task as a RowBase-derived table row. It carries
 * part, lot, serial and quantity data, from and to contract and location, a status string and a
 * handling-unit number. Each column is a private field named in its Column attribute's Storage
 * string, and each setter calls the inherited SetProperty only when the value differs from the
 * field. The unique index pairs LineNo with TransportTaskId, so a line number may repeat across
 * tasks but not within one task. Properties are independent of each other and may be set in any
 * order.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using WelriVio.Data;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Data
{
	[Table]
	[Index(Name = "ix_outgoing_transport_task_line", Columns = "LineNo, TransportTaskId", Unique = true)]
	public class OutgoingTransportTaskLineRow : RowBase
	{
        private Nullable<long> _activitySeq;
        private string _conditionCode;
        private Nullable<DateTime> _createDate;
        private string _description;
        private Nullable<InventoryPartDestination> _destination;
        private string _engChgLevel;
        private string _fromContract;
        private string _fromLocationNo;
        private Nullable<long> _handlingUnitId;
        /// <summary>
        /// Unlike the other numbers here, the two index columns are non-nullable long and start at
        /// 0 on a new row.
        /// </summary>
        private long _lineNo;
        private string _lotBatchNo;
        private string _partNo;
        private Nullable<double> _quantity;
        private string _serialNo;
        private string _toContract;
        private string _toLocationNo;
        private long _transportTaskId;
        private string _transportTaskStatusDb;
        private string _waivDevRejNo;

        public OutgoingTransportTaskLineRow()
        {
        }

        [Column(Storage = "_activitySeq")]
        public Nullable<long> ActivitySeq
        {
            get { return _activitySeq; }
            set
            {
                if (_activitySeq != value)
                {
                    // Nullable<long> comparison: null over null skips SetProperty, while null to 0
                    // or 0 to null counts as a change.
                    SetProperty(ref _activitySeq, value, "ActivitySeq");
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
                    SetProperty(ref _conditionCode, value, "ConditionCode");
                }
            }
        }

        [Column(Storage = "_createDate")]
        public Nullable<DateTime> CreateDate
        {
            get { return _createDate; }
            set
            {
                // DateTime equality compares ticks only, not Kind, so a UTC value with the same
                // ticks as the stored local one counts as unchanged and the stored Kind stays as
                // it was.
                if (_createDate != value)
                {
                    SetProperty(ref _createDate, value, "CreateDate");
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
                    SetProperty(ref _description, value, "Description");
                }
            }
        }

        [Column(Storage = "_destination")]
        public Nullable<InventoryPartDestination> Destination
        {
            get { return _destination; }
            set
            {
                if (_destination != value)
                {
                    // Uses the lifted != of Nullable<InventoryPartDestination>, so clearing the
                    // destination to null goes through SetProperty like any other change.
                    SetProperty(ref _destination, value, "Destination");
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
                    SetProperty(ref _engChgLevel, value, "EngChgLevel");
                }
            }
        }

        [Column(Storage = "_fromContract")]
        public string FromContract
        {
            get { return _fromContract; }
            set
            {
                if (_fromContract != value)
                {
                    SetProperty(ref _fromContract, value, "FromContract");
                }
            }
        }

        [Column(Storage = "_fromLocationNo")]
        public string FromLocationNo
        {
            get { return _fromLocationNo; }
            set
            {
                if (_fromLocationNo != value)
                {
                    SetProperty(ref _fromLocationNo, value, "FromLocationNo");
                }
            }
        }

        [Column(Storage = "_handlingUnitId")]
        public Nullable<long> HandlingUnitId
        {
            get { return _handlingUnitId; }
            set
            {
                if (_handlingUnitId != value)
                {
                    SetProperty(ref _handlingUnitId, value, "HandlingUnitId");
                }
            }
        }

        [Column(Storage = "_lineNo")]
        public long LineNo
        {
            get { return _lineNo; }
            set
            {
                // Assigning 0 to a new row's LineNo or TransportTaskId matches the default and
                // skips SetProperty; a first real value such as 5 reaches it.
                if (_lineNo != value)
                {
                    SetProperty(ref _lineNo, value, "LineNo");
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
                    SetProperty(ref _lotBatchNo, value, "LotBatchNo");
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
                    SetProperty(ref _partNo, value, "PartNo");
                }
            }
        }

        [Column(Storage = "_quantity")]
        public Nullable<double> Quantity
        {
            get { return _quantity; }
            set
            {
                // Nullable<double> follows floating-point equality. NaN never equals itself, so
                // NaN over NaN still calls SetProperty, while 0.0 and -0.0 compare equal and the
                // second assignment is skipped.
                if (_quantity != value)
                {
                    SetProperty(ref _quantity, value, "Quantity");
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
                    SetProperty(ref _serialNo, value, "SerialNo");
                }
            }
        }

        [Column(Storage = "_toContract")]
        public string ToContract
        {
            get { return _toContract; }
            set
            {
                if (_toContract != value)
                {
                    SetProperty(ref _toContract, value, "ToContract");
                }
            }
        }

        [Column(Storage = "_toLocationNo")]
        public string ToLocationNo
        {
            get { return _toLocationNo; }
            set
            {
                if (_toLocationNo != value)
                {
                    SetProperty(ref _toLocationNo, value, "ToLocationNo");
                }
            }
        }

        [Column(Storage = "_transportTaskId")]
        public long TransportTaskId
        {
            get { return _transportTaskId; }
            set
            {
                if (_transportTaskId != value)
                {
                    SetProperty(ref _transportTaskId, value, "TransportTaskId");
                }
            }
        }

        [Column(Storage = "_transportTaskStatusDb")]
        public string TransportTaskStatusDb
        {
            get { return _transportTaskStatusDb; }
            set
            {
                if (_transportTaskStatusDb != value)
                {
                    // Kept as a raw string, so status values compare ordinally and
                    // case-sensitively; a value differing from the stored one only in letter case
                    // counts as a change.
                    SetProperty(ref _transportTaskStatusDb, value, "TransportTaskStatusDb");
                }
            }
        }

        [Column(Storage = "_waivDevRejNo")]
        public string WaivDevRejNo
        {
            get { return _waivDevRejNo; }
            set
            {
                if (_waivDevRejNo != value)
                {
                    // The name literal passed to SetProperty must match this property exactly; the
                    // compiler does not check it against WaivDevRejNo.
                    SetProperty(ref _waivDevRejNo, value, "WaivDevRejNo");
                }
            }
        }
	}
}
