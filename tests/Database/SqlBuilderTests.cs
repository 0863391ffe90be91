/*
 * Checks the SQLite SQL builder against fresh test databases. One test builds select, insert,
 * update and delete statements from specs, compares the text and parameters produced, and runs
 * each against the work tables. The other calls the builder's custom date-time SQL functions on a
 * DateTime parameter and compares their results with .NET's own date arithmetic.
 */
using System;
using System.Linq;
using WelriVio.Database;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Database
{
    public class SqlBuilderTests
    {
        [Fact]
        public void StatementsAreWrittenInTheSQLiteDialectWithValuesAsParameters()
        {
            var db = DatabaseTestHost.CreateDatabase<WorkContext>();
            var builder = db.Factory.Builder;
            db.CommandA(cmd =>
            {
                var select = SqlSpec.CreateSelect(
                    new[] { ColumnSpec.CreateSelect("code", "w"), ColumnSpec.Create("priority", null, "p", EColumnFunction.Max) },
                    TableSpec.Create("work_item", "w"),
                    where: new IWhereElement[]
                    {
                        WhereElement.Create(EOperand.And, ColumnSpec.Create("state", typeof(string)), EComparisonMethod.Equals, "OPEN"),
                        WhereElement.CreateN(EOperand.Or, ColumnSpec.Create("code", typeof(string)), EComparisonMethod.NotEqual, new[] { "A", "B" }),
                    },
                    groupBy: new[] { ColumnSpec.Create("code", "w") },
                    orderBy: OrderBy.Create(new[] { ColumnSpec.Create("code", ESortOrder.Descending) }, 5, 10));
                var parameters = builder.BuildSql(cmd, select).ToArray();
                // The expected text shows how the specs turn into SQL: the first where element's
                // And is dropped and the second's Or joins it, NotEqual with a value list becomes
                // NOT IN, and OrderBy.Create's 5 and 10 become OFFSET 5 and LIMIT 10.
                Assert.Equal("SELECT \"w\".\"code\", MAX(\"priority\") AS \"p\" FROM \"work_item\" \"w\" WHERE \"state\" = @v0 OR \"code\" NOT IN (@v1, @v2)"
                    + " GROUP BY \"w\".\"code\" ORDER BY \"code\" DESC LIMIT 10 OFFSET 5", cmd.CommandText);
                // The parameters come out in the order their values appear in the statement, @v0
                // to @v2.
                Assert.Equal(new object[] { "OPEN", "A", "B" }, parameters.Select(x => x.Value).ToArray());
                using (var reader = cmd.ExecuteReader())
                    Assert.False(reader.Read());

                var insert = SqlSpec.CreateInsert("work_note", new IColumnUpdateSpec[]
                {
                    ColumnSpec.Create(ColumnSpec.Create("item_code", typeof(string), false), "X", 1),
                    ColumnSpec.Create(ColumnSpec.Create("text", typeof(string), false), null, 2),
                }, null, null);
                builder.BuildSql(cmd, insert);
                // Insert parameters are named by the index given to each column, 1 and 2, not by
                // their position.
                Assert.Equal("INSERT INTO \"work_note\" (\"item_code\", \"text\") VALUES (@p1, @p2)", cmd.CommandText);
                // Three runs give three rows whose text is null, which the update below matches.
                for (var i = 0; i < 3; i++)
                    cmd.ExecuteNonQuery();

                var update = SqlSpec.CreateUpdate("work_note", new IColumnUpdateSpec[] { ColumnSpec.Create("row_id", EColumnExpression.IncrementColumn, 10) },
                    new IWhereElement[] { WhereElement.Create(EOperand.And, ColumnSpec.Create("text", typeof(string)), EComparisonMethod.Equals, (string)null) });
                builder.BuildSql(cmd, update);
                // Comparing with null becomes IS NULL, and IncrementColumn adds the value to the
                // column's current value; all three rows match.
                Assert.Equal("UPDATE \"work_note\" SET \"row_id\" = \"row_id\" + 10 WHERE \"text\" IS NULL", cmd.CommandText);
                Assert.Equal(3, cmd.ExecuteNonQuery());

                builder.BuildSql(cmd, SqlSpec.CreateDelete("work_note", new[] { WhereElement.CreateInt(EOperand.And, "row_id", EComparisonMethod.GreaterThan, 10) }, 2));
                // The delete limit is built as a rowid subquery ordered by rowid with LIMIT 2,
                // because SQLite's default build has no LIMIT on DELETE; two of the three rows go.
                Assert.Equal("DELETE FROM \"work_note\" WHERE \"rowid\" IN (SELECT \"rowid\" FROM \"work_note\" WHERE \"row_id\" > 10"
                    + " ORDER BY \"rowid\" LIMIT 2)", cmd.CommandText);
                Assert.Equal(2, cmd.ExecuteNonQuery());
            });
        }

        [Fact]
        public void CustomDateTimeFunctionsWorkOnTicks()
        {
            var db = DatabaseTestHost.CreateDatabase<WorkContext>();
            var builder = db.Factory.Builder;
            var start = new DateTime(2024, 1, 31, 10, 30, 0);
            db.CommandA(cmd =>
            {
                // The parameter is bound as a DateTime; the functions below return ticks, which
                // the asserts compare with DateTime.Ticks.
                var parameter = cmd.CreateParameter("d", typeof(DateTime), 0);
                parameter.Value = start;
                cmd.Parameters.Add(parameter);

                Func<string, object> scalar = sql =>
                {
                    cmd.CommandText = "SELECT " + sql;
                    return cmd.ExecuteScalar();
                };
                // Adding a month to the last day of a 31-day month clamps to the last day of the
                // next month, as DateTime.AddMonths does.
                Assert.Equal(new DateTime(2024, 2, 29, 10, 30, 0).Ticks, scalar(builder.WeltadorDateTimeAddMonthsFunction + "(@d, 1)"));
                // Fractional days are kept, so 1.5 days adds 36 hours.
                Assert.Equal(start.AddHours(36).Ticks, scalar(builder.WeltadorDateTimeAddDaysFunction + "(@d, 1.5)"));
                Assert.Equal(start.AddYears(-1).Ticks, scalar(builder.WeltadorDateTimeAddYearsFunction + "(@d, -1)"));
                Assert.Equal(start.Date.Ticks, scalar(builder.WeltadorDateTimeDateFunction + "(@d)"));
                // The format function takes a .NET-style pattern and returns text.
                Assert.Equal("2024-01-31 10:30", scalar(builder.WeltadorDateTimeFormatFunction + "(@d, 'yyyy-MM-dd HH:mm')"));
                // A NULL date gives NULL rather than an error.
                Assert.Null(scalar(builder.WeltadorDateTimeAddDaysFunction + "(NULL, 1)"));
                // The now-date value is today's midnight in ticks, taken from the clock when the
                // query runs.
                Assert.Equal(DateTime.Today.Ticks, scalar(builder.WeltadorDateTimeNowDate));
            });
        }
    }
}
