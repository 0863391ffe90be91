/*
 * Carries a query string and a data stream for an app resource. The resource name is fixed when
 * the object is constructed and is reported through ResourceName.
 */
using System.IO;
using System.Runtime.Serialization;
using Weltador.Cloud.Client.Entities;

namespace WelriVio.Services.Comm.TouchApps
{
   [DataContract]
   public class StreamResource : AppResource
   {
      private readonly string _resourceName;

      public override string ResourceName
      {
         get { return _resourceName; }
      }

      [DataMember]
      public string ResourceQuery { get; set; }
      [DataMember]
      public Stream ResourceStream { get; set; }

      public StreamResource(string resourceName)
      {
         _resourceName = resourceName;
      }
   }
}
