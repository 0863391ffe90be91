/*
 * Maps one table row describing a transport task line: source and target contract and location,
 * the part with its lot, serial and configuration details, quantity, status and creation date.
 * Every getter returns its private field. Every setter calls SetProperty only when the new value
 * differs, using the equality rules of that field's type. The unique index is the pair LineNo and
 * TransportTaskId, both non-nullable longs. Every other numeric and date column is nullable, so an
 * absent value stays null instead of taking a default, and no column is marked Mandatory.
 */
using System;
using WelriVio.Data;
using Weltador.Mobile.MWorkOrder.Data;
namespace Weltador.Mobile.MWorkOrder.Data
{
  [Table()]
  [Index(Name="ix_mobile_wo_reserve_transport_task", Columns="LineNo, TransportTaskId", Unique=true)]
  public class MobileWoReserveTransportTaskRow : RowBase
  {
    #region Constructors

    public MobileWoReserveTransportTaskRow()
    {
    }

    #endregion

    #region Fields

    private Int64? _activitySeq;
    private string _conditionCode;
    private string _configurationId;
    private DateTime? _createDate;
    private string _description;
    private string _engChgLevel;
    /// <summary>
    /// ForwardToLocationNo is a separate column from ToLocationNo, and nothing here ties the two
    /// together.
    /// </summary>
    private string _forwardToLocationNo;
    /// <summary>
    /// FromContract and ToContract are independent columns; no code here requires them to match or
    /// to differ.
    /// </summary>
    private string _fromContract;
    private string _fromLocationName;
    private string _fromLocationNo;
    private Int64? _handlingUnitId;
    /// <summary>
    /// LineNo and TransportTaskId carry no Mandatory flag, yet as value types they can never be
    /// null. An unassigned one holds 0 and still takes part in the unique key.
    /// </summary>
    private Int64 _lineNo;
    private string _lotBatchNo;
    private string _orderRef1;
    /// <summary>
    /// OrderRef4 is a nullable double while OrderRef1 is a string, so their setters compare by
    /// different rules.
    /// </summary>
    private Double? _orderRef4;
    private string _partNo;
    private Double? _quantity;
    private string _serialNo;
    private string _toContract;
    private string _toLocationName;
    private string _toLocationNo;
    private Int64 _transportTaskId;
    private string _transportTaskStatusDb;
    private string _waivDevRejNo;
    #endregion

    #region Properties
    [Column(Storage="_activitySeq")]
    public Nullable<Int64> ActivitySeq
    {
      get
      {
        return _activitySeq;
      }
      set
      {
        // The lifted != on Int64? treats null and any number as different and two nulls as equal.
        // Clearing a set value therefore reaches SetProperty, but clearing an empty one does not.
        if (_activitySeq != value)
        {
          SetProperty<Nullable<Int64>>(ref _activitySeq, value, "ActivitySeq");
        }
      }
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
        if (_conditionCode != value)
        {
          SetProperty<String>(ref _conditionCode, value, "ConditionCode");
        }
      }
    }

    [Column(Storage="_configurationId")]
    public String ConfigurationId
    {
      get
      {
        return _configurationId;
      }
      set
      {
        if (_configurationId != value)
        {
          SetProperty<String>(ref _configurationId, value, "ConfigurationId");
        }
      }
    }

    [Column(Storage="_createDate")]
    public Nullable<DateTime> CreateDate
    {
      get
      {
        return _createDate;
      }
      set
      {
        // DateTime equality compares only ticks and ignores Kind. A value with the same ticks but
        // a different Kind counts as unchanged, so SetProperty is not called. A null on just one
        // side counts as a change.
        if (_createDate != value)
        {
          SetProperty<Nullable<DateTime>>(ref _createDate, value, "CreateDate");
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
          SetProperty<String>(ref _description, value, "Description");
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
          SetProperty<String>(ref _engChgLevel, value, "EngChgLevel");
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
          SetProperty<String>(ref _forwardToLocationNo, value, "ForwardToLocationNo");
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
          SetProperty<String>(ref _fromContract, value, "FromContract");
        }
      }
    }

    [Column(Storage="_fromLocationName")]
    public String FromLocationName
    {
      get
      {
        return _fromLocationName;
      }
      set
      {
        if (_fromLocationName != value)
        {
          SetProperty<String>(ref _fromLocationName, value, "FromLocationName");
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
          SetProperty<String>(ref _fromLocationNo, value, "FromLocationNo");
        }
      }
    }

    [Column(Storage="_handlingUnitId")]
    public Nullable<Int64> HandlingUnitId
    {
      get
      {
        return _handlingUnitId;
      }
      set
      {
        if (_handlingUnitId != value)
        {
          SetProperty<Nullable<Int64>>(ref _handlingUnitId, value, "HandlingUnitId");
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
        if (_lineNo != value)
        {
          SetProperty<Int64>(ref _lineNo, value, "LineNo");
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
          SetProperty<String>(ref _lotBatchNo, value, "LotBatchNo");
        }
      }
    }

    [Column(Storage="_orderRef1")]
    public String OrderRef1
    {
      get
      {
        return _orderRef1;
      }
      set
      {
        if (_orderRef1 != value)
        {
          SetProperty<String>(ref _orderRef1, value, "OrderRef1");
        }
      }
    }

    [Column(Storage="_orderRef4")]
    public Nullable<Double> OrderRef4
    {
      get
      {
        return _orderRef4;
      }
      set
      {
        // Double? comparison follows IEEE rules. NaN never equals itself, so assigning NaN to a
        // field already holding NaN still calls SetProperty. Because 0.0 and -0.0 compare equal,
        // switching between them does not.
        if (_orderRef4 != value)
        {
          SetProperty<Nullable<Double>>(ref _orderRef4, value, "OrderRef4");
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
          SetProperty<String>(ref _partNo, value, "PartNo");
        }
      }
    }

    [Column(Storage="_quantity")]
    public Nullable<Double> Quantity
    {
      get
      {
        return _quantity;
      }
      set
      {
        // Equality is exact, not within a tolerance. If 0.1 + 0.2 was stored earlier and 0.3 is
        // assigned now, the two differ in the last bit, so the setter passes the new value on.
        if (_quantity != value)
        {
          SetProperty<Nullable<Double>>(ref _quantity, value, "Quantity");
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
          SetProperty<String>(ref _serialNo, value, "SerialNo");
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
          SetProperty<String>(ref _toContract, value, "ToContract");
        }
      }
    }

    [Column(Storage="_toLocationName")]
    public String ToLocationName
    {
      get
      {
        return _toLocationName;
      }
      set
      {
        if (_toLocationName != value)
        {
          SetProperty<String>(ref _toLocationName, value, "ToLocationName");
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
          SetProperty<String>(ref _toLocationNo, value, "ToLocationNo");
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
          // Changing TransportTaskId or LineNo on a stored row changes its key, yet the setter
          // handles it like any other column and does nothing beyond calling SetProperty.
          SetProperty<Int64>(ref _transportTaskId, value, "TransportTaskId");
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
        // The status is held as a raw string, and the setter does not check its value: any string,
        // including null, is accepted and compared ordinally.
        if (_transportTaskStatusDb != value)
        {
          SetProperty<String>(ref _transportTaskStatusDb, value, "TransportTaskStatusDb");
        }
      }
    }

    [Column(Storage="_waivDevRejNo")]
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
          SetProperty<String>(ref _waivDevRejNo, value, "WaivDevRejNo");
        }
      }
    }

    #endregion

    #region Relations
    #endregion

  }
}
