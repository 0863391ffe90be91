using System.Runtime.Serialization;

namespace WelriVio.UI.Observables
{
    /// <summary>
    /// A named group of fields or summary items; groups are shown by SortOrder, then by name.
    /// </summary>
    [DataContract]
    public class ItemGroup : IItemGroup
    {
        public ItemGroup(string name, int? sortOrder = null)
        {
            Name = name;
            SortOrder = sortOrder;
        }

        [DataMember]
        public string Name { get; private set; }

        [DataMember]
        public int? SortOrder { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
