using System;
using System.Collections.Generic;
using System.Linq;
using Android.StandIn;
using Unity;
using Weltador.Mobile.MWorkOrder.Tests.Core;
using Weltador.Mobile.MWorkOrder.Tests.Framework;
using WelriVio.Framework.Services;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Android
{
    /// <summary>
    /// Job 25: the device registers its push handle with the server; a push that arrives is shown
    /// as a notification and asks the session for the sync that brings the new work.
    /// </summary>
    [Collection("Android")]
    public class PushNotificationTests
    {
        [Fact]
        public void ThePushHandleIsRegisteredAndAPushAsksForASync()
        {
            using var server = new StubServerProcess();
            using var device = AndroidTestHost.Start();
            using var account = new ActivatedAccount(device, 7308, server.Url);
            var push = new PushNotificationService(account.App, FrameworkTestHost.Logger);
            device.Container.RegisterInstance<IPushNotificationService>(push);

            AndroidTestHost.Await(() => push.Update());
            var registration = account.Settings.GetSubGroup("Accounts").GetSubGroup(account.Id.ToString()).GetSubGroup("PushRegistration");
            RemoteAssistanceTests.WaitFor(() => registration.Get("RegistrationId") != null);
            Assert.Equal(push.GetPushHandle(), registration.Get("PnsHandle"));

            var requests = account.App.SyncRequests;
            Assert.True(Push.Deliver(new Dictionary<string, string> { ["message"] = "New work assigned" }));
            Assert.Equal("New work assigned", Assert.Single(Device.Notifications).Title);
            Assert.Equal(requests + 1, account.App.SyncRequests);
            AndroidTestHost.AssertNoCrash();
        }
    }
}
