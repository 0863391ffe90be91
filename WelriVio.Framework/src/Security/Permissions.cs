/*
 * Loads activity grants from the ClientSecurity table into memory at construction and again on
 * ReloadPermissions. An activity counts as authorized only when a row for it exists and is
 * granted.
 */
using System.Collections.Generic;

namespace WelriVio.Framework.Security
{
  public class Permissions : IPermissions
  {
    private readonly IDataContextProvider _dataContextProvider;
    Dictionary<string, bool> _permissions = new Dictionary<string, bool>();

    public Permissions(IDataContextProvider dataContextProvider)
    {
      _dataContextProvider = dataContextProvider;
      LoadPermissions();
    }

    private void LoadPermissions()
    {
      var table = _dataContextProvider.CreateDataContext().GetTable<ClientSecurity>();
      var dict = new Dictionary<string, bool>();

      foreach (var row in table)
      {
        // Rows with a null or empty Activity are skipped. If activities repeat, the later row
        // wins.
        if (!string.IsNullOrEmpty(row.Activity))
          dict[row.Activity] = row.Granted;
      }

      _permissions = dict;
    }

    public void ReloadPermissions()
    {
      LoadPermissions();
    }

    /// <summary>
    /// An unknown activity returns false. A null permissionId makes Dictionary.TryGetValue throw
    /// ArgumentNullException.
    /// </summary>
    public virtual bool IsPermissionAuthorized(string permissionId)
    {
      bool granted;
      if (_permissions.TryGetValue(permissionId, out granted)) return granted;
      return false;
    }

    public bool CanUseDesigner()
    {
      return IsPermissionAuthorized("EnableLayoutDesigner");
    }

  }
}
