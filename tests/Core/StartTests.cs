using System;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Database;
using WelriVio.Framework;
using WelriVio.Framework.Parameters;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Core
{
    [Collection("Core")]
    public class StartTests
    {
        public StartTests()
        {
            CorePlatform.Install();
        }

        [Fact]
        public async Task NewAccount_LogsIn_Activates_SyncsFirstTime_ShowsTheWorkOrders_AndLogsOut()
        {
            using (var server = new StubServerProcess())
            using (var ui = new UiThread())
            {
                var settings = new InMemorySettings();
                var app = await ui.Run(() => Task.FromResult(CoreApp.Create(settings, TestDouble<IDialogService>.Create())));

                var account = await ui.Run(() => app.ActivateNewAccount(server.Url, "MWO", "TECH1", "welcome1"));
                await app.DataReady.Within(60, "the first sync");

                Assert.True(account.IsActivated);
                Assert.Equal(account.DeviceId.ToString(), settings.GetSubGroup("Accounts").GetSubGroup(account.AccountId.ToString()).Get("DeviceId", null));
                var session = app.CurrentSession;
                Assert.True(session.IsInitialized);
                Assert.True(session.TryResolve(out IAppParameters _));
                Assert.True(session.TryResolve(out IUser user));
                Assert.Equal("TECH1", user.UserId);
                Assert.True(session.TryResolve(out IAppPermissions _));
                Assert.True(session.TryResolve(out IMetaModel _));
                Assert.True(session.TryResolve(out IWorkOrderMonitor _));
                Assert.True(session.TryResolve(out IDataHandler data));

                var workOrder = await data.GetWorkTaskDetailsAsync(1);
                Assert.Equal(2001, workOrder.WoNo);
                Assert.Equal("Seal leaking on main pump", workOrder.JtTask.Description);
                Assert.Contains((await data.GetTaskObjectsAsync("TECH1")), x => x.WorkTask.WoNo == 2003);

                await ui.Run(() => app.LogoutAsync());
                await app.SessionEnded.Within(10, "the end of the session");
                Assert.Null(app.CurrentSession);
                Assert.Empty(ui.Errors);
            }
        }

        [Fact]
        public async Task WrongPassword_EndsInTheAppsMessage_WithoutASession()
        {
            using (var server = new StubServerProcess())
            using (var ui = new UiThread())
            {
                var app = await ui.Run(() => Task.FromResult(CoreApp.Create(new InMemorySettings(), TestDouble<IDialogService>.Create())));

                var error = await Assert.ThrowsAnyAsync<Exception>(() => ui.Run(() => app.ActivateNewAccount(server.Url, "MWO", "TECH1", "wrong")));

                Assert.IsNotType<NullReferenceException>(error);
                Assert.Contains("password", error.Message, StringComparison.OrdinalIgnoreCase);
                Assert.Null(app.CurrentSession);
                Assert.DoesNotContain(app.Accounts, x => x.IsActivated);
                Assert.Empty(ui.Errors);
            }
        }

        [Fact]
        public async Task RefusedDevice_EndsInTheAppsMessage_AndEndsTheSession()
        {
            using (var server = new StubServerProcess())
            using (var ui = new UiThread())
            {
                var dialogs = TestDouble<IDialogService>.Create();
                var app = await ui.Run(() => Task.FromResult(CoreApp.Create(new InMemorySettings(), dialogs)));
                var account = await ui.Run(() => app.ActivateNewAccount(server.Url, "MWO", "TECH1", "welcome1"));
                await app.DataReady.Within(60, "the first sync");

                await server.DeactivateDevice(account.DeviceId.Value);
                await ui.Run(() => { app.RequestSync(); return Task.CompletedTask; });

                await app.SessionEnded.Within(60, "the end of the session");
                var alert = TestDouble<IDialogService>.Of(dialogs).Calls.Single(x => x.Name == nameof(IDialogService.Alert));
                Assert.Equal(WelriVio.UI.Properties.Resources.DeviceDeactivated, alert.Args[0]);
                Assert.False(account.IsActivated);
                Assert.Empty(ui.Errors);
            }
        }
    }
}
