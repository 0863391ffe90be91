using System;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using Android.StandIn;
using Unity;
using Weltador.Mobile.MWorkOrder.Tests.Core;
using Weltador.Mobile.MWorkOrder.Tests.Framework;
using WelriVio.Database;
using WelriVio.Framework;
using WelriVio.Framework.App;
using WelriVio.Framework.RemoteAssistance;
using WelriVio.Framework.UI.RemoteAssistance;
using WelriVio.RemoteAssistance;
using WelriVio.UI.Navigation;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Android
{
    /// <summary>
    /// The device activated on stubs/Server as TECH1 on this start, as the login screen's Connect does it;
    /// the account's id (and database) follows the given one.
    /// </summary>
    internal sealed class ActivatedAccount : IDisposable
    {
        private readonly TestDatabaseController _db = new TestDatabaseController();
        private readonly int _id;

        public ActivatedAccount(AndroidSession device, int id, string serverUrl)
        {
            // An account the device once started but never activated: the new one's id (and database) follows it.
            var settings = new InMemorySettings();
            var accounts = settings.GetSubGroup("Accounts");
            accounts.Set("Ids", id.ToString());
            accounts.GetSubGroup(id.ToString()).Set("Id", id.ToString());
            _db.DeleteDatabase(id + 1);
            device.Container.RegisterInstance<ISettings>(settings);
            device.Container.RegisterInstance<IDatabaseController>(_db);
            device.Container.RegisterInstance<IDataContextProvider>(_db);
            device.Container.RegisterInstance<AppRegistration>(new TestRegistration());
            device.Container.RegisterInstance<ISystemNavigator>(new RecordingNavigator());
            App = new AndroidTouchApp(device.Container, _db, settings);
            Resolver.Handler = App;
            AndroidTestHost.Await(() => App.ActivateNewAccount(serverUrl, "MWO", "TECH1", "welcome1"));
            _id = App.CurrentAccount.AccountId;
        }

        public AndroidTouchApp App { get; }

        public void Dispose()
        {
            if (App.CurrentSession != null)
                AndroidTestHost.Await(() => App.LogoutAsync());
            _db.DeleteDatabase(_id);
        }
    }

    /// <summary>Job 24: a call from another user reaches the call screen; accepted, it opens the call of its session; declined, the screen closes.</summary>
    [Collection("Android")]
    public class RemoteAssistanceTests
    {
        [Fact]
        public void AnIncomingCallIsAcceptedAndTheNextOneDeclined()
        {
            using var server = new StubServerProcess();
            using var device = AndroidTestHost.Start();
            using var account = new ActivatedAccount(device, 7306, server.Url);
            AndroidTestHost.Launch<HostActivity>();
            var service = (IRemoteAssistanceService)account.App.Resolve(typeof(IRemoteAssistanceService));
            var calls = new RemoteAssistanceDialogManager(device.Container.Resolve<IActivityService>(), device.Container.Resolve<IDialogService>(), service);

            var first = CallFromExpert(server);
            AndroidTestHost.OnUi(() => calls.HandlePushNotification(Notification(first)));
            Assert.True(Device.CurrentActivity is IncomingCallActivity, Screen.Describe());
            Assert.NotNull(Driver.Find("Expert"));
            Driver.Tap("accept_call_button");
            WaitFor(() => Device.CurrentActivity is OngoingCallActivity);
            Assert.Equal((string)first["SessionId"], ((OngoingCallActivity)Device.CurrentActivity).SessionId);
            Assert.Equal((string)first["SessionToken"], service.Session.SessionToken);
            Driver.Tap("end_call_button");
            Assert.Null(service.Session);

            AndroidTestHost.OnUi(() => calls.HandlePushNotification(Notification(CallFromExpert(server))));
            Driver.Tap("decline_call_button");
            WaitFor(() => !(Device.CurrentActivity is IncomingCallActivity));
            Assert.False(Device.CurrentActivity is OngoingCallActivity);
            Assert.Null(service.Session);
            AndroidTestHost.AssertNoCrash();
        }

        private static RemoteAssistanceNotification Notification(JsonObject call) => new RemoteAssistanceNotification
        {
            NotificationCategory = RemoteAssistanceNotificationCategory.VideoRequested,
            RequestId = (string)call["RequestId"],
            SessionId = (string)call["SessionId"],
            SessionToken = (string)call["SessionToken"],
            FromUserInfo = new RemoteAssistanceUserInfo { FndUserId = "EXPERT1", FndUserName = "Expert" },
        };

        /// <summary>The other side of the call: the user EXPERT1 asks the server's remote-assistance service for a call to TECH1.</summary>
        private static JsonObject CallFromExpert(StubServerProcess server)
        {
            using var client = new HttpClient();
            using var request = new HttpRequestMessage(HttpMethod.Post, server.Url + "/mob/projection/v1/RemoteAssistance.svc/CreateSession");
            request.Headers.Add("X-WELTADORCloud-Authorization", "authenticate:MWO^EXPERT1^welcome1");
            request.Content = new StringContent("{\"ToUserId\":\"TECH1\"}", Encoding.UTF8, "application/json");
            using var response = client.Send(request);
            response.EnsureSuccessStatusCode();
            return JsonNode.Parse(response.Content.ReadAsStream()).AsObject();
        }

        internal static void WaitFor(Func<bool> condition)
        {
            var end = DateTime.UtcNow.AddSeconds(20);
            while (!condition() && DateTime.UtcNow < end)
                Device.Pump(20, 500);
            Assert.True(condition(), Screen.Describe());
        }
    }
}
