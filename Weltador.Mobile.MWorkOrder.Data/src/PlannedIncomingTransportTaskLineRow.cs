/*
 * Maps one planned incoming transport task line to a table row derived from RowBase, with one
 * private field per column. Each public property is tied to its field by the Storage name in its
 * Column attribute. Each getter returns that field, and each setter compares the incoming value
 * with it before handing the field by reference, the new value and the property's own name to
 * SetProperty. A unique index spans LineNo, TransportTaskId and WaivDevRejNo, so that triple
 * identifies a line. The empty constructor leaves strings and nullable fields null and the two
 * Int64 key fields at 0 until callers assign them.
 */
using System;
using WelriVio.Data;


namespace Weltador.Mobile.MWorkOrder.Data
{
    #region Rows

    /// <summary>
    /// Table marks the class as a stored row. Because the index is unique, two rows that both hold
    /// LineNo 1, TransportTaskId 42 and WaivDevRejNo "A" cannot coexist, while a difference in any
    /// one of the three makes them distinct.
    /// </summary>
    [Table]
    [Index(Name="ix_planned_incoming_transport_task_line", Columns="LineNo, TransportTaskId, WaivDevRejNo", Unique=true)]
    public class PlannedIncomingTransportTaskLineRow:RowBase
    {
        /// <summary>
        /// Each field is named in a Column attribute's Storage string. Renaming a field without
        /// updating that string breaks the link between the column and the field.
        /// </summary>
        private String _conditionCode;
        private DateTime? _createDate;
        private String _description;
        private String _engChgLevel;
        private String _forwardToLocationNo;
        private String _fromContract;
        private String _fromLocationNo;
        /// <summary>
        /// HandlingUnitId and Quantity are nullable, so an unset value stays null and is kept apart
        /// from an explicit 0.
        /// </summary>
        private Int64? _handlingUnitId;
        /// <summary>
        /// LineNo and TransportTaskId are non-nullable key parts, so they read 0 until set and can
        /// never be null. Under the unique index, two new rows both left at 0 and 0 with the same
        /// WaivDevRejNo would share one key.
        /// </summary>
        private Int64 _lineNo;
        private String _lotBatchNo;
        private String _partNo;
        private Int64? _quantity;
        private String _serialNo;
        private String _toContract;
        private String _toLocationNo;
        private Int64 _transportTaskId;
        private String _transportTaskStatusDb;
        private String _waivDevRejNo;

        /// <summary>
        /// Assigns nothing, so no setter runs and SetProperty is not called while the row is
        /// constructed.
        /// </summary>
        public PlannedIncomingTransportTaskLineRow()
        {
        }

