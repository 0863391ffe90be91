using WelriVio.Database;

namespace WelriVio.AppData.Database.Expressions
{
    /// <summary>
    /// One selected attribute of an entity query: the reference it is read through (null for the
    /// entity itself), its member and its position in the select list.
    /// </summary>
    internal sealed class EntityQueryColumn
    {
        public string RefName { get; }
        public IMetaDataMember Member { get; }
        public int SelectIndex { get; }

        public EntityQueryColumn(string refName, IMetaDataMember member, int selectIndex)
        {
            RefName = refName;
            Member = member;
            SelectIndex = selectIndex;
        }
    }
}
