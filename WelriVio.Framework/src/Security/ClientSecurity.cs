/*
 * Maps one row of the mobile_client_security table, recording whether an activity is granted, with
 * a unique index on Activity.
 */
using System;
using WelriVio.Data;

namespace WelriVio.Framework.Security
{
  [Table(Name = "mobile_client_security", System = true)]
  [Index(Name = "ix_mobile_client_security", Columns = "Activity", Unique = true)]
  public class ClientSecurity : RowBase
  {
    [Column(MaxLength = 200)]
    public string Activity { get; set; }
    [Column]
    public Boolean Granted { get; set; }
    [Column]
    public string AppName { get; set; }
    [Column]
    public string AppVersion { get; set; }
  }
}
