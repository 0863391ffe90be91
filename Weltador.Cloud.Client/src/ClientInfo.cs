using System.Runtime.Serialization;
using WelriVio.Utility;

namespace Weltador.Cloud.Client
{
    /// <summary>
    /// Details of the client device.
    /// </summary>
    [DataContract]
    public class ClientInfo
    {
        /// <summary>
        /// Kept out of the serialized contract; only members marked DataMember are sent to the
        /// server.
        /// </summary>
        [IgnoreDataMember] public string AppName { get; set; }

        /// <summary>
        /// Version (of the application)
        /// </summary>
        [DataMember]
        public string ClientVersion { get; set; }

        /// <summary>
        /// E.g. "HTC", "Samsung", "WELTADOR"
        /// </summary>
        [DataMember]
        public string Brand { get; set; }

        /// <summary>
        /// Such as "Vodafone".
        /// </summary>
        [DataMember]
        public string Carrier { get; set; }

        /// <summary>
        /// Version number of the client WELTADOR runtime database 
        /// </summary>
        [DataMember]
        public string ClientDb { get; set; }

        /// <summary>
        /// Version number of the client runtime that the application
        /// uses.
        /// </summary>
        [DataMember]
        public string ClientRuntime { get; set; }

        /// <summary>
        /// Type of the hardware device, such as "HTC Dream". On UWP, this is e.g. "Lenovo SKU14 HP Pro Tablet 10". 
        /// </summary>
        [DataMember]
        public string Model { get; set; }

        /// <summary>
        /// A short string defining a particular cross-platform implementation
        /// of WELTADOR Cloud Client Library (e.g. .NET, Android, web-based)
        /// UWP
        /// IOS
        /// </summary>
        [DataMember]
        public string Platform { get; set; }

        /// <summary>
        /// The type of the operating system of the device, such as "Android"
        /// Android-Phone
        /// UWP-Phone(for phone powered by UWP)
        /// iOS-Phone
        /// </summary>
        [DataMember]
        public string Os { get; set; }

        /// <summary>
        /// The device identifier
        /// </summary>
        [DataMember]
        public string DeviceIdentifier { get; set; }

        /// <summary>
        /// Version number of the OS
        /// </summary>
        [DataMember]
        public string OsVersion { get; set; }

        /// <summary>
        /// This and the next three properties are local-only and never appear in the serialized
        /// payload.
        /// </summary>
        [IgnoreDataMember] public string ClientAppVendor { get; set; }

        [IgnoreDataMember] public string ApplicationId { get; set; }

        [IgnoreDataMember] public string AppVersion { get; set; }

        [IgnoreDataMember] public string PackageName { get; set; }

        /// <summary>
        /// Sent in the app protocol header of each call.
        /// </summary>
        [IgnoreDataMember] public string ProtocolVersion { get; set; }

        /// <summary>
        /// Device fields are filled from DeviceInfo at construction, so callers only set the
        /// app-specific values.
        /// </summary>
        public ClientInfo()
        {
            // Combines OS and device type with a hyphen, so an Android phone gives a value shaped
            // like "Android-Phone".
            Os = DeviceInfo.OperatingSystem + "-" + DeviceInfo.Type;
            OsVersion = DeviceInfo.OperatingSystemVersion;
            Model = DeviceInfo.Model;
            // Platform holds the OS name alone, without the device type that Os carries.
            Platform = DeviceInfo.OperatingSystem.ToString();
        }
    }
}
