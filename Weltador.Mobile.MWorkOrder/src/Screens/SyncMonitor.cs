using Android.App;
using Android.OS;
using WelriVio.UI.Controls;

namespace WelriVio.Framework.UI.Activities
{
    /// <summary>
    /// The sync monitor: the sync status with its commands, and the transactions waiting or
    /// failed. The first sync after a login runs on this screen.
    /// </summary>
    [Activity]
    public class SyncMonitor : UmaTabActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = WelriVio.UI.Properties.Resources.SyncMonitor;
        }

        public override void SetupTabs()
        {
            AddTab<SyncMonitorStatus>(WelriVio.UI.Properties.Resources.Status);
            AddTab<SyncMonitorTransactions>(WelriVio.UI.Properties.Resources.Transactions);
        }
    }
}
