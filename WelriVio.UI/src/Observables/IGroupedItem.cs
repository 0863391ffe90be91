/*
 * Items report their group, and each group has a name and a nullable sort order.
 */
namespace WelriVio.UI.Observables
{
    public interface IGroupedItem
    {
        IItemGroup Group { get; }
    }

    public interface IItemGroup
    {
        string Name { get; }

        int? SortOrder { get; }
    }
}
