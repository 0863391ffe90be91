/*
 * Holds one material requisition line keyed by the material order number, the line item number and
 * its detail number. It also carries optional links to a work order, task, activity and job, plus
 * quantities and part, catalog, location and stock identity fields. Each property keeps a private
 * backing field, and its setter calls the base SetProperty only when the incoming value differs
 * from that field, passing the field by reference and the property name as a literal. Nothing in
 * this class checks values against the database types named in the doc comments, such as string
 * lengths.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
   /// <summary>
   /// The unique index covers three non-nullable long columns that carry no Mandatory flag. They
   /// default to 0, so two rows whose keys were never set both hold the key 0, 0, 0.
   /// </summary>
   [Table( )]
   [Index( Name = "ix_mobile_material_req_line", Unique = true, Columns = "LineItemNo, LineItemNoDetail, MaintMaterialOrderNo" )]
   public class MobileMaterialReqLineRow : RowBase
   {
      /// <summary>
      /// Fields declared as long? or double? start as null and stand for an absent value, while the
      /// three plain long fields cannot hold null and start at 0.
      /// </summary>
      private long? _activitySeq;
      private string _catalogContract;
      private string _catalogNo;
      private string _conditionCode;
      private string _configurationId;
      private long? _craftLineNo;
      private string _engChgLevel;
      private double? _isClosed;
      private string _issueDone;
      private long? _jobId;
      private long _lineItemNo;
      private long _lineItemNoDetail;
      private string _locationNo;
      private string _lotBatchNo;
      private long _maintMaterialOrderNo;
      private long? _mobLineItemNo;
      private double? _mobMaintMatOrderNo;
      private string _originatingSystemId;
      private string _partNo;
      /// <summary>
      /// The quantity fields are double? and accept fractional values, and null stays distinct from
      /// 0, so a plan quantity of 0 is a value and not a missing one.
      /// </summary>
      private double? _planQty;
      private string _projectId;
      private double? _qtyIssued;
      private double? _qtyToIssue;
      private string _serialNo;
      private string _spareContract;
      private long? _stdJobSeq;
      private string _supplyCode;
      private long? _taskSeq;
      private string _waivDevRejNo;
      private long? _woNo;

      /// <summary>
      /// The constructor sets nothing, so every string and every nullable number starts as null,
      /// and LineItemNo, LineItemNoDetail and MaintMaterialOrderNo start at 0 until assigned.
      /// </summary>
      public MobileMaterialReqLineRow()
      {
      }
      /// <summary>
      /// Database type: Number
      /// Description: Activity Sequence
      /// 
      /// Infobar Reference: Work Order Activity
      /// 
      /// Lookup Reference: WorkOrderActivity
      /// </summary>
      [Column( Storage = "_activitySeq" )]
      public long? ActivitySeq
      {
         get { return _activitySeq; }
         set
         {
            // For long? the lifted != treats null and null as equal and null against a number as
            // unequal. Going from null to 10 calls SetProperty, and assigning null to a null field
            // does not.
            if (_activitySeq != value)
               SetProperty( ref _activitySeq, value, "ActivitySeq" );
         }
      }

      /// <summary>
      /// Database type: Varchar2(5)
      /// Description: Contract
      /// 
      /// Indefinite Article: a
      /// 
      /// Infobar Reference: Site
      /// 
      /// Lookup Reference: ContractSelector
      /// </summary>
      [Column( Storage = "_catalogContract" )]
      public string CatalogContract
      {
         get { return _catalogContract; }
         set
         {
            // String != compares content ordinally, so an equal string held in another instance
            // skips SetProperty, whereas going from null to an empty string is a change.
            if (_catalogContract != value)
               SetProperty( ref _catalogContract, value, "CatalogContract" );
         }
      }

      /// <summary>
      /// Database type: Varchar2(30)
      /// Description: Catalog No
      /// 
      /// Indefinite Article: a
      /// 
      /// Infobar Reference: Non-Stock Parts
      /// 
      /// Lookup Reference: SalesPartCatalog
      /// </summary>
      [Column( Storage = "_catalogNo" )]
      public string CatalogNo
      {
         // The Varchar2(30) in the doc comment is not enforced here, so a 40-character catalog
         // number is stored in the field as given.
         get { return _catalogNo; }
         set
         {
            if (_catalogNo != value)
               SetProperty( ref _catalogNo, value, "CatalogNo" );
         }
      }

      /// <summary>
      /// Database type: Varchar2(10)
      /// </summary>
      [Column( Storage = "_conditionCode" )]
      public string ConditionCode
      {
         get { return _conditionCode; }
         set
         {
            if (_conditionCode != value)
               SetProperty( ref _conditionCode, value, "ConditionCode" );
         }
      }

      /// <summary>
      /// Database type: Varchar2(30)
      /// </summary>
      [Column( Storage = "_configurationId" )]
      public string ConfigurationId
      {
         get { return _configurationId; }
         set
         {
            if (_configurationId != value)
               SetProperty( ref _configurationId, value, "ConfigurationId" );
         }
      }

      /// <summary>
      /// Database type: Number
      /// </summary>
      [Column( Storage = "_craftLineNo" )]
      public long? CraftLineNo
      {
         get { return _craftLineNo; }
         set
         {
            if (_craftLineNo != value)
               SetProperty( ref _craftLineNo, value, "CraftLineNo" );
         }
      }

      /// <summary>
      /// Database type: Varchar2(6)
      /// Description: Engineering Change Level
      /// </summary>
      [Column( Storage = "_engChgLevel" )]
      public string EngChgLevel
      {
         get { return _engChgLevel; }
         set
         {
            if (_engChgLevel != value)
               SetProperty( ref _engChgLevel, value, "EngChgLevel" );
         }
      }

      /// <summary>
      /// Database type: Number
      /// </summary>
      [Column( Storage = "_isClosed" )]
      public double? IsClosed
      {
         // A NaN value never compares equal, even to itself, so assigning NaN twice to IsClosed or
         // any other double field reaches SetProperty both times.
         get { return _isClosed; }
         set
         {
            if (_isClosed != value)
               SetProperty( ref _isClosed, value, "IsClosed" );
         }
      }

      /// <summary>
      /// Database type: Varchar2(5)
      /// Description: Issue Done
      /// </summary>
      [Column( Storage = "_issueDone" )]
      public string IssueDone
      {
         get { return _issueDone; }
         set
         {
            if (_issueDone != value)
               SetProperty( ref _issueDone, value, "IssueDone" );
         }
      }

      /// <summary>
      /// Database type: Number
      /// </summary>
      [Column( Storage = "_jobId" )]
      public long? JobId
      {
         get { return _jobId; }
         set
         {
            if (_jobId != value)
               SetProperty( ref _jobId, value, "JobId" );
         }
      }

      /// <summary>
      /// Database type: Number
      /// </summary>
      [Column( Storage = "_lineItemNo" )]
      public long LineItemNo
      {
         get { return _lineItemNo; }
         set
         {
            // Assigning 0 to LineItemNo on a fresh row does not call SetProperty because the field
            // already holds 0, while a nonzero value such as 4 passes the check.
            if (_lineItemNo != value)
               SetProperty( ref _lineItemNo, value, "LineItemNo" );
         }
      }

      /// <summary>
      /// Database type: Number
      /// </summary>
      [Column( Storage = "_lineItemNoDetail" )]
      public long LineItemNoDetail
      {
         get { return _lineItemNoDetail; }
         set
         {
            // Together with LineItemNo and MaintMaterialOrderNo this forms the unique key, so a
            // detail number can repeat only under a different line or order.
            if (_lineItemNoDetail != value)
               SetProperty( ref _lineItemNoDetail, value, "LineItemNoDetail" );
         }
      }

      /// <summary>
      /// Database type: Varchar2(35)
      /// </summary>
      [Column( Storage = "_locationNo" )]
      public string LocationNo
      {
         get { return _locationNo; }
         set
         {
            if (_locationNo != value)
               SetProperty( ref _locationNo, value, "LocationNo" );
         }
      }

      /// <summary>
      /// Database type: Varchar2(20)
      /// </summary>
      [Column( Storage = "_lotBatchNo" )]
      public string LotBatchNo
      {
         get { return _lotBatchNo; }
         set
         {
            if (_lotBatchNo != value)
               SetProperty( ref _lotBatchNo, value, "LotBatchNo" );
         }
      }

      /// <summary>
      /// Database type: Number
      /// </summary>
      [Column( Storage = "_maintMaterialOrderNo" )]
      public long MaintMaterialOrderNo
      {
         get { return _maintMaterialOrderNo; }
         set
         {
            // As with the other key fields, the default 0 is already stored, so a first assignment
            // of 0 is skipped.
            if (_maintMaterialOrderNo != value)
               SetProperty( ref _maintMaterialOrderNo, value, "MaintMaterialOrderNo" );
         }
      }

      /// <summary>
      /// Database type: Number
      /// </summary>
      [Column( Storage = "_mobLineItemNo" )]
      public long? MobLineItemNo
      {
         get { return _mobLineItemNo; }
         set
         {
            // MobLineItemNo is long? and separate from LineItemNo: it may be null while LineItemNo
            // holds 0 or a number, and nothing here keeps the two in step.
            if (_mobLineItemNo != value)
               SetProperty( ref _mobLineItemNo, value, "MobLineItemNo" );
         }
      }

      /// <summary>
      /// Database type: Number
      /// </summary>
      [Column( Storage = "_mobMaintMatOrderNo" )]
      public double? MobMaintMatOrderNo
      {
         get { return _mobMaintMatOrderNo; }
         set
         {
            // MobMaintMatOrderNo is double? while MaintMaterialOrderNo is long. They are separate
            // columns, and this class neither copies nor compares one to the other.
            if (_mobMaintMatOrderNo != value)
               SetProperty( ref _mobMaintMatOrderNo, value, "MobMaintMatOrderNo" );
         }
      }

      /// <summary>
      /// Database type: Varchar2(20)
      /// </summary>
      [Column( Storage = "_originatingSystemId" )]
      public string OriginatingSystemId
      {
         get { return _originatingSystemId; }
         set
         {
            // Every setter passes the property name as a string literal, which does not follow a
            // rename of the property, so keep the literal equal to the name when changing it.
            if (_originatingSystemId != value)
               SetProperty( ref _originatingSystemId, value, "OriginatingSystemId" );
         }
      }

      /// <summary>
      /// Database type: Varchar2(30)
      /// Description: Part No
      /// </summary>
      [Column( Storage = "_partNo" )]
      public string PartNo
      {
         get { return _partNo; }
         set
         {
            if (_partNo != value)
               SetProperty( ref _partNo, value, "PartNo" );
         }
      }

      /// <summary>
      /// Database type: Number
      /// </summary>
      [Column( Storage = "_planQty" )]
      public double? PlanQty
      {
         get { return _planQty; }
         set
         {
            // Each quantity setter checks only its own value against its own field, and no
            // relation between PlanQty, QtyIssued and QtyToIssue is tested here.
            if (_planQty != value)
               SetProperty( ref _planQty, value, "PlanQty" );
         }
      }

      /// <summary>
      /// Database type: Varchar2(10)
      /// </summary>
      [Column( Storage = "_projectId" )]
      public string ProjectId
      {
         get { return _projectId; }
         set
         {
            if (_projectId != value)
               SetProperty( ref _projectId, value, "ProjectId" );
         }
      }

      /// <summary>
      /// Database type: Number
      /// </summary>
      [Column( Storage = "_qtyIssued" )]
      public double? QtyIssued
      {
         get { return _qtyIssued; }
         set
         {
            if (_qtyIssued != value)
               SetProperty( ref _qtyIssued, value, "QtyIssued" );
         }
      }

      /// <summary>
      /// Database type: Number
      /// </summary>
      [Column( Storage = "_qtyToIssue" )]
      public double? QtyToIssue
      {
         get { return _qtyToIssue; }
         set
         {
            if (_qtyToIssue != value)
               SetProperty( ref _qtyToIssue, value, "QtyToIssue" );
         }
      }

      /// <summary>
      /// Database type: Varchar2(50)
      /// </summary>
      [Column( Storage = "_serialNo" )]
      public string SerialNo
      {
         get { return _serialNo; }
         set
         {
            if (_serialNo != value)
               SetProperty( ref _serialNo, value, "SerialNo" );
         }
      }

      /// <summary>
      /// Database type: Varchar2(5)
      /// </summary>
      [Column( Storage = "_spareContract" )]
      public string SpareContract
      {
         get { return _spareContract; }
         set
         {
            // SpareContract is stored apart from CatalogContract, and assigning one never changes
            // the other.
            if (_spareContract != value)
               SetProperty( ref _spareContract, value, "SpareContract" );
         }
      }

      /// <summary>
      /// Database type: Number
      /// </summary>
      [Column( Storage = "_stdJobSeq" )]
      public long? StdJobSeq
      {
         get { return _stdJobSeq; }
         set
         {
            // StdJobSeq, TaskSeq, ActivitySeq, JobId, CraftLineNo and WoNo are each nullable and
            // set independently, so a line can hold a task sequence without a work order number.
            if (_stdJobSeq != value)
               SetProperty( ref _stdJobSeq, value, "StdJobSeq" );
         }
      }

      /// <summary>
      /// Database type: Varchar2(20)
      /// </summary>
      [Column( Storage = "_supplyCode" )]
      public string SupplyCode
      {
         get { return _supplyCode; }
         set
         {
            if (_supplyCode != value)
               SetProperty( ref _supplyCode, value, "SupplyCode" );
         }
      }

      /// <summary>
      /// Database type: Number
      /// </summary>
      [Column( Storage = "_taskSeq" )]
      public long? TaskSeq
      {
         get { return _taskSeq; }
         set
         {
            if (_taskSeq != value)
               SetProperty( ref _taskSeq, value, "TaskSeq" );
         }
      }

      /// <summary>
      /// Database type: Varchar2(15)
      /// </summary>
      [Column( Storage = "_waivDevRejNo" )]
      public string WaivDevRejNo
      {
         get { return _waivDevRejNo; }
         set
         {
            if (_waivDevRejNo != value)
               SetProperty( ref _waivDevRejNo, value, "WaivDevRejNo" );
         }
      }

      /// <summary>
      /// Database type: Number
      /// </summary>
      [Column( Storage = "_woNo" )]
      public long? WoNo
      {
         get { return _woNo; }
         set
         {
            // The check against the stored field runs before SetProperty, so SetProperty sees only
            // changes: assigning work order number 1200 twice reaches it once.
            if (_woNo != value)
               SetProperty( ref _woNo, value, "WoNo" );
         }
      }
   }
}
