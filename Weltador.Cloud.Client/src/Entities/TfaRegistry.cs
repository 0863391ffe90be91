namespace Weltador.Cloud.Client.Entities
{
    using System.Runtime.Serialization;
    using WelriVio.Utility;

    /// <summary>
    /// Resource type to register MFA methods.
    /// </summary>
    public class TfaRegistry : BaseResource
    {
        /// <summary>
        /// Gets the value of the resource name.
        /// </summary>
        public override string ResourceName
        {
            // The name is a fixed literal rather than taken from this type, so moving or renaming
            // the class leaves it unchanged; it must be edited by hand if the resource name is
            // meant to change.
            get
            {
                // The namespace here differs from the class's own namespace,
                // Weltador.Cloud.Client.Entities, so it cannot be rebuilt from the type. Every
                // instance returns this same string.
                return "Weltador.Cloud.BaseResources.TfaRegistry";
            }
        }

        /// <summary>
        /// Gets or sets the hash function value.
        /// </summary>
        [DataMember]
        public HashMethod Hash { get; set; }

        /// <summary>
        /// Gets or sets the step value.
        /// </summary>
        [DataMember]
        public int Step { get; set; }

        /// <summary>
        /// Gets or sets the out put code length value.
        /// </summary>
        [DataMember]
        public int Digits { get; set; }

        /// <summary>
        /// Gets or sets the shared secret length value.
        /// </summary>
        [DataMember]
        public int KeyLength { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether T/F value to determine whether code is one time use.
        /// </summary>
        [DataMember]
        public bool OneTime { get; set; }

        /// <summary>
        /// Gets or sets additional pin number.
        /// </summary>
        [DataMember]
        public string Pin { get; set; }

        /// <summary>
        /// Gets or sets the shared secret key for the MFA registration.
        /// </summary>
        [DataMember]
        public string Secret { get; set; }
    }
}
