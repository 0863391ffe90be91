/*
 * Maps one table row with two columns, Contract and OrgCode, both Mandatory. Setters call
 * SetProperty only when the value actually changes, and the unique index lets each OrgCode appear
 * once per Contract.
 */
using System;
using WelriVio.Data;
using Weltador.Mobile.MWorkOrder.Data;
namespace Weltador.Mobile.MWorkOrder.Data
{
  [Table()]
  [Index(Name="ix_mobile_user_allowed_org_site", Columns="Contract, OrgCode", Unique=true)]
  public class MobileUserAllowedOrgSiteRow : RowBase
  {
    #region Constructors

    public MobileUserAllowedOrgSiteRow()
    {
    }

    #endregion

    #region Fields

    private string _contract;
    private string _orgCode;
    #endregion

    #region Properties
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

    [Column(Storage="_orgCode", Mandatory=true)]
    public String OrgCode
    {
      get
      {
        return _orgCode;
      }
      set
      {
        // The comparison is case-sensitive, so an org code that differs only in letter case counts
        // as a change here.
        if (_orgCode != value)
        {
          SetProperty<String>(ref _orgCode, value, "OrgCode");
        }
      }
    }

    #endregion

    #region Relations
    #endregion

  }
}
