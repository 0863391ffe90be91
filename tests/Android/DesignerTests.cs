using System;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.StandIn;
using SQLitePCL;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Framework;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI.Dialogs;
using WelriVio.Localization;
using WelriVio.UI.Summaries;
using WelriVio.Utility;
using Weltador.Mobile.MWorkOrder.Tests.Database;
using Weltador.Mobile.MWorkOrder.Tests.UI;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Android
{
    /// <summary>The summary (card) designer adds a field to the layout and hands Ok back; the transition editor stays open with the error when it cannot queue a transition again.</summary>
    [Collection("Android")]
    public class DesignerTests
    {
        [Fact]
        public void TheSummaryDesignerAddsAFieldToTheCard()
        {
            using var device = AndroidTestHost.Start();
            var def = SummaryDefs.Create(typeof(PartSummary), new InMemorySettings());
            // Site is taken out first so the designer offers it under Add; the final Contains on
            // this same def object shows that the designer changed the instance it was given.
            def.Items.Remove(def.Items.Single(x => x.Id == "Site"));
            var host = AndroidTestHost.Launch<HostActivity>();

            var result = AndroidTestHost.OnUi(() => host.StartActivityForResultAsync(new Intent(host, typeof(SummaryDefDesignerDialog)), new[] { def }));
            AndroidTestHost.AssertNoCrash();
            Assert.IsType<SummaryDefDesignerDialog>(Device.CurrentActivity);
            Assert.True(Driver.Find("Part") != null, Screen.Describe());

            Driver.Menu(WelriVio.UI.Properties.Resources.Add);
            Driver.Tap("Site");
            Driver.Menu(WelriVio.UI.Properties.Resources.Done);

            // Driver calls pump the UI loop, so Done has already closed the designer and completed
            // the task by now, and no wait is needed.
            Assert.True(result.IsCompleted);
            Assert.Equal(Result.Ok, result.Result.ResultCode);
            Assert.Same(host, Device.CurrentActivity);
            Assert.Contains(def.Items, x => x.Id == "Site");
            AndroidTestHost.AssertNoCrash();
        }

        [Fact]
        public void TheTransitionEditorStaysOpenWithTheError_WhenTheTransitionCannotBeQueuedAgain()
        {
            using var device = AndroidTestHost.Start();
            var db = DatabaseTestHost.CreateDatabase<WorkContext>();
            var ctx = new WorkContext(db);
            ctx.WorkItems.InsertOnSubmit(new WorkItemRow { Code = "A1", Description = "Pump", Priority = 3 });
            // The Single below throws unless submitting this insert queued exactly one transition
            // row.
            ctx.SubmitChanges(true);
            // The queued row names its record by key reference, as the app's tables do.
            var row = ctx.TransitionRows.Single();
            ctx.TransitionRows.Attach(row);
            row.PrimaryKeyString = "CODE=A1^";
            ctx.SubmitChanges(false);
            var provider = new WorkData(db);
            TransitionData transition = null;
            AndroidTestHost.Await(async () => transition = await TransitionData.FromTransitionRowId(provider, LoggerManager.Instance.Logger, row.RowId));
            var host = AndroidTestHost.Launch<HostActivity>();
            var result = AndroidTestHost.OnUi(() => host.StartActivityForResultAsync(new Intent(host, typeof(TransitionEditorDialog)), transition, provider.GetMetaModel()));
            Assert.IsType<TransitionEditorDialog>(Device.CurrentActivity);

            // Another connection holds the database's write lock, so the transition cannot be queued again.
            raw.sqlite3_open(DataSourceHelper.Instance.GetPath(Regex.Match(db.ConnectionString, @"database_\d+\.db").Value), out var other);
            // BEGIN IMMEDIATE takes SQLite's reserved lock at once, so the editor's own connection
            // cannot get the write lock while this transaction stays open.
            raw.sqlite3_exec(other, "BEGIN IMMEDIATE");
            Driver.Menu(Strings.Send);
            // Pumps until the error dialog or a crash shows up, giving up after 20 s; the asserts
            // below then tell which of these happened.
            for (var end = DateTime.UtcNow.AddSeconds(20); Device.Dialogs.Count == 0 && Device.Crashes.Count == 0 && DateTime.UtcNow < end;)
                Device.Pump(20, 500);
            // The lock is released before any assert, so a failing assert does not leave the
            // database file locked for the tests that run later.
            raw.sqlite3_exec(other, "ROLLBACK");
            raw.sqlite3_close(other);

            AndroidTestHost.AssertNoCrash();
            Assert.IsType<TransitionEditorDialog>(Device.CurrentActivity);
            Assert.Contains("\"" + Strings.Error + "\"", Screen.Describe());
            Driver.DialogButton("positive");
            Driver.Back();
            Assert.Equal(Result.Canceled, result.Result.ResultCode);
        }

        /// <summary>
        /// Gives the transition code a fresh WorkContext over the test database on each call, and
        /// the mapping model of WorkContext.
        /// </summary>
        private sealed class WorkData : IDataContextProvider
        {
            private readonly DbInternal _db;

            public WorkData(DbInternal db) => _db = db;

            public DataContext CreateDataContext() => new WorkContext(_db);

            public IMetaModel GetMetaModel() => _db.MappingSource.GetModel(typeof(WorkContext));
        }
    }
}
