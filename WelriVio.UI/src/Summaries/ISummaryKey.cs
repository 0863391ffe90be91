/*
 * Exposes the string key an item uses for its summary.
 */
namespace WelriVio.UI.Summaries
{
    public interface ISummaryKey
    {
        string KeyForSummary { get; }
    }
}
