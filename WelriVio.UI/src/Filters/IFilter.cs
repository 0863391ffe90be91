/*
 * A named filter with a settable IsEnabled and a read-only IsAllFilter flag.
 */
namespace WelriVio.UI.Filters
{
    public interface IFilter
    {
        string Name { get; }

        bool IsEnabled { get; set; }

        bool IsAllFilter { get; }
    }
}
