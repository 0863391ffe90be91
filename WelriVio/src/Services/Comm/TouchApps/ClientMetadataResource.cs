/*
 * Fetches the client metadata for a named client. The request body carries ClientName and ScopeId,
 * and the query string carries no filter values. The reply text is not parsed; it is stored whole
 * in Contents of a new instance.
 */
using System.Collections.Generic;
using Weltador.Cloud.Client.Entities;
using Weltador.Cloud.Client.Interfaces;
using Weltador.Cloud.Client.Utils;
using WelriVio.AppData.Execution;
using WelriVio.AppData.Messages;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.Serialization;

namespace WelriVio.Services.Comm.TouchApps
{
    [DataContract]
    public class ClientMetadataResource : AppResource, ICustomResourceSerializer, IQueryStringProvider
    {
        public override string ResourceName => $"MobileClientRuntime.svc/ClientMetaData";
        
        /// <summary>
        /// Not a DataMember, so it is set only by DeserializeJsonString.
        /// </summary>
        public string Contents { get; set; }

        public string ScopeId { get; set; }

        [DataMember]
        public string ClientName { get; set; }

        public object DeserializeJsonString(string jsonString)
        {
            // Returns the raw JSON unparsed, not wrapped in an ExecuteResult.
            return new ClientMetadataResource() { Contents = jsonString };
        }

        public object EmptyResponseHandling(bool isSuccess)
        {
            if (!isSuccess)
                return ExecuteResult.False;

            return ExecuteResult.True;
        }

        public string GetQueryString()
        {
            // Empty, so no filter values reach the query string.
            var filter = new Dictionary<string, string>();

            return filter.ToQueryString();
        }

        public string SerializeToJsonString()
        {
            JObject obj = new JObject();
            obj.Add("ClientName", ClientName);
            obj.Add("ScopeId", ScopeId);

            return MessageUtils.JObjectToString(obj);
        }
    }
}
