/*
 * Posts a synchronize-now request for one app and device and reads back a boolean. The body wraps
 * AppName and DeviceId under a MobileContext object. The response is parsed as JSON and turned
 * into a bool in one of two ways: first through MessageUtils.ParseToken with no metadata, key
 * mapper or type info, or, if that throws, by reading its "value" property directly. An empty
 * response maps to ExecuteResult by success.
 */
using Weltador.Cloud.Client.Entities;
using Weltador.Cloud.Client.Interfaces;
using WelriVio.AppData.Execution;
using WelriVio.AppData.KeyMapping;
using WelriVio.AppData.Messages;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.Serialization;

namespace WelriVio.Comm.TouchApps
{
    [DataContract]
    public class InitializationResource : AppResource, ICustomResourceSerializer
    {
        public override string ResourceName
        {
            get
            {
                return "MobileClientRuntime.svc/SynchronizeNow";
            }
        }

        [DataMember]
        public string AppName { get; set; }

        [DataMember]
        public int DeviceId { get; set; }

        [DataMember]
        public bool SyncNowValue { get; set; }

        public object DeserializeJsonString(string jsonString)
        {
            var jobject = JObject.Parse(jsonString);

            if (jobject != null)
            {
                object value;
                try
                {
                    // Any exception from the generic token parser is swallowed here, and the raw
                    // "value" property is used instead.
                    value = MessageUtils.ParseToken((IMetadata)null, (IClientKeysMapper)null, (CpiTypeInfo)null, jobject);

                }
                catch (Exception)
                {
                    value = (bool)jobject.GetValue("value");
                }

                // The unboxing cast throws InvalidCastException if ParseToken returned something
                // other than a bool.
                return (bool)value;
            }

            return true;
        }

        public object EmptyResponseHandling(bool isSuccess)
        {
            if (!isSuccess)
                return ExecuteResult.False;
            return ExecuteResult.True;
        }

        public string SerializeToJsonString()
        {
            JObject root = new JObject();
            JObject mobileContext = new JObject();
            mobileContext.Add("AppName", AppName);
            // DeviceId is sent as a JSON string, not a number.
            mobileContext.Add("DeviceId", DeviceId.ToString());
            root.Add("MobileContext", mobileContext);
            return MessageUtils.JObjectToString(root);
        }
    }
}
