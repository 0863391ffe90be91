/*
 * Loads client metadata from a server answer and checks what can be looked up from it: entities,
 * references, sync policies, layout commands, and the procedures and entities a command reaches.
 * The answer is built from two fixed JSON strings, App and Client, in two shapes. One is a single
 * JSON object holding both, the other a blob of separately wrapped parts joined by CpiMetadata's
 * separators. The theory runs the same assertions on both shapes, so either must load into the
 * same metadata.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using WelriVio.Data;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.AppData
{
    public class MetadataTests
    {
        /// <summary>
        /// App metadata that gives WorkOrder a Cached sync policy and says nothing of Customer. The
        /// theory below shows that this absence maps to Batch.
        /// </summary>
        private const string App = "{\"app\":{\"syncentities\":{\"entities\":{\"WorkOrder\":{\"syncpolicy\":{\"type\":\"Cached\"}}}}}}";

        /// <summary>
        /// One client, MobileWorkOrders at version 3. WorkOrder is keyed by WoNo, references
        /// Customer, and has an Online Release action. The Release procedure fetches WorkOrders
        /// filtered on w.Customer.Name. ReleaseCommand calls the action, navigates to Detail and
        /// then calls vibrate, a method that loads as unknown call arguments.
        /// </summary>
        private const string Client = @"{
            ""name"": ""MobileWorkOrders"", ""version"": ""3"",
            ""projection"": {
                ""name"": ""MobileWorkOrders"",
                ""contains"": { ""WorkOrders"": { ""entity"": ""WorkOrder"" } },
                ""entities"": {
                    ""WorkOrder"": {
                        ""name"": ""WorkOrder"", ""keys"": [""WoNo""],
                        ""attributes"": { ""WoNo"": { ""datatype"": ""Integer"" } },
                        ""references"": { ""Customer"": { ""target"": ""Customer"", ""mapping"": { ""CustomerNo"": ""CustomerNo"" } } },
                        ""actions"": { ""Release"": { ""syncpolicy"": { ""type"": ""Online"" } } }
                    },
                    ""Customer"": { ""name"": ""Customer"" }
                },
                ""procedures"": {
                    ""Action<WorkOrder.Release>"": { ""name"": ""WorkOrder.Release"", ""type"": ""Action"", ""layers"": [ { ""execute"": [
                        { ""call"": { ""method"": ""fetch"", ""args"": { ""name"": ""WorkOrders"", ""alias"": ""w"", ""where"": { ""=="": [ { ""var"": ""w.Customer.Name"" }, ""Acme"" ] } } } }
                    ] } ] }
                }
            },
            ""layout"": { ""commands"": { ""ReleaseCommand"": { ""execute"": [
                { ""call"": { ""method"": ""action"", ""args"": { ""name"": ""WorkOrder.Release"" } } },
                { ""call"": { ""method"": ""navigate"", ""args"": { ""page"": ""Detail"" } } },
                { ""call"": { ""method"": ""vibrate"", ""args"": { ""ms"": 10 } } }
            ] } } }
        }";

        /// <summary>
        /// Stores a JSON string as the string value of a "value" property, the envelope
        /// MetadataBlob.FromJson reads.
        /// </summary>
        private static string Wrap(string json) => new JObject { ["value"] = json }.ToString();

        /// <summary>
        /// Single-JSON shape: the app object and a clients array, serialized to text and then
        /// wrapped once as a whole.
        /// </summary>
        private static readonly string JsonAnswer = Wrap(new JObject { ["app"] = JObject.Parse(App)["app"], ["clients"] = new JArray(JObject.Parse(Client)) }.ToString());

        /// <summary>
        /// Blob shape: the wrapped app part, then the blob separator, the client name, the name
        /// separator and the wrapped client.
        /// </summary>
        private static readonly string BlobAnswer = Wrap(App) + CpiMetadata.BlobSeparator + "MobileWorkOrders" + CpiMetadata.BlobNameSeparator + Wrap(Client);

        public static TheoryData<string> Answers => new TheoryData<string> { JsonAnswer, BlobAnswer };

        [Theory]
        [MemberData(nameof(Answers))]
        public void TheServerAnswerIsLoadedIntoProjectionsAndLayout(string answer)
        {
            var metadata = ClientMetadata.Create(null, MetadataBlob.FromJson(answer));

            var client = metadata.CpiMetaData.GetClientMetadata("MobileWorkOrders");
            Assert.Equal("3", client.Version);
            Assert.Equal(new[] { "WoNo" }, metadata.FindEntity("MobileWorkOrders", "WorkOrder").Keys);
            Assert.Equal("Customer", metadata.FindReference("MobileWorkOrders", "WorkOrder", "Customer").Target);
            // Cached in the app metadata maps to UseCache. Customer, which is missing from
            // syncentities, gets Batch.
            Assert.Equal(EntitySyncPolicy.UseCache, metadata.GetEntitySyncPolicy("WorkOrder"));
            Assert.Equal(EntitySyncPolicy.Batch, metadata.GetEntitySyncPolicy("Customer"));

            // Each step's call arguments load as a type chosen by its method: action and navigate
            // get typed arguments, and vibrate falls back to CpiUnknownCallArgs, which keeps its
            // name.
            var steps = metadata.FindCommand("MobileWorkOrders", "ReleaseCommand").Execute.Select(x => x.Call).ToArray();
            Assert.Equal("WorkOrder.Release", Assert.IsType<CpiActionCallArgs>(steps[0].Args).Name);
            Assert.Equal("Detail", Assert.IsType<CpiNavigateCallArgs>(steps[1].Args).Page);
            Assert.Equal("vibrate", Assert.IsType<CpiUnknownCallArgs>(steps[2].Args).Name);
        }

        [Fact]
        public void ACommandIsFollowedIntoTheProceduresItCalls()
        {
            var metadata = ClientMetadata.Create(null, MetadataBlob.FromJson(JsonAnswer));
            var command = metadata.FindCommand("MobileWorkOrders", "ReleaseCommand");

            // The finder follows the command's action into the Release procedure. Customer is
            // therefore found through the path w.Customer.Name as well as WorkOrder.
            // usedOnlineCall comes out true, and the only Online policy in Client is Release's.
            var entities = EntityFinder.FindInCommand(metadata, "MobileWorkOrders", command, out var usedOnlineCall);

            // The entities are sorted before comparing, so the finder may return them in any
            // order.
            Assert.Equal(new[] { "Customer", "WorkOrder" }, entities.OrderBy(x => x));
            Assert.True(usedOnlineCall);
            // A command calling an action counts as able to change data. ActionFinder returns the
            // one action name the command calls.
            Assert.True(CommandChecker.CouldCommandChangeData(metadata, "MobileWorkOrders", command));
            Assert.Equal(new[] { "WorkOrder.Release" }, ActionFinder.FindInCommand(metadata, "MobileWorkOrders", command));
        }

        [Fact]
        public void ARowsActionIsTheActionOfItsEntity()
        {
            var metadata = ClientMetadata.Create(null, MetadataBlob.FromJson(JsonAnswer));

            // The row's table name work_order leads to WorkOrder's Release action. Its procedure
            // name is the "Action<WorkOrder.Release>" key, and its policy is the Online one set on
            // the entity's action.
            var action = ActionInfo.Get(metadata, new RemoteRow("work_order"), "MobileWorkOrders", "Release");

            Assert.Equal("Action<WorkOrder.Release>", action.ProcedureName);
            Assert.Equal(ProcSyncPolicy.Online, action.SyncPolicy);
        }
    }
}
