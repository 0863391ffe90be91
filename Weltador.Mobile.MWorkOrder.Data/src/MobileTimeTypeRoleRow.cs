/*
 * Maps one row of a table: each property is a column, bound through its Storage argument to the
 * private field that holds the value. Every setter compares the new value with that field. It
 * calls the inherited SetProperty, passing the field by reference and the property name as a
 * string, only when the two differ, so assigning an equal value changes nothing. The index makes
 * the combination of Contract, ResourceSeq and TimeTypeId unique, and only Contract and TimeTypeId
 * are marked Mandatory.
 */
using System;
using WelriVio.Data;
using Weltador.Mobile.MWorkOrder.Data;
namespace Weltador.Mobile.MWorkOrder.Data
{
  [Table()]
  [Index(Name="ix_mobile_time_type_role", Columns="Contract, ResourceSeq, TimeTypeId", Unique=true)]
  public class MobileTimeTypeRoleRow : RowBase
  {
    #region Constructors

    public MobileTimeTypeRoleRow()
    {
    }

    #endregion

    #region Fields

    private string _catalogNo;
    private string _company;
    private string _contract;
    private string _resourceId;
    /// <summary>
    /// ResourceSeq is part of the unique key but is a plain long. A row that never gets a value
    /// here keys on 0, so two such rows with the same Contract and TimeTypeId would collide on that
    /// index.
    /// </summary>
    private long _resourceSeq;
    private string _timeTypeId;
    #endregion

    #region Properties
    [Column(Storage="_catalogNo")]
    public String CatalogNo
    {
      get
      {
        return _catalogNo;
      }
      set
      {
        if (_catalogNo != value)
        {
          SetProperty<String>(ref _catalogNo, value, "CatalogNo");
        }
      }
    }

    [Column(Storage="_company")]
    public String Company
    {
      get
      {
        return _company;
      }
      set
      {
        if (_company != value)
        {
          SetProperty<String>(ref _company, value, "Company");
        }
      }
    }

    [Column(Storage="_contract", Mandatory=true)]
    public String Contract
    {
      get
      {
        return _contract;
      }
      set
      {
        if (_contract != value)
        {
          SetProperty<String>(ref _contract, value, "Contract");
        }
      }
    }

    [Column(Storage="_resourceId")]
    public String ResourceId
    {
      get
      {
        return _resourceId;
      }
      set
      {
        if (_resourceId != value)
        {
          SetProperty<String>(ref _resourceId, value, "ResourceId");
        }
      }
    }

    [Column(Storage="_resourceSeq")]
    public Int64 ResourceSeq
    {
      get
      {
        return _resourceSeq;
      }
      set
      {
        if (_resourceSeq != value)
        {
          SetProperty<Int64>(ref _resourceSeq, value, "ResourceSeq");
        }
      }
    }

    [Column(Storage="_timeTypeId", Mandatory=true)]
    public String TimeTypeId
    {
      get
      {
        return _timeTypeId;
      }
      set
      {
        if (_timeTypeId != value)
        {
          SetProperty<String>(ref _timeTypeId, value, "TimeTypeId");
        }
      }
    }

    #endregion

    #region Relations
    #endregion

  }
}
