using Android.App;
using Android.StandIn;
using WelriVio.Data.Transitions;
using WelriVio.Framework;
using WelriVio.Framework.UI.Activities;
using WelriVio.Localization;
using WelriVio.UI.Controls;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Android
{
    /// <summary>The sync monitor's two tabs, as the app's SyncMonitor holds them.</summary>
    [Activity(Label = "Sync monitor")]
    public class SyncMonitorHost : UmaTabActivity
    {
        public override void SetupTabs()
        {
            AddTab<SyncMonitorStatus>(WelriVio.UI.Properties.Resources.Status);
            AddTab<SyncMonitorTransactions>(WelriVio.UI.Properties.Resources.Transactions);
        }
    }

    /// <summary>Job 2: the sync monitor lists the queued transactions; a refused one shows the server's error.</summary>
    [Collection("Android")]
    public class SyncMonitorTests
    {
        [Fact]
        public void ARefusedTransactionShowsTheServersError()
        {
            using var device = AndroidTestHost.Start();
            using var account = new OfflineAccount(device, 7303);
            account.Login();
            var ctx = ((IDataContextProvider)account.Db).CreateDataContext();
            ctx.TransitionRows.InsertOnSubmit(new TransitionRow { TransitionId = 1, TableName = "work_order", Operation = OperationType.Update, SyncState = SyncState.Failed, ErrorMessage = "Work order 1042 is closed" });
            ctx.TransitionRows.InsertOnSubmit(new TransitionRow { TransitionId = 2, TableName = "work_order", Operation = OperationType.Insert, SyncState = SyncState.Unsent });
            ctx.SubmitChanges(false);

            AndroidTestHost.Launch<SyncMonitorHost>();
            // No sync service in this offline session: the status tab says so and offers nothing.
            Assert.True(Driver.Find(WelriVio.UI.Properties.Resources.Offline) != null, Screen.Describe());
            Driver.Tap(WelriVio.UI.Properties.Resources.Transactions);

            Assert.True(Driver.Find(string.Format(Strings.FailedMessage, "Work order 1042 is closed")) != null, Screen.Describe());
            Assert.NotNull(Driver.Find(Strings.Waiting));
            AndroidTestHost.AssertNoCrash();
        }
    }
}
