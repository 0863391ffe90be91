/*
 * Carries a page name, entity name, key ref and revision flag to an attachments destination. The
 * DataContract attributes let a DataContract serializer persist it, and the values are fixed at
 * construction.
 */
using System.Runtime.Serialization;
using WelriVio.UI.Navigation;

namespace WelriVio.Framework.UI.Attachments
{
    [DataContract]
    public sealed class AttachmentNavParam : NavigationParameter
    {
        [DataMember]
        public string Page { get; private set; }

        [DataMember]
        public string EntityName { get; private set; }

        [DataMember]
        public string KeyRef { get; private set; }

        [DataMember]
        public bool RevisionEnabled { get; private set; }

        public AttachmentNavParam(string page, string entityName, string keyRef, bool revisionEnabled)
        {
            Page = page;
            EntityName = entityName;
            KeyRef = keyRef;
            RevisionEnabled = revisionEnabled;
        }
    }
}
