/*
 * Maps one row of the mobile_application_param table, which holds a named parameter value tagged
 * with its application name and version, value type, domain and category. The unique index allows
 * one row per Parameter name.
 */
using System;
using WelriVio.Data;

namespace WelriVio.Framework.Parameters
{
  [Table(Name = "mobile_application_param", System = true)]
  [Index(Name = "ix_mobile_application_param", Columns = "Parameter", Unique = true)]
  public class AppParameter : RowBase
  {
    [Column(MaxLength = 100)]
    public string Parameter { get; set; }
    /// <summary>
    /// Stored in the parameter_desc column, not in a column named after the property.
    /// </summary>
    [Column(Name = "parameter_desc", MaxLength = 200)]
    public string Description { get; set; }
    [Column(MaxLength = 200)]
    public string Value { get; set; }
    [Column]
    public string AppName { get; set; }
    [Column]
    public string AppVersion { get; set; }
    [Column]
    public string ValueType { get; set; }

    [Column]
    public string Domain { get; set; }
    [Column]
    public string DomainDesc { get; set; }
    [Column]
    public string Category { get; set; }
  }
}
