using System.Runtime.Serialization;
using Weltador.Cloud.Client.Entities;

namespace Weltador.Cloud.Client
{
    /// <summary>
    /// Device activation: the device details go to the server, which answers with the device id.
    /// </summary>
    [DataContract]
    public class ActivateResource : ActivateResourceBase
    {
        [DataMember]
        public string Brand { get; set; }

        [DataMember]
        public string Carrier { get; set; }

        [DataMember]
        public string Model { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int? DeviceId { get; set; }
    }
}
