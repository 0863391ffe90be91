using System.Runtime.Serialization;
using WelriVio.UI.Navigation;

namespace WelriVio.Framework.RemoteAssistance
{
    /// <summary>
    /// The record a remote-assistance call is about; the call's media is attached to it.
    /// </summary>
    [DataContract]
    public sealed class RemoteAssistNavParam : NavigationParameter
    {
        [DataMember]
        public string RefUrl { get; private set; }

        [DataMember]
        public string LuName { get; private set; }

        [DataMember]
        public string KeyRef { get; private set; }

        public RemoteAssistNavParam(string refUrl, string luName, string keyRef)
        {
            RefUrl = refUrl;
            LuName = luName;
            KeyRef = keyRef;
        }
    }
}
