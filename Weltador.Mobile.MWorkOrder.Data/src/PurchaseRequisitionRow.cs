/*
 * Maps a purchase requisition header: RequisitionNo is required and kept unique through
 * ix_purchase_requisition, and Status is an optional nullable state; each setter calls SetProperty
 * only on an actual change.
 */
using System;
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
   [Table]
   [Index(Name = "ix_purchase_requisition", Columns = "RequisitionNo", Unique = true)]
   public class PurchaseRequisitionRow : RowBase
   {
      private string _requisitionNo;
      private PurchaseRequisitionStates? _status;

      public PurchaseRequisitionRow()
      {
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
      public PurchaseRequisitionStates? Status
      {
            get { return this._status; }
            set
            {
            // A null Status and an assigned state compare unequal, so both first setting and
            // clearing the status reach SetProperty.
            if (this._status != value)
            {
               this.SetProperty(ref this._status, value);
            }
         }
      }
   }
}
