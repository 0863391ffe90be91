/*
 * Exercises the sync service, its comms provider and the online data handler against a local
 * loopback HTTP server that answers requests with queued replies in order and records each
 * request. Each sync test queues replies, builds a SyncService over a test data handler, turns
 * sync on, waits for the sync run to end through SyncEventLog, then checks the stored rows and the
 * recorded requests. The error tests call the comms provider directly and read its broken state.
 * The query tests build an EntityQuery from inline metadata and read back the path and query the
 * handler sent.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Weltador.Cloud.Client;
using Weltador.Cloud.Client.Exceptions;
using Weltador.Mobile.MWorkOrder.Tests.Bottom;
using WelriVio.AppData;
using WelriVio.Data;
using WelriVio.Data.Sync;
using WelriVio.Metadata;
using WelriVio.Services.Comm.TouchApps;
using WelriVio.Services.Sync;
using WelriVio.Utility;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Services
{
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel with each other.
    /// </summary>
    [Collection("Sync")]
    public class SyncTests
    {
        public SyncTests()
        {
            // xUnit builds a new instance for every test, so this runs before each one.
            TestPlatform.Ensure();
        }

        [Fact]
        public async Task FirstSync_FillsTheTables_AcknowledgesEachMessage_AndEndsTheProcess()
        {
            using (var server = new LoopbackServer())
            {
                // Answers the first request, which is checked below to be SynchronizeNow.
                server.Enqueue(200, "{\"value\":true}");
                // The message batch with ids 1 to 4: INITSTARTED, INITDATA, an INSERT carrying two
                // sync_test_item rows, and INITENDED.
                server.Enqueue(200, "[" + Message(1, "INITSTARTED") + "," + Message(2, "INITDATA") + "," +
                    Message(3, "INSERT", data: "{\"sync_test_item\":[{\"code\":\"A1\",\"description\":\"Pump\"},{\"code\":\"A2\",\"description\":\"Valve\"}]}") + "," +
                    Message(4, "INITENDED") + "]");
                // The third request is the one that acknowledges ids 1 to 4 (checked below); the
                // empty array answers it with no further messages.
                server.Enqueue(200, "[]");
                var handler = new SyncTestDataHandler();
                var service = new SyncService(SyncTestHost.Logger, handler, new SyncCommsProvider(new SyncTestComms(server.BaseUrl), SyncTestHost.Logger));
                var log = new SyncEventLog(service);
                // A handler with no stored status makes a new service report that it is still
                // initializing.
                Assert.True(service.IsInitializing);

                // Turning sync on starts a run; WaitForSyncEnd completes once that run has ended.
                service.IsSyncEnabled = true;
                await log.WaitForSyncEnd();

                Assert.False(service.IsInitializing);
                Assert.Equal(InitializeStatus.Initialized, handler.GetInitializeStatus());
                // Sorted so the check does not depend on the order the rows were stored.
                Assert.Equal(new[] { "A1", "A2" }, handler.CreateContext().Items.ToArray().Select(x => x.Code).OrderBy(x => x));
                var events = log.Events;
                Assert.Contains(SyncEventType.Succeeded, events);
                Assert.True(Array.IndexOf(events, SyncEventType.Initialized) >= 0);
                // Initialized must be raised before SyncProcessEnded, not just somewhere in the
                // log.
                Assert.True(Array.IndexOf(events, SyncEventType.Initialized) < Array.IndexOf(events, SyncEventType.SyncProcessEnded));
                Assert.EndsWith("MobileClientRuntime.svc/SynchronizeNow", server.Requests[0].PathAndQuery);
                // The acknowledgement body lists every message id received, in order.
                Assert.Equal(new long[] { 1, 2, 3, 4 }, JObject.Parse(server.Requests[2].Body)["ReceivedMessageIds"].Select(x => (long)x));
                // No receipts are left pending once the messages have been acknowledged.
                Assert.Empty(handler.GetMessageInReceipts());
                service.Dispose();
            }
        }

        [Fact]
        public async Task ServerKeysForARowNumberedOnTheDevice_AreKeptInTheClientKeysMap()
        {
            using (var server = new LoopbackServer())
            {
                var handler = new SyncTestDataHandler();
                // The store starts out initialized, so unlike the first test no SynchronizeNow
                // reply is queued; only the message batch and an empty reply.
                handler.UpdateInitializeStatus(InitializeStatus.Initialized);
                // Maps the device-numbered key -1 of sync_test_item to the server key 7.
                server.Enqueue(200, "[" + Message(5, "PRIMARY_KEY_UPDATE", data: "{\"client_keys_map\":{\"table_name\":\"sync_test_item\",\"client_keys\":\"-1\",\"server_keys\":\"7\"}}") + "]");
                server.Enqueue(200, "[]");
                var service = new SyncService(SyncTestHost.Logger, handler, new SyncCommsProvider(new SyncTestComms(server.BaseUrl), SyncTestHost.Logger));
                var log = new SyncEventLog(service);

                service.IsSyncEnabled = true;
                await log.WaitForSyncEnd();

                // Single also asserts that exactly one map entry was stored.
                var map = handler.CreateContext().ClientKeysMap.ToArray().Single();
                Assert.Equal(("sync_test_item", "-1", "7"), (map.TableName, map.ClientKeys, map.ServerKeys));
                service.Dispose();
            }
        }

        [Fact]
        public async Task EnumerationValuesOfOneLogicalUnit_AreEachKept()
        {
            using (var server = new LoopbackServer())
            {
                var handler = new SyncTestDataHandler();
                handler.UpdateInitializeStatus(InitializeStatus.Initialized);
                // Two rows share the lu WorkPriority but differ in db_value; both must be kept
                // rather than one replacing the other.
                server.Enqueue(200, "[" + Message(6, "INSERT", data: "{\"app_enumeration_values\":[{\"lu\":\"WorkPriority\",\"db_value\":\"HIGH\",\"client_value\":\"High\"}," +
                    "{\"lu\":\"WorkPriority\",\"db_value\":\"LOW\",\"client_value\":\"Low\"}]}") + "]");
                server.Enqueue(200, "[]");
                var service = new SyncService(SyncTestHost.Logger, handler, new SyncCommsProvider(new SyncTestComms(server.BaseUrl), SyncTestHost.Logger));
                var log = new SyncEventLog(service);

                service.IsSyncEnabled = true;
                await log.WaitForSyncEnd();

                Assert.Equal(new[] { "High", "Low" }, handler.CreateContext().CustomEnumerations.ToArray().Select(x => x.ClientValue).OrderBy(x => x));
                service.Dispose();
            }
        }

        /// <summary>
        /// Each row gives the HTTP status, the app error code sent in the header (null for none),
        /// the expected broken reason and whether the device id survives. A disabled app keeps its
        /// device id, a non-activated one loses it.
        /// </summary>
        [Theory]
        [InlineData(400, "MOBILE_DEVICE_APP_DISABLED", BrokenReason.RequiresInitialization, true)]
        [InlineData(400, "DEVICE_APP_NOT_ACTIVATED", BrokenReason.RequiresActivation, false)]
        [InlineData(401, null, BrokenReason.InvalidCredentials, true)]
        public async Task ServerErrors_BreakTheConnection_ForTheirReason(int status, string code, BrokenReason reason, bool keepsDevice)
        {
            using (var server = new LoopbackServer())
            {
                // With no code, only the bare status is returned, as for the 401 case.
                if (code == null)
                    server.Enqueue(status);
                else
                    server.Enqueue(status, "", (WELTADORCloudHttpHeaderFields.AppErrorHeader, code + ": refused"));
                var comms = new SyncTestComms(server.BaseUrl);
                var provider = new SyncCommsProvider(comms, SyncTestHost.Logger);

                // Any of these replies must surface as a CloudException from the provider.
                await Assert.ThrowsAsync<CloudException>(() => provider.GetMessages(new long[0]));

                Assert.True(comms.IsBroken);
                Assert.Equal(reason, comms.BrokenCause.Reason);
                Assert.Equal(keepsDevice, comms.Account.DeviceId.HasValue);
                // Once broken, the provider reports itself unavailable.
                Assert.False(await provider.IsAvailable());
            }
        }

        [Fact]
        public async Task AnOnlineQueryOnAnArray_SendsItsWhereFilter()
        {
            // Operations of work order 1001, narrowed to operation 20.
            var query = OperationsOf(1001L);
            query.AddFilter("OpNo", 20L);

            var sent = await SentQuery(query);

            // The parent key becomes a path segment and the array name a navigation after it.
            Assert.Contains("WorkOrders(WoNo=1001)/Operations?", sent);
            // The pattern accepts any attribute name so that only the operator and value are
            // checked.
            Assert.Matches(@"\$filter=\w+ eq 20&", sent);
        }

        [Fact]
        public async Task AnOnlineQuery_WritesNumbersAndTimesTheSameWhateverTheCulture()
        {
            var query = OperationsOf(1001L);
            query.AddFilter("Hours", 2.5);
            query.AddFilter("PlannedStart", new DateTime(2024, 3, 1, 8, 5, 0));
            var culture = CultureInfo.CurrentCulture;
            // Danish formatting uses a comma as the decimal separator, so a culture-dependent
            // writer would send 2,5.
            CultureInfo.CurrentCulture = new CultureInfo("da-DK");
            try
            {
                var sent = await SentQuery(query);

                // Two filters are each parenthesized and joined with and; the timestamp goes out
                // in ISO form with a Z suffix.
                Assert.Matches(@"\$filter=\(\w+ eq 2\.5\) and \(\w+ eq 2024-03-01T08:05:00Z\)&", sent);
            }
            finally
            {
                // Restored in finally so a failed assertion cannot leave the culture changed for
                // other tests.
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// The online query for the operations array of one work order.
        /// </summary>
        private static EntityQuery OperationsOf(long woNo)
        {
            // Projection MobileWorkOrders with WorkOrder keyed by WoNo, whose Operations array
            // maps WoNo onto Operation, keyed by WoNo and OpNo and carrying a Number and a
            // Timestamp attribute.
            const string client = "{\"name\":\"MobileWorkOrders\",\"projection\":{\"name\":\"MobileWorkOrders\",\"entities\":{" +
                "\"WorkOrder\":{\"name\":\"WorkOrder\",\"keys\":[\"WoNo\"],\"attributes\":{\"WoNo\":{\"datatype\":\"Integer\"}}," +
                "\"arrays\":{\"Operations\":{\"target\":\"Operation\",\"mapping\":{\"WoNo\":\"WoNo\"}}}}," +
                "\"Operation\":{\"name\":\"Operation\",\"keys\":[\"WoNo\",\"OpNo\"],\"attributes\":{\"WoNo\":{\"datatype\":\"Integer\"},\"OpNo\":{\"datatype\":\"Integer\"}," +
                "\"Hours\":{\"datatype\":\"Number\"},\"PlannedStart\":{\"datatype\":\"Timestamp\"}}}}}}";
            // The client document is nested as a JSON string inside value, next to an empty app
            // object.
            var answer = new JObject { ["value"] = new JObject { ["app"] = new JObject(), ["clients"] = new JArray(JObject.Parse(client)) }.ToString() }.ToString();
            var metadata = ClientMetadata.CreateWithMetaModel(null, MetadataBlob.FromJson(answer), null);
            // The parent row supplies the WoNo that SelectArray turns into the key segment of the
            // path.
            var workOrder = new RemoteRow("work_order");
            workOrder["WoNo"] = woNo;
            // EntitySetName gives the WorkOrders segment at the start of the path.
            return new EntityQuery(EntityDataSource.FromEntity(metadata, "MobileWorkOrders", "WorkOrder").SelectArray(workOrder, "Operations")) { EntitySetName = "WorkOrders" };
        }

        /// <summary>
        /// Runs the query through the online data handler and returns the unescaped path and query it sent.
        /// </summary>
        private static async Task<string> SentQuery(EntityQuery query)
        {
            using (var server = new LoopbackServer())
            {
                // One empty result is enough for GetRecordsAsync to complete.
                server.Enqueue(200, "{\"Value\":[]}");
                var handler = new OnlineDataHandler(new WeltadorConnection(new SyncTestComms(server.BaseUrl)), new NullPerfLogger(), SyncTestHost.Logger, query.DataSource.Metadata, null, null);

                await handler.GetRecordsAsync(query, default);

                // Unescaped so the assertions can match $filter, spaces and parentheses literally.
                return Uri.UnescapeDataString(server.Requests[0].PathAndQuery);
            }
        }

        /// <summary>
        /// MessageData is itself a JSON string nested in the message and is left out when null.
        /// </summary>
        private static string Message(long id, string type, string data = null)
        {
            var message = new JObject { ["MessageId"] = id, ["TransactionType"] = type };
            if (data != null)
                message["MessageData"] = data;
            return message.ToString();
        }
    }
}
