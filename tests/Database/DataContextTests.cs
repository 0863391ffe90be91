using System;
using System.Collections.Generic;
using System.Linq;
using WelriVio.Data;
using WelriVio.Data.Transitions;
using WelriVio.Database;
using WelriVio.Utility;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Database
{
    public class DataContextTests
    {
        private static WorkItemRow Item(string code, int priority, WorkState state, DateTime? due, decimal? cost = null)
        {
            return new WorkItemRow { Code = code, Description = "Item " + code, Priority = priority, State = state, Due = due, Cost = cost };
        }

        [Fact]
        public void RowsSubmittedThroughTheContextAreReadBackWithLinq()
        {
            var db = DatabaseTestHost.CreateDatabase<WorkContext>();
            var due = new DateTime(2024, 7, 1, 8, 15, 0);
            var ctx = new WorkContext(db);
            ctx.WorkItems.InsertAllOnSubmit(new[]
            {
                Item("A1", 3, WorkState.Open, due, 12.5m),
                Item("B2", 1, WorkState.Started, null),
                Item("C3", 2, WorkState.Done, new DateTime(2024, 1, 2)),
            });
            ctx.WorkNotes.InsertOnSubmit(new WorkNoteRow { ItemCode = "C3", Text = "checked" });
            ctx.SubmitChanges(false);

            ctx = new WorkContext(db);
            Assert.Equal(3, ctx.WorkItems.Count());
            Assert.Equal(new[] { "B2", "C3", "A1" }, ctx.WorkItems.OrderBy(x => x.Priority).Select(x => x.Code).ToArray());
            Assert.Equal("C3", ctx.WorkItems.Where(x => x.State == WorkState.Done).First().Code);
            Assert.Equal(1, ctx.WorkItems.Count(x => x.Due > new DateTime(2024, 6, 1)));
            Assert.True(ctx.WorkItems.Any(x => x.Due == null));
            Assert.Equal(new[] { "B2" }, ctx.WorkItems.OrderByDescending(x => x.Code).Skip(1).Take(1).Select(x => x.Code).ToArray());
            Assert.Equal("checked", ctx.WorkItems.Join(ctx.WorkNotes, i => i.Code, n => n.ItemCode, (i, n) => n.Text).Single());
            Assert.Equal("C3", ctx.WorkItems.Where(i => ctx.WorkNotes.Any(n => n.ItemCode == i.Code)).Select(i => i.Code).Single());
            Assert.Equal(new[] { "C3" }, ctx.WorkItems.WhereSearch("item c", x => x.Description, x => x.ArraySourceName).Select(x => x.Code).ToArray());
            var a1 = ctx.WorkItems.Single(x => x.Code == "A1");
            Assert.True(a1.RowId > 0);
            Assert.Equal(due, a1.Due);
            Assert.Equal(12.5m, a1.Cost);
            Assert.Equal(WorkState.Open, a1.State);

            ctx.WorkItems.Attach(a1);
            a1.Priority = 0;
            ctx.WorkItems.DeleteOnSubmit(ctx.WorkItems.Single(x => x.Code == "B2"));
            ctx.SubmitChanges(false);

            ctx = new WorkContext(db);
            Assert.Equal(new[] { "A1", "C3" }, ctx.WorkItems.OrderBy(x => x.Priority).Select(x => x.Code).ToArray());
            Assert.Equal("Item A1", ctx.WorkItems.First(x => x.Code == "A1").Description);
        }

        [Fact]
        public void SubmitWithTransitionQueuesEachChangeForTheServer()
        {
            var db = DatabaseTestHost.CreateDatabase<WorkContext>();
            var ctx = new WorkContext(db);
            var item = Item("A1", 3, WorkState.Open, null);
            ctx.WorkItems.InsertOnSubmit(item);
            ctx.SubmitChanges(true);

            ctx = new WorkContext(db);
            item = ctx.WorkItems.Single();
            ctx.WorkItems.Attach(item);
            item.Description = "changed";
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
            Assert.Equal(new[] { "code", "description" }, fields[rows[1].RowId].Select(x => x.FieldName).OrderBy(x => x).ToArray());
            Assert.Equal("changed", BinarySerializerHelper.ByteArrayToObject(fields[rows[1].RowId].Single(x => x.FieldName == "description").NewValue));
            Assert.Equal("code", fields[rows[2].RowId].Single().FieldName);
        }

        [Fact]
        public void AConstraintViolationFailsTheWholeSubmitWithTheDatabaseException()
        {
            var db = DatabaseTestHost.CreateDatabase<WorkContext>();
            var ctx = new WorkContext(db);
            ctx.WorkItems.InsertOnSubmit(Item("A1", 1, WorkState.Open, null));
            ctx.WorkItems.InsertOnSubmit(new WorkItemRow { Code = "B2" });

            var ex = Assert.ThrowsAny<DbException>(() => ctx.SubmitChanges(false));
            Assert.Equal(DbExceptionType.Mandatory, ex.ExceptionType);
            Assert.Empty(new WorkContext(db).WorkItems);
        }
    }
}
