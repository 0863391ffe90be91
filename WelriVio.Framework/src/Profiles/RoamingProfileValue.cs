/*
 * Maps one row of the client_profile_value table, used by RoamingProfile. The unique index on
 * ProfileSection, ProfileEntry and Owner allows at most one base row and one user row per setting.
 */
using WelriVio.Data;

namespace WelriVio.Framework.Profiles
{
  [Table(Name="client_profile_value", System = true)]
  [Index(Name="ix_client_profile_value", Columns = "ProfileSection, ProfileEntry, Owner", Unique = true)]
  public class RoamingProfileValue : RowBase
  {
    [Column(MaxLength = 1000)]
    public string ProfileSection { get; set; }
    [Column(MaxLength = 200)]
    public string ProfileEntry { get; set; }
    [Column]
    public bool Owner { get; set; }

    /// <summary>
    /// String != compares content, so assigning equal text skips SetProperty. Otherwise the backing
    /// field and the property name are passed to SetProperty.
    /// </summary>
    private string _profileValue; [Column(Storage = "_profileValue", MaxLength = 4000)] public string ProfileValue { get { return _profileValue; } set { if (_profileValue != value) SetProperty<string>(ref _profileValue, value, "ProfileValue"); } }
    /// <summary>
    /// For a byte array, != compares references, so a new array with identical contents still goes
    /// through SetProperty.
    /// </summary>
    private byte[] _profileBinaryValue; [Column(Storage = "_profileBinaryValue", MaxLength = 4000)] public byte[] ProfileBinaryValue { get { return _profileBinaryValue; } set { if (_profileBinaryValue != value) SetProperty<byte[]>(ref _profileBinaryValue, value, "ProfileBinaryValue"); } }
    private string _binaryValueType; [Column(Storage = "_binaryValueType", MaxLength = 100)] public string BinaryValueType { get { return _binaryValueType; } set { if (_binaryValueType != value) SetProperty<string>(ref _binaryValueType, value, "BinaryValueType"); } }

  }
}
