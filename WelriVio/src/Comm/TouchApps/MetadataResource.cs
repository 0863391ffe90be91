/*
 * Requests app metadata for a device and scope. The body nests AppName and DeviceId under
 * MobileContext and puts ScopeId at the root. The query string is built from an empty dictionary.
 * The response is not parsed but kept as raw text in the Contents of a new MetadataResource, and
 * an empty response maps to ExecuteResult by success.
 */
using Weltador.Cloud.Client.Entities;
using Weltador.Cloud.Client.Interfaces;
using Weltador.Cloud.Client.Utils;
using WelriVio.AppData.Messages;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WelriVio.Comm.TouchApps
{
    [DataContract]
    public class MetadataResource : AppResource, ICustomResourceSerializer, IQueryStringProvider
    {
        public override string ResourceName
        {
            get { return "MobileClientRuntime.svc/MetaData"; }
        }

        /// <summary>
        /// Filled only on instances created by DeserializeJsonString; it is not part of the request
        /// body.
        /// </summary>
        public String Contents { get; set; }

        public string ScopeId { get; set; }


        [DataMember]
        public string AppName { get; set; }
        [DataMember]
        public string DeviceId { get; set; }

        public object DeserializeJsonString(string jsonString)
        {
            return new MetadataResource()
            {
                Contents = jsonString
            };
        }

        public object EmptyResponseHandling(bool isSuccess)
        {
            if (!isSuccess)
                return WelriVio.AppData.Execution.ExecuteResult.False;
            return WelriVio.AppData.Execution.ExecuteResult.True;
        }

        public string GetQueryString()
        {
            // No parameters are passed; the string is whatever Formatter produces for an empty
            // set.
            return Formatter.ToQueryString(new Dictionary<string, string>());
        }

        public string SerializeToJsonString()
        {
            JObject root = new JObject();
            JObject mobileContext = new JObject();
            mobileContext.Add("AppName", this.AppName);
            mobileContext.Add("DeviceId", this.DeviceId);
            root.Add("MobileContext", mobileContext);
            // ScopeId is not a DataMember, so it reaches the server only through this body, beside
            // MobileContext rather than inside it.
            root.Add("ScopeId", this.ScopeId);
            return MessageUtils.JObjectToString(root);
        }

      
    }
}
