/*
 * Five aggregate kinds: count, sum, maximum, minimum and average.
 */
namespace WelriVio.AppData.Database
{
    public enum AggregateType
    {
        Count,
        Sum,
        Maximum,
        Minimum,
        Average
    }
}
