/*
 * Maps one purchase requisition line to a table row. LineNo, ReleaseNo and RequisitionNo are
 * Mandatory and together form a unique index, while Status and WantedReceiptDate are optional
 * nullable columns. Each setter passes the value to the inherited SetProperty only when it differs
 * from the stored one.
 */
using System;
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
   /// <summary>
   /// The index lists its three key columns by property name, and uniqueness applies to the
   /// combination, so the same LineNo may recur under another ReleaseNo or RequisitionNo.
   /// </summary>
   [Table]
   [Index(Name = "ix_purchase_req_line", Columns = "LineNo, ReleaseNo, RequisitionNo", Unique = true)]
   public class PurchaseReqLineRow : RowBase
   {
      private string _lineNo;
      private string _releaseNo;
      private string _requisitionNo;
      private PurchaseReqLineStates? _status;
      private DateTime? _wantedReceiptDate;

      public PurchaseReqLineRow()
      {
      }

      [Column(Storage = "_lineNo", Mandatory = true)]
      public string LineNo
      {
            get { return this._lineNo; }
            set
            {
            if (this._lineNo != value)
            {
               this.SetProperty(ref this._lineNo, value);
            }
         }
      }

      [Column(Storage = "_releaseNo", Mandatory = true)]
      public string ReleaseNo
      {
            get { return this._releaseNo; }
            set
            {
            if (this._releaseNo != value)
            {
               this.SetProperty(ref this._releaseNo, value);
            }
         }
      }

      [Column(Storage = "_requisitionNo", Mandatory = true)]
      public string RequisitionNo
      {
            get { return this._requisitionNo; }
            set
            {
            if (this._requisitionNo != value)
            {
               this.SetProperty(ref this._requisitionNo, value);
            }
         }
      }

      [Column(Storage = "_status")]
      public PurchaseReqLineStates? Status
      {
            get { return this._status; }
            set
            {
            // A null Status and any assigned state compare unequal, so both setting a first state
            // and clearing it reach SetProperty.
            if (this._status != value)
            {
               this.SetProperty(ref this._status, value);
            }
         }
      }

      [Column(Storage = "_wantedReceiptDate")]
      public DateTime? WantedReceiptDate
      {
            get { return this._wantedReceiptDate; }
            set
            {
            // DateTime? comparison ignores Kind, so a value with the same ticks but a different
            // Kind does not reach SetProperty.
            if (this._wantedReceiptDate != value)
            {
               this.SetProperty(ref this._wantedReceiptDate, value);
            }
         }
      }
   }
}
