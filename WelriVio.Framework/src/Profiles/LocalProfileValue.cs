/*
 * Stores one device-local setting, keyed by the composite primary key of Path and Name, with its
 * string value.
 */
using WelriVio.Data;

namespace WelriVio.Framework.Profiles
{
  [Table(System = true)]
  public class LocalProfileValue
  {
    [Column(MaxLength = 1000, PrimaryKey = true)]
    public string Path { get; set; }
    [Column(MaxLength = 200, PrimaryKey = true)]
    public string Name { get; set; }
    [Column]
    public string Value { get; set; }
  }
}
