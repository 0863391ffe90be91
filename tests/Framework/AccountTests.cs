using System;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.Utility;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Framework
{
    [Collection("Framework")]
    public class AccountTests
    {
        public AccountTests()
        {
            FrameworkTestHost.EnsurePlatform();
        }

        [Fact]
        public void AccountIsStoredInSettingsAndReadBackByTheNextStart()
        {
            var settings = new InMemorySettings();
            var first = new TestTouchApp(new TestDatabaseController(), settings);
            var account = first.CreateTouchAppAccount("https://service.example", "SYS1");
            account.UserName = "ALAIN";

            Assert.Equal("1", settings.GetSubGroup("Accounts").Get("Ids"));

            var next = new TestTouchApp(new TestDatabaseController(), settings);
            var loaded = Assert.Single(next.Accounts);
            Assert.Equal(account.AccountId, loaded.AccountId);
            Assert.Equal("https://service.example", loaded.ServiceUrl);
            Assert.Equal("SYS1", loaded.SystemId);
            Assert.Equal("ALAIN", loaded.UserName);
            Assert.Equal(0, loaded.DeviceId);
        }

        [Fact]
        public async Task ActivatingWithoutPasswordIsRefused()
        {
            var app = new TestTouchApp(new TestDatabaseController(), new InMemorySettings());

            await Assert.ThrowsAsync<InvalidOperationException>(() => app.ActivateNewAccount("https://service.example", "SYS1", "ALAIN", " "));
            Assert.Null(app.CurrentSession);
        }
    }
}
