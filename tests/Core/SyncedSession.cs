/*
 * A class fixture that starts a stub server, a UI thread and one app, activates an account and
 * waits for the first sync. The tests of a class then share that session. xUnit calls
 * InitializeAsync before the tests and DisposeAsync after them; disposal logs out if a session
 * exists, then disposes the UI thread and the server.
 */
using System;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Framework;
using WelriVio.Services.Sync;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Core
{
    /// <summary>
    /// One app logged in to stubs/Server after its first sync, shared by the tests of a class.
    /// </summary>
    public sealed class SyncedSession : IAsyncLifetime
    {
        private StubServerProcess _server;

        internal UiThread Ui { get; private set; }

        internal CoreApp App { get; private set; }

        internal StubServerProcess Server => _server;

        /// <summary>
        /// Runs a sync on the UI thread and fails if it takes more than 60 seconds.
        /// </summary>
        internal Task Sync() => Ui.Run(() => App.SyncNow()).Within(60, "the sync");

        /// <summary>
        /// Runs a change with the app's sync switched off, so what it queues is seen before it goes.
        /// </summary>
        internal async Task WithoutSync(Func<Task> change)
        {
            // Sync is switched off and on through the UI thread. The finally block turns it back
            // on even if the change throws, so later tests on the shared session still sync.
            var sync = Resolve<SyncService>();
            await Ui.Run(() => { sync.IsSyncEnabled = false; return Task.CompletedTask; });
            try
            {
                await change();
            }
            finally
            {
                await Ui.Run(() => { sync.IsSyncEnabled = true; return Task.CompletedTask; });
            }
        }

        internal IDataHandler Data => App.CurrentSession.Resolve<IDataHandler>();

        /// <summary>
        /// Both members go through App.CurrentSession, the session activated in InitializeAsync,
        /// and so depend on it still being logged in.
        /// </summary>
        internal T Resolve<T>() => (T)App.CurrentSession.Resolve(typeof(T));

        public async Task InitializeAsync()
        {
            CorePlatform.Install();
            _server = new StubServerProcess();
            Ui = new UiThread();
            App = await Ui.Run(() => Task.FromResult(CoreApp.Create(new InMemorySettings(), TestDouble<IDialogService>.Create())));
            await Ui.Run(() => App.ActivateNewAccount(_server.Url, "MWO", "TECH1", "welcome1"));
            await App.DataReady.Within(60, "the first sync");
        }

        public async Task DisposeAsync()
        {
            // The null checks let disposal run after a start that failed before these were all
            // set.
            if (App?.CurrentSession != null)
                await Ui.Run(() => App.LogoutAsync());
            Ui?.Dispose();
            _server?.Dispose();
        }
    }
}
