/*
 * Maps one table row with per-contract details: company, description, employee id and a default
 * warehouse location. Each property maps to its private field through the Storage argument, and
 * setters forward to SetProperty only when the value differs. The unique index covers Contract
 * alone, so there is at most one row per contract, and Contract is the only Mandatory column.
 */
using System;
using WelriVio.Data;
using Weltador.Mobile.MWorkOrder.Data;
namespace Weltador.Mobile.MWorkOrder.Data
{
  [Table()]
  [Index(Name="ix_mobile_user_allowed_site", Columns="Contract", Unique=true)]
  public class MobileUserAllowedSiteRow : RowBase
  {
    #region Constructors

    public MobileUserAllowedSiteRow()
    {
    }

    #endregion

    #region Fields

    private string _company;
    private string _contract;
    private string _description;
    private string _employeeId;
    private string _warehouseLocationNo;
    #endregion

    #region Properties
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

    [Column(Storage="_employeeId")]
    public String EmployeeId
    {
      get
      {
        return _employeeId;
      }
      set
      {
        // EmployeeId is an ordinary string column with no key or Mandatory flag, so a row may
        // leave it null.
        if (_employeeId != value)
        {
          SetProperty<String>(ref _employeeId, value, "EmployeeId");
        }
      }
    }

    /// <summary>
    /// The location materials are taken from on this site by default.
    /// </summary>
    [Column(Storage="_warehouseLocationNo")]
    public String WarehouseLocationNo
    {
      get
      {
        return _warehouseLocationNo;
      }
      set
      {
        // If the field is already null, assigning null skips SetProperty, since two null strings
        // compare equal.
        if (_warehouseLocationNo != value)
        {
          SetProperty<String>(ref _warehouseLocationNo, value, "WarehouseLocationNo");
        }
      }
    }

    #endregion

    #region Relations
    #endregion

  }
}
