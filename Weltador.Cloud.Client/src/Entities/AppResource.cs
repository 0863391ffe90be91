/*
 * Declares resource descriptors on top of BaseResource: abstract bases and concrete resources for
 * device activation, the current user id and the server version. Several of them override
 * GetResourceName to return ResourceName whatever client info is passed, and each declares its own
 * ResourceSection of "system".
 */
using System.Runtime.Serialization;
using Weltador.Cloud.Client.Types;

namespace Weltador.Cloud.Client.Entities
{
    [DataContract]
    public abstract class AppResource : BaseResource
    {
        public override string GetResourceName(ClientInfo clientInfo)
        {
            return ResourceName;
        }

        protected virtual string ResourceSection => "system";
    }

    /// <summary>
    /// Adds the entity set and projection names; unlike the neighbouring bases, it does not
    /// override GetResourceName.
    /// </summary>
    [DataContract]
    public abstract class InMessageResource : BaseResource
    {

        /// <summary>
        /// The entity set name the client model has for this resource
        /// </summary>
        public string EntityName { get; set; }

        /// <summary>
        /// The projection(i.e service) the resource belongs to
        /// </summary>
        public string ProjectionName { get; set; }


        protected virtual string ResourceSection => "system";
    }

    [DataContract]
    public class ActivateResourceBase: BaseResource
    {
        public override string ResourceName => "MobileClientRuntime.svc/ActivateDevice";
        public override string GetResourceName(ClientInfo clientInfo)
        {
            return ResourceName;
        }

        protected virtual string ResourceSection => "system";
    }
    [DataContract]
    public class UsernameResource : BaseResource
    {
        /// <summary>
        /// Used by ContextProvider.GetUserName. It expects a single response whose "value" member
        /// holds the user id.
        /// </summary>
        public override string ResourceName => "MobileClientRuntime.svc/GetCurrentUserId()";

        public override bool SingleResponse => true;

        [DataMember(Name = "@odata.context")] public string Context { get; set; }

        [DataMember(Name = "value")] public string Value { get; set; }
        public override string GetResourceName(ClientInfo clientInfo)
        {
            return ResourceName;
        }

        protected virtual string ResourceSection => "system";
    }

    [DataContract]
    public class GetServerVersionResource : BaseResource
    {
        /// <summary>
        /// A full path rather than a bare name, set alongside FullNameDefined returning true.
        /// </summary>
        public override string ResourceName => "/mob/ifsapplications/projection/$version";

        public override bool SingleResponse => true;

        public override bool FullNameDefined => true;

        [DataMember(Name = "Implementation-Version")]
        public string ImplementationVersion { get; set; }

        protected virtual string ResourceSection => "system";
    }

    [DataContract]
    public abstract class AuthResource: BaseResource
    {
        public override string GetResourceName(ClientInfo clientInfo)
        {
            return ResourceName;
        }
        protected virtual string ResourceSection => "system";
    }
}
