using System;
using System.Linq;
using System.Threading.Tasks;
using Prism.Events;
using WelriVio.Framework;
using WelriVio.Utility;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Framework
{
    [Collection("Framework")]
    public class SessionTests
    {
        public SessionTests()
        {
            FrameworkTestHost.EnsurePlatform();
        }

        [Fact]
        public async Task OfflineLoginStartsASessionWhoseServicesTheResolverHandsOut()
        {
            // An account activated on an earlier start: the device id the server gave is in the settings.
            var settings = new InMemorySettings();
            var accounts = settings.GetSubGroup("Accounts");
            accounts.Set("Ids", "7201");
            var stored = accounts.GetSubGroup("7201");
            stored.Set("Id", "7201");
            stored.Set("ServiceUrl", "http://localhost:9");
            stored.Set("SystemId", "SYS1");
            stored.Set("UserName", "ALAIN");
            stored.Set("DeviceId", "42");

            var db = new TestDatabaseController();
            db.DeleteDatabase(7201);
            db.CreateDatabaseForUser(7201, "ALAIN", "secret");
            var app = new TestTouchApp(db, settings);
            var account = app.Accounts.Single();
            Assert.True(account.IsActivated);
            Resolver.Handler = app;
            try
            {
                await Assert.ThrowsAsync<InvalidOperationException>(() => app.Login(account, " "));

                await app.Login(account, "secret");

                Assert.Same(account, app.CurrentAccount);
                Assert.Equal("ALAIN", app.CurrentSession.UserName);
                Assert.True(app.CurrentSession.IsInitialized);
                Assert.Equal(7201, db.ConnectedDatabaseId);
                var events = Resolver.Resolve<IEventAggregator>();
                Assert.Same(events, app.CurrentSession.Resolve(typeof(IEventAggregator)));
                Assert.True(Resolver.TryResolve(out ISyncController sync));
                Assert.Same(app, sync);
                Assert.Same(app, Resolver.Resolve<ITouchApp>());

                await Assert.ThrowsAsync<InvalidOperationException>(() => app.Login(account, "secret"));

                await app.LogoutAsync();
                Assert.Null(app.CurrentSession);
                Assert.Null(app.CurrentAccount);
                Assert.Equal(-1, db.ConnectedDatabaseId);
                Assert.False(Resolver.TryResolve(out IEventAggregator _));
            }
            finally
            {
                db.DeleteDatabase(7201);
            }
        }
    }
}
