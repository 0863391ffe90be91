/*
 * Checks that a column read through a reference is joined so that rows with no referenced row are
 * kept. The test stores one item and two notes, only one of which points at the item. It builds
 * metadata mapping WorkNote.ItemCode to WorkItem.Code, then selects a note column and a column
 * reached through the reference, and reads the rows with a data reader.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using WelriVio.AppData.Database;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Metadata;
using Weltador.Mobile.MWorkOrder.Tests.Database;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.AppData
{
    public class QueryScopeTests
    {
        [Fact]
        public void AColumnReadThroughAReferenceKeepsTheRowsWithoutOne()
        {
            var db = DatabaseTestHost.CreateDatabase<WorkContext>();
            var ctx = new WorkContext(db);
            ctx.WorkItems.InsertOnSubmit(new WorkItemRow { Code = "A1", Description = "Pump" });
            // The second note has no ItemCode, so it has no item to join to.
            ctx.WorkNotes.InsertAllOnSubmit(new[] { new WorkNoteRow { ItemCode = "A1", Text = "seal" }, new WorkNoteRow { Text = "general" } });
            ctx.SubmitChanges(false);
            const string client = "{\"name\":\"Work\",\"projection\":{\"name\":\"Work\",\"entities\":{" +
                "\"WorkNote\":{\"name\":\"WorkNote\",\"attributes\":{\"ItemCode\":{\"datatype\":\"Text\"},\"Text\":{\"datatype\":\"Text\"}}," +
                "\"references\":{\"Item\":{\"target\":\"WorkItem\",\"mapping\":{\"ItemCode\":\"Code\"}}}}," +
                "\"WorkItem\":{\"name\":\"WorkItem\",\"keys\":[\"Code\"],\"attributes\":{\"Code\":{\"datatype\":\"Text\"},\"Description\":{\"datatype\":\"Text\"}}}}}}";
            // Same envelope as a server answer: an empty app and one client, serialized into the
            // "value" string.
            var answer = new JObject { ["value"] = new JObject { ["app"] = new JObject(), ["clients"] = new JArray(JObject.Parse(client)) }.ToString() }.ToString();
            var metadata = ClientMetadata.CreateWithMetaModel(null, MetadataBlob.FromJson(answer), null);

            var scope = new QueryScope("Work", "WorkNote", metadata);
            scope.AddAlias("t0", metadata.GetTableForEntityName("WorkNote"));
            // "t0.Item.Description" goes through the Item reference. The scope records that as an
            // implicit join, which GetImplicitJoins hands to CreateSelect.
            var columns = new[] { scope.GetColumnSpec("t0.Text"), scope.GetColumnSpec("t0.Item.Description") };
            var select = SqlSpec.CreateSelect(columns, TableSpec.Create("work_note", "t0"), scope.GetImplicitJoins());

            var rows = new List<string>();
            db.CommandA(cmd =>
            {
                db.Factory.Builder.BuildSql(cmd, select);
                // A note without an item reads DBNull in column 1 and is appended with nothing
                // after the slash.
                using (var reader = cmd.ExecuteReader())
                    while (reader.Read())
                        rows.Add(reader.GetString(0) + "/" + (reader.IsDBNull(1) ? null : reader.GetString(1)));
            });
            // The rows are sorted because the select sets no order. "general/" shows the note
            // without an item was kept, which an inner join would have dropped.
            rows.Sort();
            Assert.Equal(new[] { "general/", "seal/Pump" }, rows);
        }
    }
}
