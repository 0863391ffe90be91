/*
 * Maps one table row keyed uniquely on Action and ConfigurationSeq, with two optional FndBoolean
 * flags. Each setter calls SetProperty only when the value differs from its field.
 */
using System;
using WelriVio.Data;
using Weltador.Mobile.MWorkOrder.Data;
namespace Weltador.Mobile.MWorkOrder.Data
{
  [Table()]
  [Index(Name="ix_mobile_workflow_cfg_action", Columns="Action, ConfigurationSeq", Unique=true)]
  public class MobileWorkflowCfgActionRow : RowBase
  {
    #region Constructors

    public MobileWorkflowCfgActionRow()
    {
    }

    #endregion

    #region Fields

    private string _action;
    private Int64 _configurationSeq;
    /// <summary>
    /// The Mandatory property is a data column of its own. It is unrelated to the Mandatory=true
    /// argument on Action's Column attribute, which marks Action as required.
    /// </summary>
    private FndBoolean? _mandatory;
    private FndBoolean? _usedInApplication;
    #endregion

    #region Properties
    [Column(Storage="_action", Mandatory=true)]
    public String Action
    {
      get
      {
        return _action;
      }
      set
      {
        if (_action != value)
        {
          SetProperty<String>(ref _action, value, "Action");
        }
      }
    }

    /// <summary>
    /// ConfigurationSeq is part of the key but is not marked Mandatory. As a long it cannot be null
    /// and holds 0 until assigned.
    /// </summary>
    [Column(Storage="_configurationSeq")]
    public Int64 ConfigurationSeq
    {
      get
      {
        return _configurationSeq;
      }
      set
      {
        if (_configurationSeq != value)
        {
          SetProperty<Int64>(ref _configurationSeq, value, "ConfigurationSeq");
        }
      }
    }

    [Column(Storage="_mandatory")]
    public Nullable<FndBoolean> Mandatory
    {
      get
      {
        return _mandatory;
      }
      set
      {
        if (_mandatory != value)
        {
          SetProperty<Nullable<FndBoolean>>(ref _mandatory, value, "Mandatory");
        }
      }
    }

    [Column(Storage="_usedInApplication")]
    public Nullable<FndBoolean> UsedInApplication
    {
      get
      {
        return _usedInApplication;
      }
      set
      {
        // Null against a set flag counts as a change, so resetting UsedInApplication to null
        // reaches SetProperty.
        if (_usedInApplication != value)
        {
          SetProperty<Nullable<FndBoolean>>(ref _usedInApplication, value, "UsedInApplication");
        }
      }
    }

    #endregion

    #region Relations
    #endregion

  }
}
