/*
 * The two tabs of the sync page: monitor and transactions.
 */
using WelriVio.Framework.Data;
using WelriVio.UI.Navigation;

namespace WelriVio.Framework.UI.Navigation
{
    public enum SyncPageTab
    {
        SyncMonitor,
        Transactions
    }
}
