using System.Linq;
using Android.StandIn;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.App
{
    [Collection("App")]
    public class StartTests
    {
        private readonly Phone _phone;

        public StartTests(Phone phone)
        {
            _phone = phone;
            phone.Use();
        }

        [Fact]
        public void TheStart_LogsIn_SyncsFirst_AndListsTheWorkOrders()
        {
            Assert.Contains("Connect", _phone.LoginScreen);
            Assert.Equal(new[] { "SyncMonitor", "ExecutionInstanceList" }, Phone.Seen.Take(2));
            Assert.Contains("Seal leaking on main pump", _phone.FirstScreen);
            Assert.Contains("New work assignments are available", _phone.FirstScreen);
        }
    }
}
