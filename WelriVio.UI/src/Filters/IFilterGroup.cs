/*
 * A named group of filters with an AllowEnablingMultiple flag and a read-only IsEnabled state.
 */
namespace WelriVio.UI.Filters
{
    using System.Collections.Generic;

    public interface IFilterGroup
    {
        bool AllowEnablingMultiple { get; }

        string Name { get; }

        IEnumerable<IFilter> Filters { get; }

        bool IsEnabled { get; }
    }
}
