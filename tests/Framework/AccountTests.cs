/*
 * Activating an account with a password of only whitespace throws InvalidOperationException, and
 * the app is left with no session and no stored accounts.
 */
using System;
using System.Threading.Tasks;
using WelriVio.Utility;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Framework
{
    [Collection("Framework")]
    public class AccountTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the platform setup runs before every test.
        /// </summary>
        public AccountTests()
        {
            FrameworkTestHost.EnsurePlatform();
        }

        [Fact]
        public async Task ActivatingWithoutPasswordIsRefused()
        {
            var app = new TestTouchApp(new TestDatabaseController(), new InMemorySettings());

            await Assert.ThrowsAsync<InvalidOperationException>(() => app.ActivateNewAccount("https://service.example", "SYS1", "ALAIN", " "));
            Assert.Null(app.CurrentSession);
            Assert.Empty(app.Accounts);
        }
    }
}
