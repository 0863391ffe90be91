using System.Collections.Generic;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;

namespace Weltador.Mobile.MWorkOrder.Data.Interfaces
{
  /// <summary>
  /// Details of the signed-in user; the values may change once ReloadUserInfo runs after a sync, so
  /// callers should read them again rather than keep copies.
  /// </summary>
  public interface IUser
  {
    /// <summary>
    /// Reloads the user info after sync
    /// </summary>
    void ReloadUserInfo();

    /// <summary>
    /// gets the Authenticated user id
    /// </summary> 
    string UserId {get;}

    /// <summary>
    /// User info
    /// </summary>
    string PersonId { get; }

    /// <summary>
    /// User info
    /// </summary>
    string EmployeeNo { get; }

    /// <summary>
    /// User info
    /// </summary>
    string Company { get; }

    /// <summary>
    /// User info
    /// </summary>
    string Contract { get; }

    /// <summary>
    /// User info
    /// </summary>
    string OrgCode { get; }

    /// <summary>
    /// User info
    /// </summary>
    long? ResourceSeq { get; }

    /// <summary>
    /// User info
    /// </summary>
    long? TravelResourceGroupSeq { get; }

    /// <summary>
    /// User info, An enum representation of the LU property USER_GROUP.
    /// This is flagged as [AutoInvalidateCachedData("Task")] in the LU
    /// as it is used during Table syncing to filter the tables. Change it -> refresh the data. 
    /// </summary>
    UserType MobileUserType { get; }

    /// <summary>
    /// User info, Indicates whether expense lines entered can be automatically approved?
    /// </summary>
    bool AutoAuthSignExpenses { get; }

    /// <summary>
    /// Same auto-approval flag as AutoAuthSignExpenses, but for external expense lines.
    /// </summary>
    bool AutoAuthSignExternalExpenses { get; }

    /// <summary>
    /// General auto sign flag, kept apart from the two expense-specific flags.
    /// </summary>
    bool AutoAuthSign { get; }
    
    /// <summary>
    /// When this is false, location updates from IUserLocationUpdater are not expected.
    /// </summary>
    bool GpsTrackingEnabled { get; }

    /// <summary>
    /// Key passed to the map service; it is held per user.
    /// </summary>
    string MapKey { get; }

    /// <summary>
    /// Extra integration settings keyed by name; the values are untyped objects, so readers have to
    /// cast them.
    /// </summary>
    IDictionary<string, object> GetIntegrationParameters();
  }
}
