/*
 * Maps one table row in the same pattern as the other row classes here. Each property is a column
 * backed by the private field its Storage argument names, and its setter reaches SetProperty only
 * when the new value differs from that field. Contract and TimeTypeId are Mandatory and together
 * form the unique index, so a time type id can repeat only under different contracts.
 */
using System;
using WelriVio.Data;
using Weltador.Mobile.MWorkOrder.Data;
namespace Weltador.Mobile.MWorkOrder.Data
{
  [Table()]
  [Index(Name="ix_mobile_time_type", Columns="Contract, TimeTypeId", Unique=true)]
  public class MobileTimeTypeRow : RowBase
  {
    #region Constructors

    public MobileTimeTypeRow()
    {
    }

    #endregion

    #region Fields

    private string _catalogNo;
    private string _company;
    private string _contract;
    private string _timeTypeDesc;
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
        // String != compares contents ordinally, so null and the empty string count as different,
        // and switching between them reaches SetProperty.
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

    [Column(Storage="_timeTypeDesc")]
    public String TimeTypeDesc
    {
      get
      {
        return _timeTypeDesc;
      }
      set
      {
        if (_timeTypeDesc != value)
        {
          SetProperty<String>(ref _timeTypeDesc, value, "TimeTypeDesc");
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
          // The name literal must match the property name; renaming the property without editing
          // this string leaves SetProperty receiving the old name.
          SetProperty<String>(ref _timeTypeId, value, "TimeTypeId");
        }
      }
    }

    #endregion

    #region Relations
    #endregion

  }
}
