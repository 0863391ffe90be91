/*
 * Describes one purchase requisition line as a table row. Each column is a private field exposed
 * through a property. Its setter compares the incoming value with the stored one and, only when
 * they differ, passes the field, the value and the property name to the inherited SetProperty. The
 * table's unique index spans LineNo, ReleaseNo, RequisitionNo, TaskSeq and WoNo together, so a row
 * is told apart by that combination rather than by any single column. Three of the key strings are
 * marked mandatory, while the two numeric key parts are plain longs.
 */
using System;
using WelriVio.Data;
using WelriVio.Framework;
using WelriVio.Utility;


namespace Weltador.Mobile.MWorkOrder.Data
{
    [Table]
    [Index(Name = "ix_mobile_purch_req_line", Columns = "LineNo, ReleaseNo, RequisitionNo, TaskSeq, WoNo", Unique = true)]
    public class MobilePurchReqLineRow :  RowBase, IWorkOrderChild, ITaskChild
    {
        private string _catalogContract;
        private string _catalogNo;
        private string _conditionCode;
        private string _contract;
        private string _lineNo;
        private string _lineStatus;
        private string _orderNo;
        /// <summary>
        /// Quantities are nullable doubles, so "not given" (null) stays distinct from 0. The lifted
        /// != in their setters treats two nulls as equal and null versus any number as different.
        /// </summary>
        private double? _orderQty;
        private double? _originalQty;
        private string _partDescription;
        private string _partNo;
        private string _releaseNo;
        private string _requisitionNo;
        private double? _requestedQty;
        /// <summary>
        /// _taskSeq and _woNo are non-nullable longs, so a new row holds 0 in both until they are
        /// assigned, and that 0 takes part in the unique key.
        /// </summary>
        private long _taskSeq;
        private DateTime? _wantedReceiptDate;
        private long _woNo;

        [Column(Storage = "_catalogContract")]
        public string CatalogContract
        {
            get { return _catalogContract; }
            set
            {
                // Every setter follows this pattern. String != compares contents, so assigning an
                // equal string held in another instance does not reach SetProperty, and neither
                // does assigning null over null.
                if (_catalogContract != value)
                    SetProperty(ref _catalogContract, value, "CatalogContract");
            }
        }

        [Column(Storage = "_catalogNo")]
        public string CatalogNo
        {
            get { return _catalogNo; }
            set
            {
                if (_catalogNo != value)
                    SetProperty(ref _catalogNo, value, "CatalogNo");
            }
        }

        [Column(Storage = "_conditionCode")]
        public string ConditionCode
        {
            get { return _conditionCode; }
            set
            {
                if (_conditionCode != value)
                    SetProperty(ref _conditionCode, value, "ConditionCode");
            }
        }

        [Column(Storage = "_contract")]
        public string Contract
        {
            get { return _contract; }
            set
            {
                if (_contract != value)
                    SetProperty(ref _contract, value, "Contract");
            }
        }

        /// <summary>
        /// LineNo, ReleaseNo and RequisitionNo carry Mandatory = true. The remaining string columns
        /// do not, so they may stay null.
        /// </summary>
        [Column(Storage = "_lineNo", Mandatory = true)]
        public string LineNo
        {
            get { return _lineNo; }
            set
            {
                if (_lineNo != value)
                    SetProperty(ref _lineNo, value, "LineNo");
            }
        }

        [Column(Storage = "_lineStatus")]
        public string LineStatus
        {
            get { return _lineStatus; }
            set
            {
                if (_lineStatus != value)
                    SetProperty(ref _lineStatus, value, "LineStatus");
            }
        }

        [Column(Storage = "_orderNo")]
        public string OrderNo
        {
            get { return _orderNo; }
            set
            {
                if (_orderNo != value)
                    SetProperty(ref _orderNo, value, "OrderNo");
            }
        }

        [Column(Storage = "_orderQty")]
        public double? OrderQty
        {
            get { return _orderQty; }
            set
            {
                // For nullable doubles NaN != NaN is true, so assigning NaN a second time still
                // calls SetProperty. Assigning the same number or null twice does not.
                if (_orderQty != value)
                    SetProperty(ref _orderQty, value, "OrderQty");
            }
        }

        [Column(Storage = "_originalQty")]
        public double? OriginalQty
        {
            get { return _originalQty; }
            set
            {
                if (_originalQty != value)
                    SetProperty(ref _originalQty, value, "OriginalQty");
            }
        }

        [Column(Storage = "_partDescription")]
        public string PartDescription
        {
            get { return _partDescription; }
            set
            {
                if (_partDescription != value)
                    SetProperty(ref _partDescription, value, "PartDescription");
            }
        }

        [Column(Storage = "_partNo")]
        public string PartNo
        {
            get { return _partNo; }
            set
            {
                if (_partNo != value)
                    SetProperty(ref _partNo, value, "PartNo");
            }
        }

        [Column(Storage = "_releaseNo", Mandatory = true)]
        public string ReleaseNo
        {
            get { return _releaseNo; }
            set
            {
                if (_releaseNo != value)
                    SetProperty(ref _releaseNo, value, "ReleaseNo");
            }
        }

        [Column(Storage = "_requestedQty")]
        public double? RequestedQty
        {
            get { return _requestedQty; }
            set
            {
                if (_requestedQty != value)
                    SetProperty(ref _requestedQty, value, "RequestedQty");
            }
        }

        [Column(Storage = "_requisitionNo", Mandatory = true)]
        public string RequisitionNo
        {
            get { return _requisitionNo; }
            set
            {
                if (_requisitionNo != value)
                    SetProperty(ref _requisitionNo, value, "RequisitionNo");
            }
        }

        /// <summary>
        /// TaskSeq belongs to the unique key together with WoNo and the three mandatory strings, so
        /// changing it on a stored row changes the key that row claims.
        /// </summary>
        [Column(Storage = "_taskSeq")]
        public long TaskSeq
        {
            get { return _taskSeq; }
            set
            {
                if (_taskSeq != value)
                    SetProperty(ref _taskSeq, value, "TaskSeq");
            }
        }

        [Column(Storage = "_wantedReceiptDate")]
        public DateTime? WantedReceiptDate
        {
            get { return _wantedReceiptDate; }
            set
            {
                // DateTime equality compares ticks only, so assigning the same instant with a
                // different DateTimeKind is treated as no change and skips SetProperty.
                if (_wantedReceiptDate != value)
                    SetProperty(ref _wantedReceiptDate, value, "WantedReceiptDate");
            }
        }

        [Column(Storage = "_woNo")]
        public long WoNo
        {
            get { return _woNo; }
            set
            {
                if (_woNo != value)
                    SetProperty(ref _woNo, value, "WoNo");
            }
        }
    }
}
