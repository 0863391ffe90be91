/*
 * Maps one purchase-part record to a table through the WelriVio.Data attributes: each private
 * field holds a column value, and each public property exposes that field, with the Storage string
 * of its Column attribute naming the field. Every setter compares the incoming value with the
 * stored one and calls the inherited SetProperty only when they differ, so assigning an equal
 * value never reaches SetProperty. Contract and PartNo are the two columns marked Mandatory, and
 * together they make up the unique index declared on the class.
 */
using System;
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
   /// <summary>
   /// The index Columns string names the Contract and PartNo properties as text, so renaming either
   /// property means editing this string too; uniqueness applies to the pair, so the same PartNo
   /// may appear under different Contract values.
   /// </summary>
   [Table]
   [Index(Name = "ix_purchase_part", Columns = "Contract, PartNo", Unique = true)]
   public class PurchasePartRow : RowBase
   {
      /// <summary>
      /// Every field is a reference type or a Nullable, so a newly constructed row holds null in
      /// every column until a setter assigns it.
      /// </summary>
      private string _buyerCode;
      /// <summary>
      /// A nullable enum field can hold no value at all, which is distinct from the enum's zero
      /// member.
      /// </summary>
      private PurchCloseCode? _closeCode;
      private double? _closeTolerance;
      private string _conditionCodeUsage;
      private string _contract;
      private DateTime? _dateCre;
      private string _defaultBuyUnitMeas;
      private string _description;
      private DopPeggedPoUpdateFlag? _dopPeggedPoUpdateFlag;
      private string _engAttribute;
      private InventoryFlag? _inventoryFlag;
      private string _lotTracking;
      private Int64? _noteId;
      private string _noteText;
      private OverDelivery? _overDelivery;
      private double? _overDeliveryTolerance;
      private string _partNo;
      private string _processType;
      private string _qcCode;
      private DateTime? _qcDate;
      private double? _recIssSerialTracking;
      private string _serialTracking;
      private double? _standardPackSize;
      private string _statGrp;
      private string _stdNameDescription;
      private Int64? _stdNameId;
      private FndBoolean? _taxable;
      private string _technicalCoordinatorId;

      /// <summary>
      /// The parameterless constructor does no work; columns are filled one property at a time
      /// afterwards.
      /// </summary>
      public PurchasePartRow()
      {
      }

      [Column(Storage = "_buyerCode")]
      public string BuyerCode
      {
            get { return this._buyerCode; }
            set
            {
            // String != compares contents ordinally and treats two nulls as equal, so null over
            // null or "A" over an equal "A" skips SetProperty, while "a" over "A" reaches it
            // because the case differs.
            if (this._buyerCode != value)
            {
               // The setter never writes the field itself; the field is passed by ref, so storing
               // the new value is left to SetProperty.
               this.SetProperty(ref this._buyerCode, value);
            }
         }
      }

      [Column(Storage = "_closeCode")]
      public PurchCloseCode? CloseCode
      {
            get { return this._closeCode; }
            set
            {
            // Lifted != on a nullable enum is false when both sides are null or hold the same
            // member, and true when exactly one side is null.
            if (this._closeCode != value)
            {
               this.SetProperty(ref this._closeCode, value);
            }
         }
      }

      [Column(Storage = "_closeTolerance")]
      public double? CloseTolerance
      {
            get { return this._closeTolerance; }
            set
            {
            // On double? the lifted != is true whenever either side is NaN, so assigning
            // double.NaN over a stored NaN reaches SetProperty every time; 1.0 over 1.0 skips it,
            // and null over 0.0 reaches it.
            if (this._closeTolerance != value)
            {
               this.SetProperty(ref this._closeTolerance, value);
            }
         }
      }

      [Column(Storage = "_conditionCodeUsage")]
      public string ConditionCodeUsage
      {
            get { return this._conditionCodeUsage; }
            set
            {
            if (this._conditionCodeUsage != value)
            {
               this.SetProperty(ref this._conditionCodeUsage, value);
            }
         }
      }

      /// <summary>
      /// Contract and PartNo are the only Mandatory columns here, and they are exactly the columns
      /// of ix_purchase_part.
      /// </summary>
      [Column(Storage = "_contract", Mandatory = true)]
      public string Contract
      {
            get { return this._contract; }
            set
            {
            if (this._contract != value)
            {
               this.SetProperty(ref this._contract, value);
            }
         }
      }

      [Column(Storage = "_dateCre")]
      public DateTime? DateCre
      {
            get { return this._dateCre; }
            set
            {
            // DateTime equality compares ticks and ignores Kind, so replacing a stored Local value
            // with a Utc value of the same ticks skips SetProperty and keeps the original Kind.
            if (this._dateCre != value)
            {
               this.SetProperty(ref this._dateCre, value);
            }
         }
      }

      [Column(Storage = "_defaultBuyUnitMeas")]
      public string DefaultBuyUnitMeas
      {
            get { return this._defaultBuyUnitMeas; }
            set
            {
            if (this._defaultBuyUnitMeas != value)
            {
               this.SetProperty(ref this._defaultBuyUnitMeas, value);
            }
         }
      }

      [Column(Storage = "_description")]
      public string Description
      {
            get { return this._description; }
            set
            {
            if (this._description != value)
            {
               this.SetProperty(ref this._description, value);
            }
         }
      }

      [Column(Storage = "_dopPeggedPoUpdateFlag")]
      public DopPeggedPoUpdateFlag? DopPeggedPoUpdateFlag
      {
            get { return this._dopPeggedPoUpdateFlag; }
            set
            {
            if (this._dopPeggedPoUpdateFlag != value)
            {
               this.SetProperty(ref this._dopPeggedPoUpdateFlag, value);
            }
         }
      }

      [Column(Storage = "_engAttribute")]
      public string EngAttribute
      {
            get { return this._engAttribute; }
            set
            {
            if (this._engAttribute != value)
            {
               this.SetProperty(ref this._engAttribute, value);
            }
         }
      }

      [Column(Storage = "_inventoryFlag")]
      public InventoryFlag? InventoryFlag
      {
            get { return this._inventoryFlag; }
            set
            {
            if (this._inventoryFlag != value)
            {
               this.SetProperty(ref this._inventoryFlag, value);
            }
         }
      }

      [Column(Storage = "_lotTracking")]
      public string LotTracking
      {
            get { return this._lotTracking; }
            set
            {
            if (this._lotTracking != value)
            {
               this.SetProperty(ref this._lotTracking, value);
            }
         }
      }

      [Column(Storage = "_noteId")]
      public Int64? NoteId
      {
            get { return this._noteId; }
            set
            {
            // Int64? comparison treats 0 and null as different, so clearing a zero NoteId to null
            // does reach SetProperty.
            if (this._noteId != value)
            {
               this.SetProperty(ref this._noteId, value);
            }
         }
      }

      [Column(Storage = "_noteText")]
      public string NoteText
      {
            get { return this._noteText; }
            set
            {
            if (this._noteText != value)
            {
               this.SetProperty(ref this._noteText, value);
            }
         }
      }

      [Column(Storage = "_overDelivery")]
      public OverDelivery? OverDelivery
      {
            get { return this._overDelivery; }
            set
            {
            if (this._overDelivery != value)
            {
               this.SetProperty(ref this._overDelivery, value);
            }
         }
      }

      [Column(Storage = "_overDeliveryTolerance")]
      public double? OverDeliveryTolerance
      {
            get { return this._overDeliveryTolerance; }
            set
            {
            if (this._overDeliveryTolerance != value)
            {
               this.SetProperty(ref this._overDeliveryTolerance, value);
            }
         }
      }

      /// <summary>
      /// Changing PartNo or Contract on an existing row changes the pair that ix_purchase_part
      /// keeps unique.
      /// </summary>
      [Column(Storage = "_partNo", Mandatory = true)]
      public string PartNo
      {
            get { return this._partNo; }
            set
            {
            if (this._partNo != value)
            {
               this.SetProperty(ref this._partNo, value);
            }
         }
      }

      [Column(Storage = "_processType")]
      public string ProcessType
      {
            get { return this._processType; }
            set
            {
            if (this._processType != value)
            {
               this.SetProperty(ref this._processType, value);
            }
         }
      }

      [Column(Storage = "_qcCode")]
      public string QcCode
      {
            get { return this._qcCode; }
            set
            {
            if (this._qcCode != value)
            {
               this.SetProperty(ref this._qcCode, value);
            }
         }
      }

      [Column(Storage = "_qcDate")]
      public DateTime? QcDate
      {
            get { return this._qcDate; }
            set
            {
            if (this._qcDate != value)
            {
               this.SetProperty(ref this._qcDate, value);
            }
         }
      }

      [Column(Storage = "_recIssSerialTracking")]
      public double? RecIssSerialTracking
      {
            get { return this._recIssSerialTracking; }
            set
            {
            // RecIssSerialTracking is a double?, unlike the string SerialTracking and LotTracking
            // columns, so its guard follows the floating-point rules described at CloseTolerance.
            if (this._recIssSerialTracking != value)
            {
               this.SetProperty(ref this._recIssSerialTracking, value);
            }
         }
      }

      [Column(Storage = "_serialTracking")]
      public string SerialTracking
      {
            get { return this._serialTracking; }
            set
            {
            if (this._serialTracking != value)
            {
               this.SetProperty(ref this._serialTracking, value);
            }
         }
      }

      [Column(Storage = "_standardPackSize")]
      public double? StandardPackSize
      {
            get { return this._standardPackSize; }
            set
            {
            if (this._standardPackSize != value)
            {
               this.SetProperty(ref this._standardPackSize, value);
            }
         }
      }

      [Column(Storage = "_statGrp")]
      public string StatGrp
      {
            get { return this._statGrp; }
            set
            {
            if (this._statGrp != value)
            {
               this.SetProperty(ref this._statGrp, value);
            }
         }
      }

      [Column(Storage = "_stdNameDescription")]
      public string StdNameDescription
      {
            get { return this._stdNameDescription; }
            set
            {
            if (this._stdNameDescription != value)
            {
               this.SetProperty(ref this._stdNameDescription, value);
            }
         }
      }

      [Column(Storage = "_stdNameId")]
      public Int64? StdNameId
      {
            get { return this._stdNameId; }
            set
            {
            if (this._stdNameId != value)
            {
               this.SetProperty(ref this._stdNameId, value);
            }
         }
      }

      /// <summary>
      /// Taxable holds a nullable FndBoolean rather than bool?, so it has the same three-way null
      /// handling as the other enum columns.
      /// </summary>
      [Column(Storage = "_taxable")]
      public FndBoolean? Taxable
      {
            get { return this._taxable; }
            set
            {
            if (this._taxable != value)
            {
               this.SetProperty(ref this._taxable, value);
            }
         }
      }

      [Column(Storage = "_technicalCoordinatorId")]
      public string TechnicalCoordinatorId
      {
            get { return this._technicalCoordinatorId; }
            set
            {
            // The same ordinal string guard as in the other string columns means SetProperty is
            // reached here only when the coordinator id actually changes.
            if (this._technicalCoordinatorId != value)
            {
               this.SetProperty(ref this._technicalCoordinatorId, value);
            }
         }
      }
   }
}
