namespace Weltador.Mobile.MWorkOrder.Data
{
   /// <summary>
   /// Class used to represent a row in a <see cref="MobileWorkOrderReturnsRow"/>
   /// </summary>
   [WelriVio.Data.Table]
   [WelriVio.Data.Index( Name = "ix_mobile_work_order_returns", Columns = "LineNo, WoNo", Unique = true )]
   public class MobileWorkOrderReturnsRow: WelriVio.Data.RowBase, IWorkOrderChild
   {
      /// <summary>
      /// Stores data for property <see cref="AcquisitionValue"/>
      /// </summary>
      private double? _acquisitionValue;
      /// <summary>
      /// Gets or sets the value of Acquisition Value
      /// </summary>
      [WelriVio.Data.Column( Storage = "_acquisitionValue" )]
      public double? AcquisitionValue
      {
         // The getter returns the backing field as it stands, so a row that was never filled reads
         // null here rather than zero.
         get { return _acquisitionValue; }
         // Lifted != on double? treats null and null as equal, so reassigning null does not reach
         // SetProperty. NaN never equals itself, so assigning NaN always reaches SetProperty, even
         // when NaN is already stored.
         set { if( _acquisitionValue != value ) SetProperty<double?>( ref _acquisitionValue, value, "AcquisitionValue" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="ConditionCode"/>
      /// </summary>
      private string _conditionCode;
      /// <summary>
      /// Gets or sets the value of Condition Code
      /// </summary>
      [WelriVio.Data.Column( Storage = "_conditionCode" )]
      public string ConditionCode
      {
         get { return _conditionCode; }
         // String != compares contents, not references, so assigning an equal string built
         // elsewhere is skipped. Null and the empty string count as different, so switching
         // between them is passed on as a change.
         set { if( _conditionCode != value ) SetProperty<string>( ref _conditionCode, value, "ConditionCode" ); }
      }


      /// <summary>
      /// Stores data for property <see cref="ConfigurationId"/>
      /// </summary>
      private string _configurationId;
      /// <summary>
      /// Gets or sets the value of Configuration Id
      /// </summary>
      [WelriVio.Data.Column( Storage = "_configurationId" )]
      public string ConfigurationId
      {
         get { return _configurationId; }
         set { if( _configurationId != value ) SetProperty<string>( ref _configurationId, value, "ConfigurationId" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="Contract"/>
      /// </summary>
      private string _contract;
      /// <summary>
      /// Gets or sets the value of Contract
      /// </summary>
      [WelriVio.Data.Column( Storage = "_contract" )]
      public string Contract
      {
         get { return _contract; }
         set { if( _contract != value ) SetProperty<string>( ref _contract, value, "Contract" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="LineNo"/>
      /// </summary>
      private long _lineNo;
      /// <summary>
      /// Gets or sets the value of Line No
      /// </summary>
      [WelriVio.Data.Column( Storage = "_lineNo" )]
      public long LineNo
      {
         get { return _lineNo; }
         // LineNo and WoNo together form the unique index ix_mobile_work_order_returns. A new row
         // starts with LineNo at 0, so two unsaved rows for the same work order clash until one of
         // them gets a distinct line number.
         set { if( _lineNo != value ) SetProperty<long>( ref _lineNo, value, "LineNo" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="LotBatchNo"/>
      /// </summary>
      private string _lotBatchNo;
      /// <summary>
      /// Gets or sets the value of Lot Batch No
      /// </summary>
      [WelriVio.Data.Column( Storage = "_lotBatchNo" )]
      public string LotBatchNo
      {
         get { return _lotBatchNo; }
         set { if( _lotBatchNo != value ) SetProperty<string>( ref _lotBatchNo, value, "LotBatchNo" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="MtrlOrderLineNo"/>
      /// </summary>
      private double? _mtrlOrderLineNo;
      /// <summary>
      /// Gets or sets the value of Mtrl Order Line No
      /// </summary>
      [WelriVio.Data.Column( Storage = "_mtrlOrderLineNo" )]
      public double? MtrlOrderLineNo
      {
         get { return _mtrlOrderLineNo; }
         // Although it is a line number, this column is stored as a nullable double. Integral
         // values such as 3.0 compare exactly, so the guard behaves as it would for an integer.
         set { if( _mtrlOrderLineNo != value ) SetProperty<double?>( ref _mtrlOrderLineNo, value, "MtrlOrderLineNo" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="MtrlOrderNo"/>
      /// </summary>
      private double? _mtrlOrderNo;
      /// <summary>
      /// Gets or sets the value of Mtrl Order No
      /// </summary>
      [WelriVio.Data.Column( Storage = "_mtrlOrderNo" )]
      public double? MtrlOrderNo
      {
         get { return _mtrlOrderNo; }
         // Stored as double? like the other order references. A value set from a long above 2^53
         // can round, and two different source numbers may then compare equal and be skipped.
         set { if( _mtrlOrderNo != value ) SetProperty<double?>( ref _mtrlOrderNo, value, "MtrlOrderNo" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="OriginatingSystemId"/>
      /// </summary>
      private string _originatingSystemId;
      /// <summary>
      /// Gets or sets the value of Originating System Id
      /// </summary>
      [WelriVio.Data.Column( Storage = "_originatingSystemId" )]
      public string OriginatingSystemId
      {
         get { return _originatingSystemId; }
         set { if( _originatingSystemId != value ) SetProperty<string>( ref _originatingSystemId, value, "OriginatingSystemId" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="Owner"/>
      /// </summary>
      private string _owner;
      /// <summary>
      /// Gets or sets the value of Owner
      /// </summary>
      [WelriVio.Data.Column( Storage = "_owner" )]
      public string Owner
      {
         get { return _owner; }
         set { if( _owner != value ) SetProperty<string>( ref _owner, value, "Owner" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="PartNo"/>
      /// </summary>
      private string _partNo;
      /// <summary>
      /// Gets or sets the value of Part No
      /// </summary>
      [WelriVio.Data.Column( Storage = "_partNo" )]
      public string PartNo
      {
         get { return _partNo; }
         set { if( _partNo != value ) SetProperty<string>( ref _partNo, value, "PartNo" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="PartOwnership"/>
      /// </summary>
      private PartOwnership? _partOwnership;
      /// <summary>
      /// Gets or sets the value of Part Ownership
      /// </summary>
      [WelriVio.Data.Column( Storage = "_partOwnership" )]
      public PartOwnership? PartOwnership
      {
         get { return _partOwnership; }
         // This is a nullable enum, so equality compares both the has-value flag and the
         // underlying value. Going from null to any member, including the one whose underlying
         // value is 0, counts as a change.
         set { if( _partOwnership != value ) SetProperty<PartOwnership?>( ref _partOwnership, value, "PartOwnership" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="PlanLineNo"/>
      /// </summary>
      private double? _planLineNo;
      /// <summary>
      /// Gets or sets the value of Plan Line No
      /// </summary>
      [WelriVio.Data.Column( Storage = "_planLineNo" )]
      public double? PlanLineNo
      {
         get { return _planLineNo; }
         set { if( _planLineNo != value ) SetProperty<double?>( ref _planLineNo, value, "PlanLineNo" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="QtyReturned"/>
      /// </summary>
      private double? _qtyReturned;
      /// <summary>
      /// Gets or sets the value of Qty Returned
      /// </summary>
      [WelriVio.Data.Column( Storage = "_qtyReturned" )]
      public double? QtyReturned
      {
         get { return _qtyReturned; }
         // QtyReturned and QtyToReturn are separate columns. Nothing in this row ties one to the
         // other or limits either to non-negative values.
         set { if( _qtyReturned != value ) SetProperty<double?>( ref _qtyReturned, value, "QtyReturned" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="QtyToReturn"/>
      /// </summary>
      private double? _qtyToReturn;
      /// <summary>
      /// Gets or sets the value of Qty To Return
      /// </summary>
      [WelriVio.Data.Column( Storage = "_qtyToReturn" )]
      public double? QtyToReturn
      {
         get { return _qtyToReturn; }
         set { if( _qtyToReturn != value ) SetProperty<double?>( ref _qtyToReturn, value, "QtyToReturn" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="RepairPartFlag"/>
      /// </summary>
      private string _repairPartFlag;
      /// <summary>
      /// Gets or sets the value of Repair Part Flag
      /// </summary>
      [WelriVio.Data.Column( Storage = "_repairPartFlag" )]
      public string RepairPartFlag
      {
         get { return _repairPartFlag; }
         set { if( _repairPartFlag != value ) SetProperty<string>( ref _repairPartFlag, value, "RepairPartFlag" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="SerialNo"/>
      /// </summary>
      private string _serialNo;
      /// <summary>
      /// Gets or sets the value of Serial No
      /// </summary>
      [WelriVio.Data.Column( Storage = "_serialNo" )]
      public string SerialNo
      {
         get { return _serialNo; }
         set { if( _serialNo != value ) SetProperty<string>( ref _serialNo, value, "SerialNo" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="TaskSeq"/>
      /// </summary>
      private long? _taskSeq;
      /// <summary>
      /// Gets or sets the value of Task Seq
      /// </summary>
      [WelriVio.Data.Column( Storage = "_taskSeq" )]
      public long? TaskSeq
      {
         get { return _taskSeq; }
         // Nullable here, unlike TaskSeq on JtExecutionInstanceRow, so a return line can exist
         // without being linked to a task.
         set { if( _taskSeq != value ) SetProperty<long?>( ref _taskSeq, value, "TaskSeq" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="TotalValue"/>
      /// </summary>
      private double? _totalValue;
      /// <summary>
      /// Gets or sets the value of Total Value
      /// </summary>
      [WelriVio.Data.Column( Storage = "_totalValue" )]
      public double? TotalValue
      {
         get { return _totalValue; }
         // TotalValue is stored as given and is not computed from AcquisitionValue or the
         // quantities. Callers that change those fields must update it themselves if it should
         // stay consistent.
         set { if( _totalValue != value ) SetProperty<double?>( ref _totalValue, value, "TotalValue" ); }
      }

      /// <summary>
      /// Stores data for property <see cref="WoNo"/>
      /// </summary>
      private long _woNo;
      /// <summary>
      /// Gets or sets the value of Wo No
      /// </summary>
      [WelriVio.Data.Column( Storage = "_woNo" )]
      public long WoNo
      {
         get { return _woNo; }
         // WoNo is the second column of the unique index and the link back to the parent work
         // order. Changing it on a saved row moves the line to another work order and can collide
         // with an existing LineNo there.
         set { if( _woNo != value ) SetProperty<long>( ref _woNo, value, "WoNo" ); }
      }
   }
}
