using Android.StandIn;
using WelriVio.Utility;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.App
{
    /// <summary>Jobs 2, 3, 4, 20 and 28 on the phone, going on from the work order list the start opens.</summary>
    [Collection("App")]
    public class WorkListTests
    {
        public WorkListTests(Phone phone)
        {
            phone.Use();
        }

        [Fact]
        public void TheListFilterShowsOnlyThePickedPriority()
        {
            Driver.Menu("Filter");
            Driver.Tap("Emergency");
            var screen = Phone.WaitForText("Emergency");
            Driver.Back();

            Assert.Contains("Pump station alarm", screen);
            Assert.DoesNotContain("Seal leaking on main pump", screen);
        }

        [Fact]
        public void AHomeQuickFilterOpensTheOrdersItCounts()
        {
            Phone.FromDrawer("Hom", "TabbedHomeScreen");
            Driver.Tap("Quick filters");
            Assert.Contains("High priority work orders | 2", Phone.WaitForText("High priority work orders"));

            Driver.Tap("High priority work orders");
            var list = Phone.WaitFor("ExecutionInstanceList");

            Assert.Contains("Seal leaking on main pump", list);
            Assert.DoesNotContain("Quarterly motor inspection", list);
        }

        [Fact]
        public void TheSyncMonitorShowsTheSessionsSyncState()
        {
            var screen = Phone.FromDrawer("Sync Monitor", "SyncMonitor");

            Assert.DoesNotContain("\"Offline\"", screen);
            Assert.Contains("\"Idle\"", Phone.WaitForText("Idle"));
        }

        [Fact]
        public void TheSettingsOfTheAccount_SaveTheLoggingLevel()
        {
            var level = LoggerManager.Instance.LoggingLevel;
            Assert.Contains("TECH1 (http://127.0.0.1:", Phone.FromDrawer(WelriVio.UI.Properties.Resources.Settings, "Settings"));
            Driver.Tap("Field_Field2");
            Driver.Tap(WelriVio.UI.Properties.Resources.Error);
            Driver.Menu(WelriVio.UI.Properties.Resources.Save);

            Assert.Equal(MessageType.Error, LoggerManager.Instance.LoggingLevel);
            LoggerManager.Instance.LoggingLevel = level;
        }

        [Fact]
        public void TheDatabaseViewerListsTheRowsOfATable_AndSearchesThem()
        {
            Phone.FromDrawer("Database Viewer", "DatabaseTables");
            Driver.Tap("Field_Field0");
            Driver.Tap("jt_task");
            Assert.Contains("Seal leaking on main pump | 1", Phone.WaitForText("Pump station alarm | 3"));

            Phone.Type("Field_Field2", "alarm");
            Assert.DoesNotContain("Seal leaking on main pump", Phone.WaitForText("RowId | Pump station alarm | 3"));
        }
    }
}
