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

        /// <summary>
        /// The start with OpenID: the provider signs the user in and the offline PIN is set; after a logout
        /// and a new start the PIN unlocks the account. The server refuses the stored access token to the
        /// calls the start makes at once: one token renewal serves them all.
        /// </summary>
        [Fact]
        public void OpenId_ActivatesWithAPin_AndANewStartUnlocksWithIt()
        {
            // The sessions started here run on the phone's loop, not on xunit's context of the test
            // method (which waits for their endless work when the test ends).
            Device.Loop.Attach();
            Phone.FromDrawer("Logout", "MWOLogin");
            Driver.Tap("Deactivate");
            Driver.Tap("Proceed");
            foreach (var prompt in new[] { "offline work mode", "Re-Enter Pin-Code" })
            {
                Phone.WaitForText(prompt);
                Driver.Type("pincode", "1234");
                Driver.Tap("button_save");
            }
            Phone.WaitForText("New work assignments");
            Driver.DialogButton("Cancel");
            Phone.FromDrawer("Logout", "MWOLogin");
            var tokens = _phone.Server.Count("POST /openid/token");

            _phone.Start();
            _phone.LogIn("1234");
            Phone.WaitForText("New work assignments");
            Driver.DialogButton("Cancel");
            Assert.Equal(tokens + 1, _phone.Server.Count("POST /openid/token"));
            Assert.Empty(Device.Crashes);
        }
    }
}
