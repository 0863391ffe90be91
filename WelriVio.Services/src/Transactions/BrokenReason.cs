/*
 * Enumerates broken-state reasons for transaction sync, coded explicitly from 0 to 3.
 */
namespace WelriVio.Services.Transactions
{
    public enum BrokenReason
    {
        RequiresActivation = 0x00,
        RequiresInitialization = 0x01,
        InvalidCredentials = 0x02,
        Other = 0x03
    }
}
