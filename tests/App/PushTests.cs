using System.Collections.Generic;
using Android.StandIn;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.App
{
    /// <summary>
    /// A push message reaches the app's messaging service, whose sync brings the work the
    /// back office just assigned, and the app tells of the new work.
    /// </summary>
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
        public void APush_BringsTheNewlyAssignedWork()
        {
            // The back office assigns a copy of work order 2002 as work order 2009 (task 3009).
            _phone.Server.AssignCopyOf2002(9);

            // The start registered the device's push handle with the server.
            var accounts = WelriVio.Utility.AppDataSettings.Current.GetSubGroup("Accounts");
            Assert.NotNull(accounts.GetSubGroup(accounts.Get("Ids")).GetSubGroup("PushRegistration").Get("RegistrationId"));

            Assert.True(Push.Deliver(new Dictionary<string, string> { ["message"] = "New work assigned" }));

            Phone.WaitForText("New work assignments are available");
            // The work order list open behind the notice has already reloaded with it.
            Phone.WaitForText("2009 | 3009 | Assigned");
            Driver.DialogButton("New work assignments");
            Phone.WaitForText("2009 | 3009 | Assigned");
        }
    }
}
