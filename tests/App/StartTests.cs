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
        public void TheStart_LogsIn_SyncsFirst_OpensHome_AndListsTheWorkOrders()
        {
            Assert.Contains("Connect", _phone.LoginScreen);
            Assert.Equal(new[] { "SyncMonitor", "TabbedHomeScreen" }, Phone.Seen.Take(2));
            Assert.Contains("New work assignments are available", _phone.FirstScreen);
            Assert.Contains("Seal leaking on main pump", Screen.Describe());
        }
    }
}
