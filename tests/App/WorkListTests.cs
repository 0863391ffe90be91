using Android.StandIn;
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
            if (Phone.Activity != "ExecutionInstanceList")
                Phone.FromDrawer("My work", "ExecutionInstanceList");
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
        public void TheDrawerOpensTheSettingsOfTheAccount()
        {
            Assert.Contains("TECH1 (http://127.0.0.1:", Phone.FromDrawer(WelriVio.UI.Properties.Resources.Settings, "Settings"));
        }

        [Fact]
        public void TheDatabaseViewerListsTheRowsOfATable()
        {
            Phone.FromDrawer("Database Viewer", "DatabaseTables");
            Driver.Tap("Field_Field0");
            Driver.Pick("dialog", 0);

            Assert.Contains("[2] ", Phone.WaitForText("RowId"));
            Assert.DoesNotContain("crash", Screen.Describe());
        }
    }
}
