/*
 * UI tests that drive the shared Phone through the work order list's filter, the home screen's
 * quick filters and grouped view, the sync monitor, the account settings and the database viewer.
 * Each test taps through screens with Driver, waits on Phone for the text it needs, and asserts on
 * the described screen text it gets back. Tests in the "App" collection share one Phone through
 * xUnit's collection fixture, and each constructor calls Use on it before the test body runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Android.StandIn;
using WelriVio.Utility;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.App
{
    /// <summary>The phone's list filter, home quick filters, sync monitor, account settings and database viewer, going on from the work order list the start opens.</summary>
    [Collection("App")]
    public class WorkListTests
    {
        private readonly Phone _phone;

        public WorkListTests(Phone phone)
        {
            _phone = phone;
            phone.Use();
        }

        [Fact]
        public void TheListFilterShowsOnlyThePickedPriority()
        {
            Driver.Menu("Filter");
            Driver.Tap("Emergency");
            // The filtered list's text is captured before going back, so the asserts below check
            // the list as it was filtered.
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
            // The quick filters tile shows its count next to its label, and the high priority
            // filter counts 2 orders here.
            Assert.Contains("High priority work orders | 2", Phone.WaitForText("High priority work orders"));

            Driver.Tap("High priority work orders");
            var list = Phone.WaitFor("ExecutionInstanceList");

            Assert.Contains("Seal leaking on main pump", list);
            Assert.DoesNotContain("Quarterly motor inspection", list);

            // A grouped view tile crosses two filters and opens the orders it counts, those that match both:
            // Future x Reactive counts a reactive copy of future 2002, not 2002 (PM) nor 2001 and 2003 (not future).
            _phone.Server.AssignCopyOf2002(10);
            // Deliver returns whether the push went through; waiting for the new-work dialog ties
            // the next steps to the app having reacted, and Cancel closes it.
            Assert.True(Push.Deliver(new Dictionary<string, string> { ["message"] = "New work assigned" }));
            Phone.WaitForText("New work assignments are available");
            Driver.DialogButton("Cancel");
            Phone.FromDrawer("Hom", "TabbedHomeScreen");
            Driver.Tap("Grouped view");
            Driver.Tap("RelativeLayout");
            Driver.Menu("Timeline / work order type");
            // Matches the described tile row: a "Future" cell, then a "Reactive" cell, then the
            // count cell, whose digits group 1 captures.
            var tile = new Regex("\"Future\"\\s+TextView \"Reactive\"\\s+TextView \"(\\d+)\"");
            // Polls until the tile text shows up, and only then reads the count from a fresh
            // description.
            Android.RemoteAssistanceTests.WaitFor(() => tile.IsMatch(Screen.Describe()));
            var count = tile.Match(Screen.Describe()).Groups[1].Value;
            Driver.Tap("Future");
            // Counts the list rows by their "[n] " markers, so a tile count of 1 must match
            // exactly one marked row.
            var rows = Regex.Matches(Phone.WaitFor("ExecutionInstanceList"), @"\[\d+\] ").Count;
            Driver.Back();

            // Compared as text because the tile count is a captured string.
            Assert.Equal(count, rows.ToString());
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
            // Saving the settings changes the process-wide logging level, so it is kept here and
            // put back only after the two log calls, so restoring it can't come before the entries
            // it must filter.
            var level = LoggerManager.Instance.LoggingLevel;
            Assert.Contains("TECH1 (http://127.0.0.1:", Phone.FromDrawer(WelriVio.UI.Properties.Resources.Settings, "Settings"));
            Driver.Tap("Field_Field2");
            Driver.Tap(WelriVio.UI.Properties.Resources.Error);
            Driver.Menu(WelriVio.UI.Properties.Resources.Save);

            // The app's own logger, as its services write: below Error stays out of the log file, an error goes in.
            var mark = Guid.NewGuid().ToString("N");
            var logger = WelriVio.Framework.Resolver.Resolve<ILogger>();
            logger.Log("Warning " + mark, MessageType.Warning);
            logger.Log("Error " + mark, MessageType.Error);
            LoggerManager.Instance.LoggingLevel = level;
            // Every file in the default logging folder is read and joined, so the check doesn't
            // depend on which file took the entries.
            var log = string.Concat(Directory.GetFiles(LoggerManager.Instance.GetDefaultLoggingFolder()).Select(File.ReadAllText));

            Assert.DoesNotContain("Warning " + mark, log);
            Assert.Contains("Error " + mark, log);
        }

        [Fact]
        public void TheDatabaseViewerListsTheRowsOfATable_AndSearchesThem()
        {
            Phone.FromDrawer("Database Viewer", "DatabaseTables");
            Driver.Tap("Field_Field0");
            Driver.Tap("jt_task");
            // Both task rows show with their descriptions and numbers before any search is typed.
            Assert.Contains("Seal leaking on main pump | 1", Phone.WaitForText("Pump station alarm | 3"));

            Phone.Type("Field_Field2", "alarm");
            // After "alarm" is typed into the search field, the header and the alarm row remain
            // and the seal row is gone.
            Assert.DoesNotContain("Seal leaking on main pump", Phone.WaitForText("RowId | Pump station alarm | 3"));
        }
    }
}
