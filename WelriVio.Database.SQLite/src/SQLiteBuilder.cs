/*
 * Adapts the shared SQL builder to SQLite's dialect. Names are wrapped in double quotes, strings
 * are joined with ||, NULL defaults use IFNULL, LIMIT and OFFSET go at the end of the statement,
 * and drops use IF EXISTS. Identities come from last_insert_rowid, and dates are handled as .NET
 * tick integers. One shared instance is exposed through Instance. Column definitions map value
 * types to SQLite storage types. A DELETE with a top count is rewritten as a delete of the rows
 * whose rowid appears in a limited subquery.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;

using WelriVio.Utility;
using TypeCode = WelriVio.Utility.TypeCode;

namespace WelriVio.Database.SQLite
{

internal class SQLiteBuilder : SqlBuilder
{
    /// <summary>
    /// Implicit row identifier that HandleDeleteTop's subquery both selects and sorts by.
    /// </summary>
    private const string RowIdName = "rowid";

    internal static SqlBuilder Instance
    {
        get { return g_instance; }
    }

    protected SQLiteBuilder()
    {
    }

    public override string DecorateName(string name)
    {
        // Wraps the name in double quotes, so Order is written as "Order".
        return "\"" + name + "\"";
    }

    public override string DecorateTableName(string name)
    {
        return DecorateName(name);
    }

    public override string ZeroIfNullFunctionProlog
    {
        get { return "IFNULL("; }
    }

    public override string EmptyColumnName
    {
        get { return "0"; }
    }

    public override string ConcatOperator
    {
        get { return "||"; }
    }

    public override bool SupportsXor
    {
        get { return false; }
    }

    public override LimitPosition LimitPlacement
    {
        get { return LimitPosition.Epilog; }
    }

    public override string LimitProlog
    {
        get { return " LIMIT "; }
    }

    public override string LimitEpilog
    {
        get { return string.Empty; }
    }

    public override string OffsetProlog
    {
        get { return " OFFSET "; }
    }

    public override string OffsetEpilog
    {
        get { return string.Empty; }
    }

    public override string WeltadorDateTimeAddYearsFunction
    {
        get { return "weltador_datetime_add_years"; }
    }
    public override string WeltadorDateTimeAddMonthsFunction
    {
        get { return "weltador_datetime_add_months"; }
    }
    public override string WeltadorDateTimeAddDaysFunction
    {
        get { return "weltador_datetime_add_days"; }
    }
    public override string WeltadorDateTimeAddHoursFunction
    {
        get { return "weltador_datetime_add_hours"; }
    }
    public override string WeltadorDateTimeAddMinutesFunction
    {
        get { return "weltador_datetime_add_minutes"; }
    }
    public override string WeltadorDateTimeAddSecondsFunction
    {
        get { return "weltador_datetime_add_seconds"; }
    }
    public override string WeltadorDateTimeDateFunction
    {
        get { return "weltador_datetime_date"; }
    }
    public override string WeltadorDateTimeTimeFunction
    {
        get { return "weltador_datetime_time"; }
    }
    public override string WeltadorDateTimeFormatFunction
    {
        get { return "weltador_datetime_format"; }
    }

    public override string WeltadorDateTimeNow
    {
        get
        {
            // Turns local Unix seconds into .NET ticks. The constant is the tick count of the Unix
            // epoch, and each second adds 10000000 ticks, so one second past the epoch gives
            // 621355968010000000. DateTime parameters are bound as ticks in the same way.
            return "(CAST((621355968000000000 + (strftime('%s','now', 'localtime') * 10000000))" +
                " AS INTEGER))";
        }
    }

    /// <summary>
    /// Same tick conversion as WeltadorDateTimeNow, truncated to local midnight.
    /// </summary>
    public override string WeltadorDateTimeNowDate
    {
        get
        {
            return "(CAST((621355968000000000 +" +
                " (strftime('%s','now', 'localtime', 'start of day') * 10000000)) AS INTEGER))";
        }
    }
    protected override string PragmaTableInfo
    {
        // The trailing space lets the table name be appended directly.
        get { return "PRAGMA table_info "; }
    }

    /// <summary>
    /// The spec is ignored, because SQLite reports the last inserted rowid for the whole
    /// connection.
    /// </summary>
    public override string ScopeIdentityCommand(IInsertBase spec)
    {
        return "SELECT last_insert_rowid()";
    }

    protected override string StatementTerminator
    {
        get { return string.Empty; }
    }

    public override string ScopeIdentityFuncName
    {
        get { return "last_insert_rowid()"; }
    }
    public override string RowsAffectedFuncName
    {
        get { return "last_rows_affected()"; }
    }

    /// <summary>
    /// When Top is positive, this writes DELETE FROM the table WHERE rowid IN (a select of rowid
    /// from the same table, filtered by the original where clause, ordered by rowid and limited to
    /// Top). For Top 5 at most five rows go, lowest rowids first. It returns true only when it has
    /// written that statement. For a null spec or a Top of zero or less it writes nothing and
    /// returns false.
    /// </summary>
    public override bool HandleDeleteTop(IDeleteSpec spec, StringBuilder sb, IStatementInfo info)
    {
        var result = false;
        if ((spec != null) && (spec.Top > 0))
        {
            var newDelSpec = SqlSpec.CreateDelete(spec.TableName,
                    new IWhereElement[] { WhereElement.CreateNNested(EOperand.None, RowIdName, EComparisonMethod.In,
                        SqlSpec.CreateSelect(RowIdSelectColumn,
                            TableSpec.Create(spec.TableName), null, spec.Where, null,
                            OrderBy.Create(RowIdSortColumn, 0, spec.Top))) });
            if (newDelSpec != null)
            {
                newDelSpec.WriteSql(sb, info, this, SqlWriteMode.Statement);
                result = true;
            }
        }
        return result;
    }

    protected override string DropTableClause
    {
        get { return "DROP TABLE IF EXISTS "; }
    }

    protected override string DropViewClause
    {
        get { return "DROP VIEW IF EXISTS "; }
    }

    /// <summary>
    /// Shared, read-only column lists that HandleDeleteTop reuses on each call.
    /// </summary>
    private static readonly IEnumerable<ISelectColumnSpec> RowIdSelectColumn =
        new ISelectColumnSpec[] { ColumnSpec.CreateSelect(RowIdName) };

    private static readonly IEnumerable<ISortColumnSpec> RowIdSortColumn =
        new ISortColumnSpec[] { ColumnSpec.Create(RowIdName, ESortOrder.NotSpecified) };

    /// <summary>
    /// The base method writes first, and then the SQLite type is appended. An auto-increment member
    /// becomes INTEGER PRIMARY KEY AUTOINCREMENT and never gets NOT NULL. It is also kept out of
    /// the table-level key clause. For other members a nullable type is unwrapped first, so int?
    /// maps to INTEGER. Booleans and DateTime are stored as INTEGER, matching the 1/0 and tick
    /// binding in SQLiteCommand. Decimal is stored as DOUBLE. Any type not listed throws
    /// NotSupportedException.
    /// </summary>
    protected override void WriteColumnDefinition(StringBuilder sb, IMetaDataMember member)
    {
        base.WriteColumnDefinition(sb, member);
        if ((sb != null) && (member != null))
        {
            if (member.AutoIncrement)
            {
                sb.Append(" INTEGER PRIMARY KEY AUTOINCREMENT");
            }
            else
            {
                switch (TypeHelper.ValidateDbType(TypeHelper.GetNonNullableType(member.ColumnType)))
                {
                case TypeCode.Boolean:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.DateTime:
                    sb.Append(" INTEGER");
                    break;
                case TypeCode.ByteArray:
                    sb.Append(" BLOB");
                    break;
                case TypeCode.Double:
                case TypeCode.Decimal:
                    sb.Append(" DOUBLE");
                    break;
                case TypeCode.String:
                case TypeCode.Guid:
                case TypeCode.XmlDocument:
                case TypeCode.Enumeration:
                    sb.Append(" TEXT");
                    break;
                default:
                    throw new NotSupportedException(member.ColumnType.FullName + " not supported");
                }

                if (member.Mandatory)
                {
                    sb.Append(" NOT NULL");
                }
            }
        }
    }

    /// <summary>
    /// A PRIMARY KEY clause is added only when the key is composite or is a single column that is
    /// not auto-increment. A single auto-increment key already declared itself inline. A table with
    /// no key columns gets nothing. For key columns A and B, the clause lists both inside PRIMARY
    /// KEY(...).
    /// </summary>
    protected override void WriteTableConstraints(StringBuilder sb, IMetaTable table)
    {
        if ((sb != null) && (table != null))
        {
            var pk = table.PrimaryKey.ToArray();
            if ((pk.Length > 1) || ((pk.Length != 0) && (!pk[0].AutoIncrement)))
            {
                sb.Append(",\r\n    PRIMARY KEY(");
                this.WriteCommaSeparatedList(sb, null, SqlWriteMode.Normal, pk);
                sb.Append(")");
            }
        }
    }

    /// <summary>
    /// Created once in the type's static initialization. The constructor is protected, so this is
    /// the instance that Instance returns.
    /// </summary>
    private static SqlBuilder g_instance = new SQLiteBuilder();
}

}
