using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Weltador.Cloud.Client.Comm;
using Weltador.Cloud.Client.Entities;
using Weltador.Cloud.Client.Interfaces;
using WelriVio.Services.Comm.TouchApps;

namespace WelriVio.Framework.RemoteAssistance
{
    /// <summary>
    /// A call of the server's remote-assistance service, shaped as the comms' unbound actions: an
    /// action posts its parameters to RemoteAssistance.svc/Name, an entity set is read from the same
    /// address. The reply's "value" (or the whole reply object) is handed back as JSON; null when
    /// the comms could not log in.
    /// </summary>
    internal sealed class RemoteAssistanceResource : AppResource, ICustomResourceSerializer
    {
        private const string Projection = "RemoteAssistance";

        private readonly string _name;
        private readonly JObject _parameters;

        private RemoteAssistanceResource(string name, JObject parameters)
        {
            _name = name;
            _parameters = parameters;
        }

        public override string ResourceName => Projection + ".svc/" + _name;

        public string SerializeToJsonString()
        {
            return _parameters?.ToString(Formatting.None) ?? string.Empty;
        }

        public object DeserializeJsonString(string jsonString)
        {
            var reply = JObject.Parse(jsonString);
            return reply.TryGetValue("value", out var value) ? value : reply;
        }

        public object EmptyResponseHandling(bool isSuccess)
        {
            return null;
        }

        public static async Task<JToken> CallActionAsync(TouchAppsCommsBase comms, string name, JObject parameters)
        {
            object result = null;
            await comms.HandleAuthenticatedRequest(async () =>
            {
                result = await new CustomSerializedResourceProxy<RemoteAssistanceResource>(new RemoteAssistanceResource(name, parameters)).ExecutePostAsync(0, 0);
            });
            return result as JToken;
        }

        public static async Task<JToken> GetAsync(TouchAppsCommsBase comms, string entitySetName)
        {
            object result = null;
            await comms.HandleAuthenticatedRequest(async () =>
            {
                result = await new CustomSerializedResourceProxy<RemoteAssistanceResource>(new RemoteAssistanceResource(entitySetName, null)).ExecuteGetAsync(0, 0);
            });
            return result as JToken;
        }
    }
}
