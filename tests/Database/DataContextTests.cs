using System.Collections.Generic;
using System.Linq;
using WelriVio.Data;
using WelriVio.Data.Transitions;
using WelriVio.Database;
using WelriVio.Utility;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Database
{
    /// <summary>WelriVio.Data's own rules over a SQLite database: the search, the transition queue, a refused submit.</summary>
    public class DataContextTests
    {
        /// <summary>
        /// Description defaults to a value because the column is Mandatory. Priority is set so an
        /// insert has a priority field to record.
        /// </summary>
        private static WorkItemRow Item(string code, string description = "Item") =>
            new WorkItemRow { Code = code, Description = description, Priority = 3 };

        [Fact]
        public void ASearchKeepsTheRowsWithEveryTermInOneOfItsProperties()
        {
            var db = DatabaseTestHost.CreateDatabase<WorkContext>();
            var ctx = new WorkContext(db);
            ctx.WorkItems.InsertAllOnSubmit(new[] { Item("A1", "Pump seal"), Item("B2", "Valve seal"), Item("C3", "Pump motor") });
            ctx.SubmitChanges(false);

            // A fresh context reads from the database. Every term must match some property: "seal"
            // matches A1 and B2, "A1" matches only A1's code, so only A1 is found.
            var found = new WorkContext(db).WorkItems.WhereSearch("seal A1", x => x.Description, x => x.Code).Select(x => x.Code).ToArray();

            Assert.Equal(new[] { "A1" }, found);
        }

        [Fact]
        public void SubmitWithTransitionQueuesEachChangeForTheServer()
        {
            var db = DatabaseTestHost.CreateDatabase<WorkContext>();
            var ctx = new WorkContext(db);
            var item = Item("A1");
            ctx.WorkItems.InsertOnSubmit(item);
            // Passing true makes this submit queue the transition rows that the checks below read.
            ctx.SubmitChanges(true);

            ctx = new WorkContext(db);
            item = ctx.WorkItems.Single();
            // The row is loaded in a new context and attached, so the change below is recorded as
            // an update.
            ctx.WorkItems.Attach(item);
            item.Description = "changed";
            // A perform queued in the same submit shares the update's transition, so the two
            // submits give two transitions.
            ctx.PerformOnSubmit("CloseWorkItem", new Dictionary<string, object> { { "code", "A1" } });
            ctx.SubmitChanges(true);

            ctx = new WorkContext(db);
            var rows = ctx.TransitionRows.OrderBy(x => x.RowId).ToArray();
            Assert.Equal(new[] { OperationType.Insert, OperationType.Update, OperationType.Perform }, rows.Select(x => x.Operation).ToArray());
            Assert.Equal(new[] { "work_item", "work_item", "CloseWorkItem" }, rows.Select(x => x.TableName).ToArray());
            Assert.All(rows, x => Assert.Equal(SyncState.Unsent, x.SyncState));
            Assert.Equal(2, ctx.Transitions.Count());
            Assert.Equal(rows[1].TransitionId, rows[2].TransitionId);
            Assert.Equal(item.RowId, rows[0].ModifiedRowId);

            var fields = ctx.TransitionChanges.ToArray().ToLookup(x => x.TransitionRowId);
            Assert.Equal("A1", BinarySerializerHelper.ByteArrayToObject(fields[rows[0].RowId].Single(x => x.FieldName == "code").NewValue));
            Assert.Contains(fields[rows[0].RowId], x => x.FieldName == "priority");
            // Code is recorded although unchanged; it is the ServerPrimaryKey column.
            Assert.Equal(new[] { "code", "description" }, fields[rows[1].RowId].Select(x => x.FieldName).OrderBy(x => x).ToArray());
            Assert.Equal("changed", BinarySerializerHelper.ByteArrayToObject(fields[rows[1].RowId].Single(x => x.FieldName == "description").NewValue));
            Assert.Equal("code", fields[rows[2].RowId].Single().FieldName);
        }

        [Fact]
        public void AConstraintViolationFailsTheWholeSubmitWithTheDatabaseException()
        {
            var db = DatabaseTestHost.CreateDatabase<WorkContext>();
            var ctx = new WorkContext(db);
            ctx.WorkItems.InsertOnSubmit(Item("A1"));
            // B2 has no Description, which is Mandatory, so the whole submit fails and A1 is not
            // stored either.
            ctx.WorkItems.InsertOnSubmit(new WorkItemRow { Code = "B2" });

            var ex = Assert.ThrowsAny<DbException>(() => ctx.SubmitChanges(false));
            Assert.Equal(DbExceptionType.Mandatory, ex.ExceptionType);
            Assert.Empty(new WorkContext(db).WorkItems);
        }
    }
}
