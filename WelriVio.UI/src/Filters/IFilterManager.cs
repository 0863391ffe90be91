/*
 * Declares filter texts, a HasFilters flag with its change event, a FilterChanged event, and
 * BeginEditorSession, which returns an IFilterEditorSession.
 */
namespace WelriVio.UI.Filters
{
    using System;

    public interface IFilterManager
    {
        event EventHandler FilterChanged;

        event EventHandler HasFiltersChanged;

        string RelatedItemsTally { get; }

        string EnabledFiltersText { get; }

        bool HasFilters { get; }

        IFilterEditorSession BeginEditorSession();
    }
}
