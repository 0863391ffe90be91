using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using Android.StandIn;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.App
{
    /// <summary>
    /// Job 25: a push message reaches the app's messaging service, whose sync brings the work the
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
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(Path.GetDirectoryName(_phone.Server.Dll), "..", "..", "..", "data.json")))["tables"];
            using (var client = new HttpClient())
                foreach (var table in new[] { "active_work_order", "jt_task", "jt_task_resource", "mobile_work_order", "jt_execution_instance" })
                    foreach (var row in data[table].AsArray().Select(x => x.AsObject()).Where(x => (int?)x["wo_no"] == 2002 || (int?)x["task_seq"] == 3002))
                    {
                        var copy = JsonNode.Parse(row.ToJsonString()).AsObject();
                        foreach (var (key, value) in new Dictionary<string, JsonNode> { ["wo_no"] = 2009, ["task_seq"] = 3009, ["task_resource_seq"] = 30090, ["mobile_work_order_seq"] = 9, ["resource_activity_seq"] = 4009, ["objstate"] = "ASSIGNED", ["state"] = "Assigned" })
                            if (copy.ContainsKey(key))
                                copy[key] = value;
                        client.PostAsync(_phone.Server.Url + "/stub/insert?table=" + table + "&send=true", new StringContent(copy.ToJsonString())).Result.EnsureSuccessStatusCode();
                    }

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
