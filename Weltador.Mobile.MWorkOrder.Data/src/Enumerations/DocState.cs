/*
 * Eleven document states numbered from View at 0 to Pending at 10; View is the default.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    public enum DocState
    {
        View,
        Request,
        Downloading,
        Paused,
        Uploading,
        Unknown,
        Checkin,
        Checkout,
        Created,
        Modified,
        Pending
    }
}
