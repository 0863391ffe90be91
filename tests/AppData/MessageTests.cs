/*
 * Tests the messages exchanged with the server without any server involved. It covers how an
 * outgoing row message is serialized into its JSON envelope, how incoming data is decoded from
 * plain JSON or from base64 gzip, how an incoming insert is executed against a fresh test
 * database, and how a message resource builds its name. Each test builds its message directly,
 * through the Out helper or MessageIn.Create. It then reads the result back with JObject or
 * through the data context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using WelriVio.AppData.Messages;
using WelriVio.AppData.Model;
using WelriVio.Comm.TouchApps;
using WelriVio.Data;
using Weltador.Mobile.MWorkOrder.Tests.Database;
using MessageType = WelriVio.Data.Sync.MessageType;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.AppData
{
    public class MessageTests
    {
        /// <summary>
        /// Builds an outgoing message with a fixed client message id of 12 and a fixed projection,
        /// wrapping the given columns as the single row of the named table. Tests vary only the
        /// type, table and columns.
        /// </summary>
        private static MessageOut Out(MessageType type, string tableName, Dictionary<string, object> columns) => new MessageOut
        {
            ClientMessageId = 12,
            MessageType = type,
            Projection = "MobileWorkOrders",
            Data = new MessageTableData { TableName = tableName, RowData = new MessageRowData { ColumnData = columns } }
        };

        [Fact]
        public void AnOutgoingRowIsSentWithItsServerColumnsAndWithoutItsState()
        {
            var message = Out(MessageType.UPDATE, "mobile_work_order", new Dictionary<string, object>
            {
                ["wo_no"] = 1001L,
                ["description"] = "Pump",
                ["planned_start"] = new DateTime(2024, 5, 6, 7, 8, 9),
                ["objstate"] = "Released"
            });

            // Serialize(false, 7) gives the single-message form. The asserts show it carries
            // device id 7, carries client id 12 as MessageId, and names the operation in lower
            // case but no entity.
            var json = JObject.Parse(message.Serialize(false, 7));

            Assert.Equal(7, (int)json["DeviceId"]);
            Assert.Equal(12, (long)json["MessageId"]);
            Assert.Equal("update", (string)json["CrudOperation"]);
            Assert.Null(json["Entity"]);
            // Data keeps only the three server columns, in the order they were given. The objstate
            // column is dropped from Data but stays readable through message.ObjState. The
            // DateTime 2024-05-06 07:08:09 is written as "2024-05-06-07.08.09".
            Assert.Equal("{\"wo_no\":1001,\"description\":\"Pump\",\"planned_start\":\"2024-05-06-07.08.09\"}", json["Data"].ToString(Newtonsoft.Json.Formatting.None));
            Assert.Equal("Released", message.ObjState);
        }

        [Fact]
        public void BatchMessagesNameTheEntityOrTheAction()
        {
            // Serialize(true, ...) is the batch form: DeviceId is left out and the table name
            // mobile_work_order is named as the entity MobileWorkOrder.
            var insert = JObject.Parse(Out(MessageType.INSERT, "mobile_work_order", new Dictionary<string, object> { ["wo_no"] = 1L }).Serialize(true, 7));
            // For a bound action the table name carries the action after a dot. It is split into
            // Entity MobileWorkOrder and Action Release, and no CrudOperation is written.
            var bound = JObject.Parse(Out(MessageType.BOUND_ACTION, "mobile_work_order.Release", new Dictionary<string, object> { ["WoNo"] = 1L }).Serialize(true, 7));

            Assert.Null(insert["DeviceId"]);
            Assert.Equal("MobileWorkOrder", (string)insert["Entity"]);
            Assert.Equal("MobileWorkOrder", (string)bound["Entity"]);
            Assert.Equal("Release", (string)bound["Action"]);
            Assert.Null(bound["CrudOperation"]);
            Assert.Equal(1, (int)bound["Data"]["WoNo"]);
        }

        [Fact]
        public void IncomingDataIsReadAsJsonOrAsBase64Gzip()
        {
            const string json = "{\"InitializationEnded\":\"Project not found\"}";
            // Both messages hold the same JSON, one as plain text and one passed through Gzip, so
            // the two encodings must yield the same error text.
            var plain = (InitMessageIn)MessageIn.Create(MessageType.INITFAILED);
            plain.MessageData = json;
            var packed = (InitMessageIn)MessageIn.Create(MessageType.INITFAILED);
            packed.MessageData = Gzip(json);

            Assert.Equal("Project not found", plain.GetInitializationError());
            Assert.Equal("Project not found", packed.GetInitializationError());
            // A message whose data was never set gives a null error rather than throwing.
            Assert.Null(((InitMessageIn)MessageIn.Create(MessageType.INITENDED)).GetInitializationError());
        }

        [Fact]
        public void AnIncomingInsertIsStoredAndAcknowledged()
        {
            // A new test database is created here, so the two parameter rows and the single
            // receipt asserted below are the only ones present.
            var ctx = new FwDataContext(DatabaseTestHost.CreateDatabase<FwDataContext>());
            var message = MessageIn.Create(MessageType.INSERT);
            message.ServerMessageId = 41;
            // The payload is gzipped and holds rows under "sync", keyed by entity name. The second
            // row has no value_type and is still stored.
            message.MessageData = Gzip("{\"sync\":{\"Fnd$MobileClientParam\":[" +
                "{\"parameter\":\"LOCATION_ENABLED\",\"value\":\"TRUE\",\"value_type\":\"BOOLEAN\"},{\"parameter\":\"GPS_INTERVAL\",\"value\":\"5\"}]}}");
            var changes = new DataChangeSet();

            // After Execute, both parameter rows are stored and one receipt carries server message
            // id 41. The change set also reports MobileClientParam as changed.
            message.Execute(ctx, null, null, changes, false);

            Assert.Equal("TRUE", ctx.AppParameters.ToArray().Single(x => x.Parameter == "LOCATION_ENABLED").Value);
            Assert.Equal(2, ctx.AppParameters.ToArray().Length);
            Assert.Equal(41, ctx.MessageInReceipts.ToArray().Single().MessageId);
            Assert.True(changes.HasChanges<MobileClientParam>());
        }

        [Fact]
        public void AMessageResourceNamesTheSameKeyEachTimeItIsRead()
        {
            // ResourceName is read twice to show that reading it leaves the result unchanged. The
            // key "woNo=1001^" appears as "(WoNo=1001)", with the first letter raised and the
            // trailing ^ gone.
            var resource = new MessageInResource { ProjectionName = "MobileWorkOrders", EntitySetName = "WorkOrders", PrimaryKeyString = "woNo=1001^", ActionName = "Release" };

            Assert.Equal("MobileWorkOrders.svc\\WorkOrders(WoNo=1001)/Release", resource.ResourceName);
            Assert.Equal("MobileWorkOrders.svc\\WorkOrders(WoNo=1001)/Release", resource.ResourceName);
        }

        /// <summary>
        /// Compresses UTF-8 text with gzip and returns it base64 encoded, the packed form incoming
        /// MessageData can take.
        /// </summary>
        private static string Gzip(string text)
        {
            using (var output = new MemoryStream())
            {
                // The GZipStream must be disposed before output.ToArray so that the compressed
                // data and the gzip footer are written out. Reading the stream earlier would give
                // incomplete data.
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    var bytes = Encoding.UTF8.GetBytes(text);
                    gzip.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }
    }
}
