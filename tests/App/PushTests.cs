using System.Collections.Generic;
using System.Linq;
using Android.StandIn;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.App
{
    /// <summary>Job 25: a push message reaches the app's messaging service, which asks the server for the new work.</summary>
    [Collection("App")]
    public class PushTests
    {
        private readonly Phone _phone;

        public PushTests(Phone phone)
        {
            _phone = phone;
            phone.Use();
        }

        [Fact]
        public void APush_StartsASyncWithTheServer()
        {
            int Syncs() => _phone.Server.Requests.Count(x => x.Contains("SynchronizeNow") || x.Contains("SignAndFetch"));
            var before = Syncs();

            Assert.True(Push.Deliver(new Dictionary<string, string> { ["message"] = "New work assigned" }));

            Android.RemoteAssistanceTests.WaitFor(() => Syncs() > before);
        }
    }
}
