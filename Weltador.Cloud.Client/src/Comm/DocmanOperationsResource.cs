using System.IO;
using System.Runtime.Serialization;
using Weltador.Cloud.Client.Entities;

namespace Weltador.Cloud.Client.Comm
{
    /// <summary>
    /// A document file, reached by its resource name and the file's query part; its content
    /// travels as a binary stream.
    /// </summary>
    [DataContract]
    public class DocmanOperationsResource : BaseResource
    {
        private readonly string _resourceName;

        public DocmanOperationsResource(string resourceName)
        {
            _resourceName = resourceName;
        }

        public override string ResourceName => _resourceName;

        public string ResourceQuery { get; set; }

        public Stream ResourceStream { get; set; }
    }
}
