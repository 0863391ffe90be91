/*
 * Supplies what sync tests need to run a SyncService. That is a test row type and context, sync
 * storage over a fresh SQLite database, comms whose account points at a given service URL in dev
 * mode, and an event recorder. SyncTestDataHandler creates its database and seeds one DatabaseInfo
 * row when constructed. SyncTestComms logs in offline with a fixed test account. SyncEventLog
 * turns the service's SyncEnded events into tasks that a test awaits one sync at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Cloud.Client;
using Weltador.Mobile.MWorkOrder.Tests.Database;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Services.Comm.TouchApps;
using WelriVio.Services.Sync;
using WelriVio.Utility;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Services
{
    /// <summary>
    /// The comms keep one current server context for the process, so these tests run alone.
    /// </summary>
    [CollectionDefinition("Sync", DisableParallelization = true)]
    public class SyncCollection
    {
    }

    [Table]
    [Index(Name = "ix_sync_test_item", Columns = "Code", Unique = true)]
    public class SyncTestItemRow : RemoteRow
    {
        private string _code;
        private string _description;

        public SyncTestItemRow() : base("sync_test_item")
        {
        }

        [Column(Storage = "_code", MaxLength = 20)]
        public string Code { get => _code; set => SetProperty(ref _code, value); }

        [Column(Storage = "_description", MaxLength = 100)]
        public string Description { get => _description; set => SetProperty(ref _description, value); }
    }

    public class SyncTestContext : DataContext
    {
        public SyncTestContext(DbInternal db) : base(db)
        {
        }

        public Table<SyncTestItemRow> Items => GetTable<SyncTestItemRow>();
    }

    /// <summary>
    /// The sync storage over a test database, as the framework's SyncDataHandler does it over the
    /// user's database.
    /// </summary>
    internal sealed class SyncTestDataHandler : SyncDataHandlerBase
    {
        /// <summary>
        /// A field initializer runs before the base constructor, so the database already exists if
        /// the base constructor calls GetDataContext.
        /// </summary>
        private readonly DbInternal _db = DatabaseTestHost.CreateDatabase<SyncTestContext>();

        public SyncTestDataHandler() : base(SyncTestHost.Logger)
        {
            var ctx = CreateContext();
            // Seeds the database info row with an activated user, a password hash and a version.
            ctx.DatabaseInfos.InsertOnSubmit(new DatabaseInfo { ActivatedUser = "TESTER", PasswordHash = "x", Version = "1" });
            ctx.SubmitChanges(false);
        }

        /// <summary>
        /// Each call returns a new context over the same database.
        /// </summary>
        public SyncTestContext CreateContext() => new SyncTestContext(_db);

        protected override DataContext GetDataContext() => CreateContext();

        protected override void ReloadMetaModel()
        {
        }
    }

    internal static class SyncTestHost
    {
        public static ILogger Logger => LoggerManager.Instance.Logger;
    }

    /// <summary>
    /// The app's comms against the test server: dev mode, so no sign-in call is made.
    /// </summary>
    internal sealed class SyncTestComms : TouchAppsCommsBase
    {
        public SyncTestComms(string serviceUrl) : base(SyncTestHost.Logger)
        {
            // Dev mode is set before LoginOffline, so the login below runs in it.
            DevMode = true;
            // Only the service URL comes from the caller; the other account values are fixed for
            // the tests.
            Account = new TestAccount { ServiceUrl = serviceUrl, SystemId = "SYS", UserName = "TESTER", DeviceId = 7 };
            LoginOffline(Account, "secret");
        }

        public TestAccount Account { get; }

        protected override ClientInfo GetClientInfo() => new ClientInfo { AppName = "mWorkOrder" };

        protected override void PrepareActivateResource(ActivateResource resource)
        {
        }

        /// <summary>
        /// Always true, whatever the machine's network state.
        /// </summary>
        protected override bool IsInternetAvailable() => true;

        internal sealed class TestAccount : ITouchAppsAccount
        {
            public string ServiceUrl { get; set; }
            public string SystemId { get; set; }
            public string UserName { get; set; }
            public string UserDisplayName { get; set; }
            public IdentityProvider IdentityProvider { get; set; }
            public int? DeviceId { get; set; }
            public bool PinAuthentication { get; set; }
            public string ScopeId { get; set; }
            public string BrandingCode { get; set; }
        }
    }

    /// <summary>
    /// Records the events of a SyncService and lets a test wait for the end of its next sync.
    /// </summary>
    internal sealed class SyncEventLog
    {
        private readonly List<SyncEventType> _events = new List<SyncEventType>();
        private TaskCompletionSource<bool> _ended = new TaskCompletionSource<bool>();

        public SyncEventLog(SyncService service)
        {
            // Records every event type in arrival order under the lock; only SyncEnded completes
            // the current wait task.
            service.SyncEvent += (sender, e) =>
            {
                lock (_events)
                    _events.Add(e.EventType);
                if (e.EventType == SyncEventType.SyncEnded)
                    _ended.TrySetResult(true);
            };
        }

        /// <summary>
        /// Returns a copy, so a test can inspect it while syncs keep adding events.
        /// </summary>
        public SyncEventType[] Events
        {
            get { lock (_events) return _events.ToArray(); }
        }

        /// <summary>
        /// Waits up to 30 s for a SyncEnded not yet consumed, then puts in a fresh task, so each
        /// call consumes one SyncEnded. A SyncEnded that came before the call completes it at once,
        /// but two SyncEnded events before one call count as one.
        /// </summary>
        public async Task WaitForSyncEnd()
        {
            var ended = _ended.Task;
            // Assert.Same checks that the ended task, not the delay, finished first.
            Assert.Same(ended, await Task.WhenAny(ended, Task.Delay(TimeSpan.FromSeconds(30))));
            _ended = new TaskCompletionSource<bool>();
        }
    }
}