        [Column(Storage="_conditionCode")]
        public String ConditionCode
        {
            get 
            {
                return _conditionCode; 
            }
            set
            {
                // String != compares contents ordinally and case-sensitively. Assigning "P1" when
                // the field already holds "P1" skips SetProperty, while "p1", an empty string or
                // null each count as a change.
                if (_conditionCode != value)
                {
                    this.SetProperty(ref _conditionCode,  value, "ConditionCode");
                }
            }        
        }   
        [Column(Storage="_createDate")]
        public DateTime? CreateDate
        {
            get 
            {
                return _createDate; 
            }
            set
            {
                // The lifted DateTime? comparison treats two nulls as equal and treats null
                // against any date as different. Two dates with the same ticks are equal even when
                // their Kind differs, so a change of Kind alone never reaches SetProperty.
                if (_createDate != value)
                {
                    this.SetProperty(ref _createDate,  value, "CreateDate");
                }
            }        
        }   
        [Column(Storage="_description")]
        public String Description
        {
            get 
            {
                return _description; 
            }
            set
            {
                if (_description != value)
                {
                    this.SetProperty(ref _description,  value, "Description");
                }
            }        
        }   
        [Column(Storage="_engChgLevel")]
        public String EngChgLevel
        {
            get 
            {
                return _engChgLevel; 
            }
            set
            {
                if (_engChgLevel != value)
                {
                    this.SetProperty(ref _engChgLevel,  value, "EngChgLevel");
                }
            }        
        }   
        [Column(Storage="_forwardToLocationNo")]
        public String ForwardToLocationNo
        {
            get 
            {
                return _forwardToLocationNo; 
            }
            set
            {
                if (_forwardToLocationNo != value)
                {
                    this.SetProperty(ref _forwardToLocationNo,  value, "ForwardToLocationNo");
                }
            }        
        }   
        [Column(Storage="_fromContract")]
        public String FromContract
        {
            get 
            {
                return _fromContract; 
            }
            set
            {
                if (_fromContract != value)
                {
                    this.SetProperty(ref _fromContract,  value, "FromContract");
                }
            }        
        }   
        [Column(Storage="_fromLocationNo")]
        public String FromLocationNo
        {
            get 
            {
                return _fromLocationNo; 
            }
            set
            {
                if (_fromLocationNo != value)
                {
                    this.SetProperty(ref _fromLocationNo,  value, "FromLocationNo");
                }
            }        
        }   
        [Column(Storage="_handlingUnitId")]
        public Int64? HandlingUnitId
        {
            get 
            {
                return _handlingUnitId; 
            }
            set
            {
                if (_handlingUnitId != value)
                {
                    this.SetProperty(ref _handlingUnitId,  value, "HandlingUnitId");
                }
            }        
        }   
        [Column(Storage="_lineNo")]
        public Int64 LineNo
        {
            get 
            {
                return _lineNo; 
            }
            set
            {
                // LineNo is part of the unique key, so assigning a new number here gives the row a
                // different key. Assigning the number it already holds is skipped.
                if (_lineNo != value)
                {
                    this.SetProperty(ref _lineNo,  value, "LineNo");
                }
            }        
        }   
        [Column(Storage="_lotBatchNo")]
        public String LotBatchNo
        {
            get 
            {
                return _lotBatchNo; 
            }
            set
            {
                if (_lotBatchNo != value)
                {
                    this.SetProperty(ref _lotBatchNo,  value, "LotBatchNo");
                }
            }        
        }   
        [Column(Storage="_partNo")]
        public String PartNo
        {
            get 
            {
                return _partNo; 
            }
            set
            {
                if (_partNo != value)
                {
                    this.SetProperty(ref _partNo,  value, "PartNo");
                }
            }        
        }   
        [Column(Storage="_quantity")]
        public Int64? Quantity
        {
            get 
            {
                return _quantity; 
            }
            set
            {
                // Lifted Int64? comparison applies here. Going from null to 5 or from 5 to null
                // calls SetProperty, while assigning 5 over 5 does nothing.
                if (_quantity != value)
                {
                    this.SetProperty(ref _quantity,  value, "Quantity");
                }
            }        
        }   
        [Column(Storage="_serialNo")]
        public String SerialNo
        {
            get 
            {
                return _serialNo; 
            }
            set
            {
                if (_serialNo != value)
                {
                    this.SetProperty(ref _serialNo,  value, "SerialNo");
                }
            }        
        }   
        [Column(Storage="_toContract")]
        public String ToContract
        {
            get 
            {
                return _toContract; 
            }
            set
            {
                if (_toContract != value)
                {
                    this.SetProperty(ref _toContract,  value, "ToContract");
                }
            }        
        }   
        [Column(Storage="_toLocationNo")]
        public String ToLocationNo
        {
            get 
            {
                return _toLocationNo; 
            }
            set
            {
                if (_toLocationNo != value)
                {
                    this.SetProperty(ref _toLocationNo,  value, "ToLocationNo");
                }
            }        
        }   
        [Column(Storage="_transportTaskId")]
        public Int64 TransportTaskId
        {
            get 
            {
                return _transportTaskId; 
            }
            set
            {
                if (_transportTaskId != value)
                {
                    this.SetProperty(ref _transportTaskId,  value, "TransportTaskId");
                }
            }        
        }   
        [Column(Storage="_transportTaskStatusDb")]
        public String TransportTaskStatusDb
        {
            get 
            {
                return _transportTaskStatusDb; 
            }
            set
            {
                if (_transportTaskStatusDb != value)
                {
                    this.SetProperty(ref _transportTaskStatusDb,  value, "TransportTaskStatusDb");
                }
            }        
        }   
        /// <summary>
        /// This is the only column in the class marked Mandatory. It is the string part of the
        /// unique key, and unlike the two Int64 key parts it starts out as null after construction.
        /// </summary>
        [Column(Storage="_waivDevRejNo", Mandatory=true)]
        public String WaivDevRejNo
        {
            get 
            {
                return _waivDevRejNo; 
            }
            set
            {
                if (_waivDevRejNo != value)
                {
                    this.SetProperty(ref _waivDevRejNo,  value, "WaivDevRejNo");
                }
            }        
        }   
        
    }

    #endregion
    #region Sums

    #endregion
    #region Ordering

    #endregion

}
