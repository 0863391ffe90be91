/*
 * Outcome of comparing metadata, from no changes to incompatible.
 */
namespace WelriVio.Metadata
{
    public enum MetadataDifference
    {
        NoChanges,
        ProjectionChanges,
        ClientChanges,
        Incompatible
    }
}
