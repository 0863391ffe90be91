using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Android.StandIn;
using Weltador.Mobile.MWorkOrder.Tests.App;
using WelriVio.RemoteAssistance;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Android
{
    /// <summary>
    /// A call from another user reaches the app's push service and the call screen; cancelled by the caller,
    /// the screen closes and a missed call shows, whose notification opens the recent calls and the contacts to call back; accepted, a call
    /// opens the call of its session with its caller; declined, the screen closes.
    /// </summary>
    [Collection("App")]
    public class RemoteAssistanceTests
    {
        private readonly Phone _phone;

        public RemoteAssistanceTests(Phone phone)
        {
            _phone = phone;
            phone.Use();
        }

        [Fact]
        public void AMissedCallIsCalledBackAndAnIncomingCallIsAcceptedAndTheNextOneDeclined()
        {
            var missed = FromExpert("CreateSession", "{\"ToUserId\":\"TECH1\"}");
            Push(missed, "VIDEO_REQUESTED");
            Phone.WaitFor("IncomingCallActivity");
            Push(missed, "VIDEO_REQUEST_CANCELLED");
            Phone.WaitForText("notification: \"Missed call\" Expert");
            Driver.TapNotification("Missed call");
            Phone.WaitFor("RemoteAssistanceTabActivity");
            Phone.WaitForText("[0] \"EXPERT1\\n");
            Driver.Tap("Contacts");
            Phone.WaitForText("EXPERT1");
            Driver.Tap("EXPERT1");
            Phone.WaitFor("OutgoingCallActivity");
            Driver.Tap("ignore_call_button");
            WaitFor(() => Log().FirstOrDefault() == "TECH1 Cancelled");
            Assert.Equal(new[] { "TECH1 Cancelled", "TECH1 Requested", "EXPERT1 Requested" }, Log());

            var first = FromExpert("CreateSession", "{\"ToUserId\":\"TECH1\"}");
            Push(first, "VIDEO_REQUESTED");
            Phone.WaitFor("IncomingCallActivity");
            Assert.NotNull(Driver.Find("Expert"));
            Driver.Tap("accept_call_button");
            Phone.WaitFor("OngoingCallActivity");
            var call = (OngoingCallActivity)Device.CurrentActivity;
            Assert.Equal(((string)first["SessionId"], "Expert"), (call.SessionId, call.CallerName));
            Driver.Tap("end_call_button");

            Push(FromExpert("CreateSession", "{\"ToUserId\":\"TECH1\"}"), "VIDEO_REQUESTED");
            Phone.WaitFor("IncomingCallActivity");
            Driver.Tap("decline_call_button");
            Phone.WaitFor("RemoteAssistanceTabActivity");
            Assert.Equal(new[] { "EXPERT1 Declined", "EXPERT1 Requested", "EXPERT1 Accepted", "EXPERT1 Requested" }, Log().Take(4));
        }

        /// <summary>The server's call log as EXPERT1 sees it, newest first: caller and event.</summary>
        private IEnumerable<string> Log() => FromExpert("RecentCallLogs", null)["value"].AsArray().Select(x => (string)x["FromFndUserId"] + " " + (string)x["EventTypeDb"]).ToList();

        private static void Push(JsonObject call, string category)
        {
            var notification = new JsonObject
            {
                ["NotificationCategory"] = category,
                ["RequestId"] = (string)call["RequestId"],
                ["SessionId"] = (string)call["SessionId"],
                ["SessionToken"] = (string)call["SessionToken"],
                ["FromUserInfo"] = new JsonObject { ["FndUserId"] = "EXPERT1", ["FndUserName"] = "Expert" },
            };
            Assert.True(global::Android.StandIn.Push.Deliver(new Dictionary<string, string> { ["remote_assistance"] = notification.ToJsonString() }));
        }

        /// <summary>The other side of the call: the user EXPERT1 at the server's remote-assistance service (a call to TECH1, the call log).</summary>
        private JsonObject FromExpert(string name, string body) => _phone.Server.Call("EXPERT1", "RemoteAssistance.svc/" + name, body).AsObject();

        internal static void WaitFor(Func<bool> condition)
        {
            var end = DateTime.UtcNow.AddSeconds(20);
            while (!condition() && DateTime.UtcNow < end)
                Device.Pump(20, 500);
            Assert.True(condition(), Screen.Describe());
        }
    }
}
