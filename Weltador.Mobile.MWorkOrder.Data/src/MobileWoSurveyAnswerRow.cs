/*
 * Maps one table row for a survey answer, keyed uniquely on AnswerId alone. Apart from AnswerId,
 * every numeric column is a nullable long, so a reference that is not set stays null rather than
 * becoming 0. The string columns and TempAnswer are likewise optional, since no column is marked
 * Mandatory. Setters look only at their own field and call SetProperty only when the new value
 * differs.
 */
using System;
using WelriVio.Data;
using Weltador.Mobile.MWorkOrder.Data;
namespace Weltador.Mobile.MWorkOrder.Data
{
  [Table()]
  [Index(Name="ix_mobile_wo_survey_answer", Columns="AnswerId", Unique=true)]
  public class MobileWoSurveyAnswerRow : RowBase
  {
    #region Constructors

    public MobileWoSurveyAnswerRow()
    {
    }

    #endregion

    #region Fields

    /// <summary>
    /// AnswerId is the only key column and a plain long. A freshly constructed row holds 0 here
    /// until it is assigned, so two unassigned rows would share that key.
    /// </summary>
    private long _answerId;
    private Int64? _answerSet;
    private Int64? _answerSetLoop;
    private Int64? _executionInstanceSeq;
    private string _mchCode;
    private string _mchCodeContract;
    private Int64? _roundActionSeq;
    private Int64? _supAnswerId;
    private string _surveyId;
    private Int64? _taskSeq;
    /// <summary>
    /// As a nullable, TempAnswer can be null as well as any FndBoolean value, so code reading it
    /// must handle null separately.
    /// </summary>
    private FndBoolean? _tempAnswer;
    private Int64? _woNo;
    #endregion

    #region Properties
    [Column(Storage="_answerId")]
    public Int64 AnswerId
    {
      get
      {
        return _answerId;
      }
      set
      {
        if (_answerId != value)
        {
          SetProperty<Int64>(ref _answerId, value, "AnswerId");
        }
      }
    }

    [Column(Storage="_answerSet")]
    public Nullable<Int64> AnswerSet
    {
      get
      {
        return _answerSet;
      }
      set
      {
        if (_answerSet != value)
        {
          SetProperty<Nullable<Int64>>(ref _answerSet, value, "AnswerSet");
        }
      }
    }

    [Column(Storage="_answerSetLoop")]
    public Nullable<Int64> AnswerSetLoop
    {
      get
      {
        return _answerSetLoop;
      }
      set
      {
        // AnswerSet and AnswerSetLoop are independent columns; nothing here orders or bounds one
        // against the other.
        if (_answerSetLoop != value)
        {
          SetProperty<Nullable<Int64>>(ref _answerSetLoop, value, "AnswerSetLoop");
        }
      }
    }

    [Column(Storage="_executionInstanceSeq")]
    public Nullable<Int64> ExecutionInstanceSeq
    {
      get
      {
        return _executionInstanceSeq;
      }
      set
      {
        if (_executionInstanceSeq != value)
        {
          SetProperty<Nullable<Int64>>(ref _executionInstanceSeq, value, "ExecutionInstanceSeq");
        }
      }
    }

    [Column(Storage="_mchCode")]
    public String MchCode
    {
      get
      {
        return _mchCode;
      }
      set
      {
        if (_mchCode != value)
        {
          SetProperty<String>(ref _mchCode, value, "MchCode");
        }
      }
    }

    [Column(Storage="_mchCodeContract")]
    public String MchCodeContract
    {
      get
      {
        return _mchCodeContract;
      }
      set
      {
        // MchCodeContract is a separate column from MchCode, and the setters do not require both
        // to be set together.
        if (_mchCodeContract != value)
        {
          SetProperty<String>(ref _mchCodeContract, value, "MchCodeContract");
        }
      }
    }

    [Column(Storage="_roundActionSeq")]
    public Nullable<Int64> RoundActionSeq
    {
      get
      {
        return _roundActionSeq;
      }
      set
      {
        if (_roundActionSeq != value)
        {
          SetProperty<Nullable<Int64>>(ref _roundActionSeq, value, "RoundActionSeq");
        }
      }
    }

    [Column(Storage="_supAnswerId")]
    public Nullable<Int64> SupAnswerId
    {
      get
      {
        return _supAnswerId;
      }
      set
      {
        if (_supAnswerId != value)
        {
          SetProperty<Nullable<Int64>>(ref _supAnswerId, value, "SupAnswerId");
        }
      }
    }

    [Column(Storage="_surveyId")]
    public String SurveyId
    {
      get
      {
        return _surveyId;
      }
      set
      {
        if (_surveyId != value)
        {
          SetProperty<String>(ref _surveyId, value, "SurveyId");
        }
      }
    }

    [Column(Storage="_taskSeq")]
    public Nullable<Int64> TaskSeq
    {
      get
      {
        return _taskSeq;
      }
      set
      {
        if (_taskSeq != value)
        {
          SetProperty<Nullable<Int64>>(ref _taskSeq, value, "TaskSeq");
        }
      }
    }

    [Column(Storage="_tempAnswer")]
    public Nullable<FndBoolean> TempAnswer
    {
      get
      {
        return _tempAnswer;
      }
      set
      {
        // The lifted != treats null against any value as a change and two nulls as no change.
        // Setting null on a fresh row therefore never reaches SetProperty.
        if (_tempAnswer != value)
        {
          SetProperty<Nullable<FndBoolean>>(ref _tempAnswer, value, "TempAnswer");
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
          // WoNo is nullable here, so an answer row can exist without it; the row's only key is
          // AnswerId.
          SetProperty<Nullable<Int64>>(ref _woNo, value, "WoNo");
        }
      }
    }

    #endregion

    #region Relations
    #endregion

  }
}
