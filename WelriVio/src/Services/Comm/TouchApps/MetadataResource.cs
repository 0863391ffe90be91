/*
 * Describes a request to the MobileClientRuntime metadata endpoint and how its reply is handled.
 * The request body is JSON holding the app name and device id under "MobileContext" plus the scope
 * id. The raw reply text is wrapped in a new instance's Contents, not parsed. Empty replies become
 * ExecuteResult.True or ExecuteResult.False according to the success flag. The query string is
 * built from an empty dictionary.
 */
using Weltador.Cloud.Client.Entities;
using Weltador.Cloud.Client.Interfaces;
using Weltador.Cloud.Client.Utils;
using WelriVio.AppData.Execution;
using WelriVio.AppData.Messages;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Formatter = Weltador.Cloud.Client.Utils.Formatter;

namespace WelriVio.Services.Comm.TouchApps
{
    [DataContract]
    public class MetadataResource : AppResource, ICustomResourceSerializer, IQueryStringProvider
    {
        public override string ResourceName
        {
            get { return "MobileClientRuntime.svc/MetaData"; }
        }

        /// <summary>
        /// Holds the response JSON as unparsed text; it is set only on instances created by
        /// DeserializeJsonString.
        /// </summary>
        public string Contents { get; set; }

        /// <summary>
        /// Not a DataMember, so it reaches the server only through SerializeToJsonString.
        /// </summary>
        public string ScopeId { get; set; }

        [DataMember]
        public string AppName { get; set; }

        [DataMember]
        public string DeviceId { get; set; }

        public object DeserializeJsonString(string jsonString)
        {
            // A fresh instance is returned rather than filling this one, so the request object
            // keeps no response data.
            MetadataResource response = new MetadataResource();
            response.Contents = jsonString;
            return response;
        }

        public object EmptyResponseHandling(bool isSuccess)
        {
            if (!isSuccess)
                return ExecuteResult.False;
            return ExecuteResult.True;
        }

        public string GetQueryString()
        {
            Dictionary<string, string> queryStrings = new Dictionary<string, string>();
            return Formatter.ToQueryString(queryStrings);
        }

        public string SerializeToJsonString()
        {
            // Produces {"MobileContext":{"AppName":…,"DeviceId":…},"ScopeId":…}, with ScopeId
            // beside the context and not inside it.
            JObject ctx = new JObject();
            JObject mobContext = new JObject();
            mobContext.Add("AppName", AppName);
            mobContext.Add("DeviceId", DeviceId);
            ctx.Add("MobileContext", mobContext);
            ctx.Add("ScopeId", ScopeId);
            return MessageUtils.JObjectToString(ctx);
        }
    }
}
