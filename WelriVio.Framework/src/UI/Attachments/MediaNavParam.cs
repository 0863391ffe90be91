/*
 * Carries an entity name, a key reference and an optional media row id as navigation data; the
 * DataContract and DataMember attributes let all three be serialized with the navigation state.
 */
using WelriVio.Data;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using System.Runtime.Serialization;

namespace WelriVio.Framework.UI.Attachments
{
    [DataContract]
    public sealed class MediaNavParam : NavigationParameter
    {
        [DataMember]
        public string EntityName { get; private set; }
        [DataMember]
        public string KeyRef { get; private set; }
        [DataMember]
        public long? MediaRowId { get; private set; }

        /// <summary>
        /// MediaRowId stays null here.
        /// </summary>
        public MediaNavParam(string entityName, string keyRef)
        {
            EntityName = entityName;
            KeyRef = keyRef;
        }

        public MediaNavParam(string entityName, string keyRef, long? mediaRowId)
        {
            EntityName = entityName;
            KeyRef = keyRef;
            MediaRowId = mediaRowId;
        }
    }
}
