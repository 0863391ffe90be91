/*
 * Holds an in-transit inventory record as a table row with seventeen columns. A unique index spans
 * nine of them: ActivitySeq plus the eight string columns flagged Mandatory. A row is therefore
 * identified only by all nine values together. Quantities and descriptive fields sit outside the
 * key and are nullable or optional. Each setter passes a changed value to the inherited
 * SetProperty and does nothing when the value is unchanged.
 */
using System;
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    /// <summary>
    /// All nine listed columns must match for two rows to collide. For example, rows that differ
    /// only in SerialNo are distinct.
    /// </summary>
    [Table]
    [Index(Name = "ix_inventory_in_transit", Columns = "ActivitySeq, ConfigurationId, Contract, EngChgLevel, LocationNo, LotBatchNo, PartNo, SerialNo, WaivDevRejNo", Unique = true)]
    public class InventoryInTransitRow : RowBase
    {
        public InventoryInTransitRow()
        {
        }

        /// <summary>
        /// ActivitySeq is in the key but carries no Mandatory flag. Being a plain long, it defaults
        /// to 0 on a new row rather than null.
        /// </summary>
        long _activitySeq;
        [Column(Storage="_activitySeq")]
        public long ActivitySeq
        {
            set { if (_activitySeq != value) SetProperty(ref this._activitySeq, value, "ActivitySeq"); }
            get { return this._activitySeq; }
        }

        /// <summary>
        /// AvailabilityControlCode and ConditionCode are not part of the unique index. Two rows
        /// with the same nine key values but different codes would collide.
        /// </summary>
        string _availabilityControlCode;
        [Column(Storage="_availabilityControlCode")]
        public string AvailabilityControlCode
        {
            set { if (_availabilityControlCode != value) SetProperty(ref this._availabilityControlCode, value, "AvailabilityControlCode"); }
            get { return this._availabilityControlCode; }
        }

        string _conditionCode;
        [Column(Storage="_conditionCode")]
        public string ConditionCode
        {
            set { if (_conditionCode != value) SetProperty(ref this._conditionCode, value, "ConditionCode"); }
            get { return this._conditionCode; }
        }

        string _configurationId;
        [Column(Storage="_configurationId", Mandatory=true)]
        public string ConfigurationId
        {
            set { if (_configurationId != value) SetProperty(ref this._configurationId, value, "ConfigurationId"); }
            get { return this._configurationId; }
        }

        string _contract;
        [Column(Storage="_contract", Mandatory=true)]
        public string Contract
        {
            set { if (_contract != value) SetProperty(ref this._contract, value, "Contract"); }
            get { return this._contract; }
        }

        string _engChgLevel;
        [Column(Storage="_engChgLevel", Mandatory=true)]
        public string EngChgLevel
        {
            set { if (_engChgLevel != value) SetProperty(ref this._engChgLevel, value, "EngChgLevel"); }
            get { return this._engChgLevel; }
        }

        string _locationNo;
        [Column(Storage="_locationNo", Mandatory=true)]
        public string LocationNo
        {
            set { if (_locationNo != value) SetProperty(ref this._locationNo, value, "LocationNo"); }
            get { return this._locationNo; }
        }

        string _lotBatchNo;
        [Column(Storage="_lotBatchNo", Mandatory=true)]
        public string LotBatchNo
        {
            set { if (_lotBatchNo != value) SetProperty(ref this._lotBatchNo, value, "LotBatchNo"); }
            get { return this._lotBatchNo; }
        }

        string _partDescription;
        [Column(Storage="_partDescription")]
        public string PartDescription
        {
            set { if (_partDescription != value) SetProperty(ref this._partDescription, value, "PartDescription"); }
            get { return this._partDescription; }
        }

        string _partNo;
        [Column(Storage="_partNo", Mandatory=true)]
        public string PartNo
        {
            set { if (_partNo != value) SetProperty(ref this._partNo, value, "PartNo"); }
            get { return this._partNo; }
        }

        /// <summary>
        /// Quantities are nullable doubles, so null stays distinct from 0. Setting 0 on a null
        /// field is a change and reaches SetProperty.
        /// </summary>
        Nullable<double> _qtyInTransit;
        [Column(Storage="_qtyInTransit")]
        public Nullable<double> QtyInTransit
        {
            set { if (_qtyInTransit != value) SetProperty(ref this._qtyInTransit, value, "QtyInTransit"); }
            get { return this._qtyInTransit; }
        }

        /// <summary>
        /// The row stores QtyReceived independently of QtyInTransit. Neither setter checks the sign
        /// or compares the two.
        /// </summary>
        Nullable<double> _qtyReceived;
        [Column(Storage="_qtyReceived")]
        public Nullable<double> QtyReceived
        {
            set { if (_qtyReceived != value) SetProperty(ref this._qtyReceived, value, "QtyReceived"); }
            get { return this._qtyReceived; }
        }

        string _serialNo;
        [Column(Storage="_serialNo", Mandatory=true)]
        public string SerialNo
        {
            set { if (_serialNo != value) SetProperty(ref this._serialNo, value, "SerialNo"); }
            get { return this._serialNo; }
        }

        string _source;
        [Column(Storage="_source")]
        public string Source
        {
            set { if (_source != value) SetProperty(ref this._source, value, "Source"); }
            get { return this._source; }
        }

        string _unitMeas;
        [Column(Storage="_unitMeas")]
        public string UnitMeas
        {
            set { if (_unitMeas != value) SetProperty(ref this._unitMeas, value, "UnitMeas"); }
            get { return this._unitMeas; }
        }

        /// <summary>
        /// WaivDevRejNo is the last of the eight Mandatory key strings. Like the others it starts
        /// null on a new row, so a fully keyed row needs it assigned.
        /// </summary>
        string _waivDevRejNo;
        [Column(Storage="_waivDevRejNo", Mandatory=true)]
        public string WaivDevRejNo
        {
            set { if (_waivDevRejNo != value) SetProperty(ref this._waivDevRejNo, value, "WaivDevRejNo"); }
            get { return this._waivDevRejNo; }
        }

        /// <summary>
        /// WhereUsed1, like Source, is optional and outside the key.
        /// </summary>
        string _whereUsed1;
        [Column(Storage="_whereUsed1")]
        public string WhereUsed1
        {
            set { if (_whereUsed1 != value) SetProperty(ref this._whereUsed1, value, "WhereUsed1"); }
            get { return this._whereUsed1; }
        }
    }
}
