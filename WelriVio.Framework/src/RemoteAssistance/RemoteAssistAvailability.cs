/*
 * Three remote assistance availability states; with no explicit values, they number 0 to 2 in
 * order.
 */
namespace WelriVio.Framework.RemoteAssistance
{
    public enum RemoteAssistAvailability
    {
        DoNotDisturb,
        DirectCallsOnly,
        Available
    }
}
