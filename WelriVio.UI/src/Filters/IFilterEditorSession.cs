/*
 * Exposes filter groups and a RevertChanges method for an editor session.
 */
namespace WelriVio.UI.Filters
{
    using System.Collections.Generic;

    public interface IFilterEditorSession
    {
        IEnumerable<IFilterGroup> FilterGroups { get; }

        void RevertChanges();
    }
}
