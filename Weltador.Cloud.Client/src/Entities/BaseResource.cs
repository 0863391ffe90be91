using System.Runtime.Serialization;

namespace Weltador.Cloud.Client.Entities
{
    /// <summary>
    /// A server resource: its name gives the URL, and its DataMember properties the JSON body and
    /// reply.
    /// </summary>
    [DataContract]
    public abstract class BaseResource
    {
        public abstract string ResourceName { get; }

        public virtual string GetResourceName(ClientInfo clientInfo)
        {
            return ResourceName;
        }

        /// <summary>
        /// The reply is one object rather than an OData list under "value".
        /// </summary>
        public virtual bool SingleResponse => false;

        /// <summary>
        /// The name is a path from the server root instead of one under the projection root.
        /// </summary>
        public virtual bool FullNameDefined => false;
    }
}
