/*
 * Runs the app's start against a stub server process on a dedicated UI thread and checks how a
 * device the server refuses is handled. Each test creates its own server and app with in-memory
 * settings and a recording dialog service. It activates an account, then waits on the app's tasks
 * with a 60-second limit.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Core
{
    /// <summary>The error path of the portable start against stubs/Server: a device the server refuses.</summary>
    [Collection("Core")]
    public class StartTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the platform is installed before every
        /// test.
        /// </summary>
        public StartTests()
        {
            CorePlatform.Install();
        }

        [Fact]
        public async Task RefusedDevice_EndsInTheAppsMessage_AndEndsTheSession()
        {
            using (var server = new StubServerProcess())
            using (var ui = new UiThread())
            {
                // The test double records every call, so the alert shown later can be picked out
                // by name.
                var dialogs = TestDouble<IDialogService>.Create();
                var app = await ui.Run(() => Task.FromResult(CoreApp.Create(new InMemorySettings(), dialogs)));
                var account = await ui.Run(() => app.ActivateNewAccount(server.Url, "MWO", "TECH1", "welcome1"));
                await app.DataReady.Within(60, "the first sync");

                // The device is deactivated on the server only after the first sync has finished,
                // so the refusal arrives with the next requested sync.
                await server.DeactivateDevice(account.DeviceId.Value);
                await ui.Run(() => { app.RequestSync(); return Task.CompletedTask; });

                await app.SessionEnded.Within(60, "the end of the session");
                var alert = TestDouble<IDialogService>.Of(dialogs).Calls.Single(x => x.Name == nameof(IDialogService.Alert));
                // The alert's first argument is the device-deactivated text. The account is no
                // longer activated, and no exception reached the UI thread.
                Assert.Equal(WelriVio.UI.Properties.Resources.DeviceDeactivated, alert.Args[0]);
                Assert.False(account.IsActivated);
                Assert.Empty(ui.Errors);
            }
        }

        [Fact]
        public async Task AnActivation_LeavesTheUserNameOfAnAccountLeftFromARefusedOne()
        {
            using (var server = new StubServerProcess())
            using (var ui = new UiThread())
            {
                var app = await ui.Run(() => Task.FromResult(CoreApp.Create(new InMemorySettings(), TestDouble<IDialogService>.Create())));
                // Activation with a wrong password throws yet still leaves one account behind,
                // which Single picks up.
                await Assert.ThrowsAnyAsync<Exception>(() => ui.Run(() => app.ActivateNewAccount(server.Url, "MWO", "EXPERT1", "wrong")));
                var refused = app.Accounts.Single();

                var account = await ui.Run(() => app.ActivateNewAccount(server.Url, "MWO", "TECH1", "welcome1"));
                await app.DataReady.Within(60, "the first sync");
                await ui.Run(() => app.LogoutAsync());

                // Activating again under another user leaves the refused account's user name
                // unchanged.
                Assert.Equal("EXPERT1", refused.UserName);
                Assert.Equal("TECH1", account.UserName);
            }
        }
    }
}
