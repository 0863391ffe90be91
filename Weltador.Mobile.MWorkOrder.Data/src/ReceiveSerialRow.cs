/*
 * Holds one received serial or lot record, keyed by a unique index over OrderNo, LineNo, ReleaseNo
 * and ReceiptNo. Unlike the other rows here, its setters call SetProperty with no prior equality
 * check. Column attributes also carry MaxLength values for the string fields.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    using WelriVio.Data;

    /// <summary>
    /// Because ReceiptNo is part of the unique index, one order line and release can own several
    /// rows told apart by receipt.
    /// </summary>
    [Table]
    [Index(Name = "ix_receive_serial", Unique = true, Columns = "OrderNo, LineNo, ReleaseNo, ReceiptNo")]
    public class ReceiveSerialRow : RowBase
    {
        private string _orderNo;
        private string _lineNo;
        private string _releaseNo;
        /// <summary>
        /// ReceiptNo is a non-nullable double, so it is 0 until assigned. It is part of the key but
        /// not marked Mandatory.
        /// </summary>
        private double _receiptNo;
        private string _partNo;
        private string _serialNo;
        private string _lotBatchNo;
        private string _locationNo;
        private string _engChgLevel;
        private string _conditionCode;

        /// <summary>
        /// MaxLength is declared only in the attribute. The setter itself neither checks nor trims
        /// the length.
        /// </summary>
        [Column(Storage = "_orderNo", Mandatory = true, MaxLength = 12)]
        public string OrderNo
        {
            get { return _orderNo; }
            // No != guard precedes the call, so every assignment reaches SetProperty<T>, even one
            // that repeats the current value.
            set { SetProperty<string>(ref this._orderNo, value); }
        }

        [Column(Storage = "_lineNo", Mandatory = true, MaxLength = 4)]
        public string LineNo
        {
            get { return this._lineNo; }
            set { SetProperty<string>(ref this._lineNo, value); }
        }

        [Column(Storage = "_releaseNo", Mandatory = true, MaxLength = 4)]
        public string ReleaseNo
        {
            get { return this._releaseNo; }
            set { SetProperty<string>(ref this._releaseNo, value); }
        }

        [Column(Storage = "_receiptNo")]
        public double ReceiptNo
        {
            get { return this._receiptNo; }
            set { SetProperty<double>(ref this._receiptNo, value); }
        }

        [Column(Storage = "_partNo", MaxLength = 25)]
        public string PartNo
        {
            get { return this._partNo; }
            set { SetProperty<string>(ref this._partNo, value); }
        }

        [Column(Storage = "_serialNo", MaxLength = 50)]
        public string SerialNo
        {
            get { return this._serialNo; }
            set { SetProperty<string>(ref this._serialNo, value); }
        }

        [Column(Storage = "_lotBatchNo", MaxLength = 20)]
        public string LotBatchNo
        {
            get { return this._lotBatchNo; }
            set { SetProperty<string>(ref this._lotBatchNo, value); }
        }

        [Column(Storage = "_locationNo", MaxLength = 35)]
        public string LocationNo
        {
            get { return this._locationNo; }
            set { SetProperty<string>(ref this._locationNo, value); }
        }

        [Column(Storage = "_engChgLevel", MaxLength = 2)]
        public string EngChgLevel
        {
            get { return this._engChgLevel; }
            set { SetProperty<string>(ref this._engChgLevel, value); }
        }

        [Column(Storage = "_conditionCode", MaxLength = 50)]
        public string ConditionCode
        {
            get { return this._conditionCode; }
            set { SetProperty<string>(ref this._conditionCode, value); }
        }

    }
}
