/*
 * A data-contract resource that carries a query string and a stream body, with its service path
 * chosen per instance.
 */
using System.IO;
using System.Runtime.Serialization;
using Weltador.Cloud.Client.Entities;

namespace WelriVio.Comm.TouchApps
{
    [DataContract]
    public class StreamResource : AppResource
    {
        string _resourceName;
        public override string ResourceName
        {
            get { return _resourceName; }
        }

        [DataMember]
        public string ResourceQuery { get; set; }

        [DataMember]
        public Stream ResourceStream { get; set; }

       /// <summary>
       /// The name is fixed at construction because ResourceName has no setter.
       /// </summary>
       public StreamResource(string resourceName)
        {
            _resourceName = resourceName;
        }
    }
}
