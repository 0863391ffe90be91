/*
 * Reads the user row and the matching employee's resource numbers through a fresh data context and
 * keeps them in fields. The properties then answer from those fields without querying again. Most
 * properties fall back to null or false when no user row was loaded. MobileUserType instead falls
 * back to a default taken from the app parameters. GetIntegrationParameters turns the cached user
 * row into a dictionary through the meta model.
 */
using WelriVio.Database;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using WelriVio.Framework.Parameters;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Weltador.Mobile.MWorkOrder.Data.Services
{
    /// <summary>
    /// Holds the signed-in user's details, read once from the local database when created and read
    /// again only through ReloadUserInfo.
    /// </summary>
    public class User : IUser
    {
        private readonly IAppsDataContextProvider _db;

        private const string _TRUE = "TRUE";

        private IAppParameters _appParams;
        /// <summary>
        /// This is null when there was no database info row or no user row, and every user-based
        /// property checks it first.
        /// </summary>
        private AppUserInfo _appUserInfo;
        private long? _resourceSeq;
        private long? _travelResourceGroupSeq;

        public User(IAppsDataContextProvider db, IAppParameters appParams)
        {
            _db = db;
            _appParams = appParams;

            LoadUserInfo();
        }

        private void LoadUserInfo()
        {
            // Each load creates its own data context from the provider.
            var db = _db.CreateDataContext();

            // User info is read only when a database info row exists; otherwise every property
            // returns null or false.
            if (db.DatabaseInfos.FirstOrDefault() != null)
            {
                _appUserInfo = db.UserInfos.FirstOrDefault();

                if (_appUserInfo != null)
                {
                    // The filter does not run here. Each of the two Select and FirstOrDefault
                    // calls below runs it again and takes the first match.
                    var employees = db.MaintPersonEmployees.Where(x => x.EmpNo == _appUserInfo.EmpNo && x.Company == _appUserInfo.Company);

                    _resourceSeq = employees.Select(x => x.ResourceSeq).FirstOrDefault();
                    _travelResourceGroupSeq = employees.Select(x => x.TravelResourceGroupSeq).FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// A change to the stored user row shows in the properties only after this call.
        /// </summary>
        public void ReloadUserInfo()
        {
            LoadUserInfo();
        }

        /// <summary>
        /// UserId, Company and Contract return the stored column as it is, or null when no user row
        /// is loaded.
        /// </summary>
        public string UserId
        {
            get { return _appUserInfo != null ? _appUserInfo.UserId : null; }
        }

        public string Company
        {
            get { return _appUserInfo != null ? _appUserInfo.Company : null; }
        }

        public string Contract
        {
            get { return _appUserInfo != null ? _appUserInfo.Contract : null; }
        }

        /// <summary>
        /// This returns the cached field directly, without checking whether a user row exists.
        /// </summary>
        public long? ResourceSeq
        {
            get { return _resourceSeq; }
        }

        public long? TravelResourceGroupSeq
        {
            get { return _travelResourceGroupSeq; }
        }

        public UserType MobileUserType
        {
            // The stored value is written out in full, such as "Field Service", while the default
            // parameter uses the short codes "FS" and "AM". Anything else gives Unknown.
            get
            {
                if (_appUserInfo == null || string.IsNullOrEmpty(_appUserInfo.MobileUserType))
                {
                    // The default parameter is read only when there is no stored type. A stored
                    // value of "Field Service" gives FieldService and ignores the parameter.
                    var defaultUserType = _appParams.GetDefaultMobileUserType();

                    if (string.IsNullOrEmpty(defaultUserType))
                    {
                        return UserType.Unknown;
                    }

                    // The match is exact, so "fs" gives Unknown.
                    if (defaultUserType == "FS")
                    {
                        return UserType.FieldService;
                    }
                    else if (defaultUserType == "AM")
                    {
                        return UserType.AssetManagement;
                    }
                }
                else
                {
                    // The comparison counts case. A stored "field service" gives Unknown and does
                    // not fall back to the parameter.
                    if (_appUserInfo.MobileUserType == "Field Service")
                    {
                        return UserType.FieldService;
                    }
                    else if (_appUserInfo.MobileUserType == "Asset Management")
                    {
                        return UserType.AssetManagement;
                    }
                }

                // This is reached when a non-empty value matches neither name.
                return UserType.Unknown;
            }
        }

        public string PersonId
        {
            get
            {
                return _appUserInfo != null ? _appUserInfo.PersonId : null;
            }
        }

        public string EmployeeNo
        {
            get
            {
                return _appUserInfo != null ? _appUserInfo.EmpNo : null;
            }
        }

        public string OrgCode
        {
            get
            {
                return _appUserInfo != null ? _appUserInfo.OrgCode : null;
            }
        }

        public bool AutoAuthSignExpenses
        {
            get
            {
                // The stored flags have to equal "TRUE" exactly, with case counting.
                return _appUserInfo != null ? _appUserInfo.AutoAuthSignExp == _TRUE : false;
            }
        }

        /// <summary>
        /// This uses the same exact "TRUE" rule as the expense flag above.
        /// </summary>
        public bool AutoAuthSignExternalExpenses
        {
            get
            {
                return _appUserInfo != null ? _appUserInfo.AutoAuthSignExt == _TRUE : false;
            }
        }

        public bool AutoAuthSign
        {
            get
            {
                return _appUserInfo != null ? _appUserInfo.AutoAuthSign == _TRUE : false;
            }
        }

        /// <summary>
        /// With no user row the result is false. Any non-empty value other than "true" in some
        /// casing, such as "yes", also gives false.
        /// </summary>
        public bool GpsTrackingEnabled
        {
            // An empty GPS setting counts as enabled, and here the case of "TRUE" is ignored.
            get { return _appUserInfo == null ? false : string.IsNullOrEmpty(_appUserInfo.GpsEnabled) || string.Equals(_appUserInfo.GpsEnabled, _TRUE, StringComparison.OrdinalIgnoreCase); }
        }

        public string MapKey
        {
            get
            {
                return _appUserInfo != null ? _appUserInfo.BingVrtmapKey : null;
            }
        }

        /// <summary>
        /// Get all SSI parameters that are handled directly by the AppUserInfo
        /// </summary>
        public IDictionary<string, object> GetIntegrationParameters()
        {
            // The values come from the cached row, not from a new database read. The keys are the
            // AppUserInfo property names listed by the meta model.
            if (_appUserInfo != null)
            {
                var table = _db.GetMetaModel().GetTable(typeof(AppUserInfo));

                var dict = new Dictionary<string, object>();
                foreach (var dataMember in table.DataMembers)
                {
                    // Assigning through the indexer means a repeated property name overwrites the
                    // earlier entry instead of throwing.
                    dict[dataMember.PropertyName] = dataMember.GetValue(_appUserInfo);
                }
                return dict;
            }

            // With no user row loaded, the caller gets a new empty dictionary, not null.
            return new Dictionary<string, object>();
        }
    }
}
