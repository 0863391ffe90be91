/*
 * Builds a summary layout from rows of property paths, with a line limit and a label location per
 * item.
 */
using WelriVio.UI.Controls;

namespace WelriVio.UI.Summaries
{
    public interface ISummaryLayoutBuilder
    {
        void AddRow( params string[] propertyPaths );
        void SetMaxLines( string itemId, int maxLines );
        void SetLabelLocation( string itemId, LabelLocation location );
    }
}
