/*
 * Maps one table row keyed uniquely on the pair ExecutionInstanceSeq and TaskSeq. It holds planned
 * and actual start and finish times, a cancel cause and an incompletion cause, a connected object
 * reference, and two separate state strings. Each setter compares the incoming value with its
 * field and calls SetProperty only on a difference. Nothing here checks that dates are in order or
 * that the states and causes agree.
 */
using System;
using WelriVio.Data;
using Weltador.Mobile.MWorkOrder.Data;
namespace Weltador.Mobile.MWorkOrder.Data
{
  [Table()]
  [Index(Name="ix_mobile_work_order_ei", Columns="ExecutionInstanceSeq, TaskSeq", Unique=true)]
  public class MobileWorkOrderEiRow : RowBase
  {
    #region Constructors

    public MobileWorkOrderEiRow()
    {
    }

    #endregion

    #region Fields

    private string _actualConnectionType;
    /// <summary>
    /// Null in a date column means no value. ActualStart, ActualFinish, PlannedStart and
    /// PlannedFinish are independent, so a finish may be set without a start.
    /// </summary>
    private DateTime? _actualFinish;
    private string _actualObjConnLuName;
    private string _actualObjConnRowkey;
    private DateTime? _actualStart;
    private string _cancelCause;
    private string _description;
    /// <summary>
    /// Both key columns are non-nullable longs while WoNo is nullable. WoNo can be absent, but each
    /// key part always holds a value, which is 0 when unassigned.
    /// </summary>
    private Int64 _executionInstanceSeq;
    private string _incompletionCause;
    private DateTime? _plannedFinish;
    private DateTime? _plannedStart;
    /// <summary>
    /// Rowstate and State are two distinct string columns with separate setters; assigning one
    /// never updates the other.
    /// </summary>
    private string _rowstate;
    private string _state;
    private Int64 _taskSeq;
    private Int64? _woNo;
    #endregion

    #region Properties
    [Column(Storage="_actualConnectionType")]
    public String ActualConnectionType
    {
      get
      {
        return _actualConnectionType;
      }
      set
      {
        if (_actualConnectionType != value)
        {
          SetProperty<String>(ref _actualConnectionType, value, "ActualConnectionType");
        }
      }
    }

    [Column(Storage="_actualFinish")]
    public Nullable<DateTime> ActualFinish
    {
      get
      {
        return _actualFinish;
      }
      set
      {
        // DateTime comparison looks only at ticks. For example, a stored 08:00 marked Local and an
        // assigned 08:00 marked Utc compare equal here, so the field keeps Local.
        if (_actualFinish != value)
        {
          SetProperty<Nullable<DateTime>>(ref _actualFinish, value, "ActualFinish");
        }
      }
    }

    [Column(Storage="_actualObjConnLuName")]
    public String ActualObjConnLuName
    {
      get
      {
        return _actualObjConnLuName;
      }
      set
      {
        if (_actualObjConnLuName != value)
        {
          // ActualConnectionType, ActualObjConnLuName and ActualObjConnRowkey are plain strings
          // with no rule tying them together, so any of them may be null on its own.
          SetProperty<String>(ref _actualObjConnLuName, value, "ActualObjConnLuName");
        }
      }
    }

    [Column(Storage="_actualObjConnRowkey")]
    public String ActualObjConnRowkey
    {
      get
      {
        return _actualObjConnRowkey;
      }
      set
      {
        if (_actualObjConnRowkey != value)
        {
          SetProperty<String>(ref _actualObjConnRowkey, value, "ActualObjConnRowkey");
        }
      }
    }

    [Column(Storage="_actualStart")]
    public Nullable<DateTime> ActualStart
    {
      get
      {
        return _actualStart;
      }
      set
      {
        if (_actualStart != value)
        {
          SetProperty<Nullable<DateTime>>(ref _actualStart, value, "ActualStart");
        }
      }
    }

    [Column(Storage="_cancelCause")]
    public String CancelCause
    {
      get
      {
        return _cancelCause;
      }
      set
      {
        if (_cancelCause != value)
        {
          // CancelCause and IncompletionCause can both be set at once; no code here makes them
          // exclusive.
          SetProperty<String>(ref _cancelCause, value, "CancelCause");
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

    [Column(Storage="_executionInstanceSeq")]
    public Int64 ExecutionInstanceSeq
    {
      get
      {
        return _executionInstanceSeq;
      }
      set
      {
        // Changing ExecutionInstanceSeq or TaskSeq alters the row's unique key, yet the setter
        // handles it like any other column.
        if (_executionInstanceSeq != value)
        {
          SetProperty<Int64>(ref _executionInstanceSeq, value, "ExecutionInstanceSeq");
        }
      }
    }

    [Column(Storage="_incompletionCause")]
    public String IncompletionCause
    {
      get
      {
        return _incompletionCause;
      }
      set
      {
        if (_incompletionCause != value)
        {
          SetProperty<String>(ref _incompletionCause, value, "IncompletionCause");
        }
      }
    }

    [Column(Storage="_plannedFinish")]
    public Nullable<DateTime> PlannedFinish
    {
      get
      {
        return _plannedFinish;
      }
      set
      {
        if (_plannedFinish != value)
        {
          // A PlannedFinish earlier than PlannedStart is accepted, since each setter looks only at
          // its own field.
          SetProperty<Nullable<DateTime>>(ref _plannedFinish, value, "PlannedFinish");
        }
      }
    }

    [Column(Storage="_plannedStart")]
    public Nullable<DateTime> PlannedStart
    {
      get
      {
        return _plannedStart;
      }
      set
      {
        if (_plannedStart != value)
        {
          SetProperty<Nullable<DateTime>>(ref _plannedStart, value, "PlannedStart");
        }
      }
    }

    [Column(Storage="_rowstate")]
    public String Rowstate
    {
      get
      {
        return _rowstate;
      }
      set
      {
        if (_rowstate != value)
        {
          SetProperty<String>(ref _rowstate, value, "Rowstate");
        }
      }
    }

    [Column(Storage="_state")]
    public String State
    {
      get
      {
        return _state;
      }
      set
      {
        if (_state != value)
        {
          SetProperty<String>(ref _state, value, "State");
        }
      }
    }

    [Column(Storage="_taskSeq")]
    public Int64 TaskSeq
    {
      get
      {
        return _taskSeq;
      }
      set
      {
        if (_taskSeq != value)
        {
          SetProperty<Int64>(ref _taskSeq, value, "TaskSeq");
        }
      }
    }

    [Column(Storage="_woNo")]
    public Nullable<Int64> WoNo
    {
      get
      {
        return _woNo;
      }
      set
      {
        if (_woNo != value)
        {
          SetProperty<Nullable<Int64>>(ref _woNo, value, "WoNo");
        }
      }
    }

    #endregion

    #region Relations
    #endregion

  }
}
