/*
 * Holds a device activation request for the runtime service's ActivateDevice resource. Each of its
 * five string properties is a DataMember, so all of them go into the serialized payload.
 */
using Weltador.Cloud.Client.Entities;
using WelriVio.Database;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using Weltador.Cloud.Client.Interfaces;
using Newtonsoft.Json.Linq;
using Weltador.Cloud.Client.Utils;
using WelriVio.Metadata;
using WelriVio.AppData.Execution;
using WelriVio.Utility;
using WelriVio.Metadata.Cpi;

namespace WelriVio.Services.Comm.TouchApps
{
    [DataContract]
    public class ActivationInfo : AppResource
    {
        /// <summary>
        /// The path is fixed and does not depend on any property value.
        /// </summary>
        public override string ResourceName => "MobileClientRuntime.svc/ActivateDevice";

        [DataMember]
        public string AppName { get; set; }

        [DataMember]
        public string Os { get; set; }

        [DataMember]
        public string Identifier { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string LocaleCode { get; set; }
    }
}
