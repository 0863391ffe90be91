/*
 * Drives the app on the shared Phone fixture through screens opened from the side menu of the work
 * order list: stock, outgoing stock moves, pool tasks, an object's historical tasks, the new work
 * wizard and camera barcode scanning. The constructor's Use call makes the test thread the phone's
 * UI thread and returns to the work order list; its first call starts the app and logs in. Each
 * test taps through the UI and checks the screen text; the pool test also reads the server's rows
 * back as another device would. All tests share one app and one server, so a moved stock line or
 * an accepted task stays for the tests that run after.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Android.StandIn;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.App
{
    /// <summary>
    /// Stock, stock moves, pool tasks, historical tasks, the new work
    /// wizard and barcode scanning, each opened from the side menu of the work order list.
    /// </summary>
    [Collection("App")]
    public class StockAndPoolTests
    {
        private readonly Phone _phone;

        public StockAndPoolTests(Phone phone)
        {
            _phone = phone;
            phone.Use();
        }

        /// <summary>The server's rows by table, as the first sync of another device of TECH1 brings them.</summary>
        private ILookup<string, JsonObject> ServerRows()
        {
            // Calls MobileClientRuntime.svc as TECH1 and returns the "value" member of the JSON
            // reply; both calls here pass a body, so they go as POST.
            JsonNode Call(string name, string body) => _phone.Server.Call("TECH1", "MobileClientRuntime.svc/" + name, body)["value"];
            // The device id taken from the first entry of the activation reply is the one that
            // SignAndFetch is then asked for.
            var device = (int)Call("ActivateDevice", "{}")[0]["DeviceId"];
            // Messages without MessageData are skipped. Each MessageData is a JSON string holding
            // one object with a single property, table name to row, and Single throws on any other
            // shape. A table with no rows gives an empty sequence from the lookup, not an error.
            return Call("SignAndFetch?$top=10000", "{\"DeviceId\":" + device + "}").AsArray()
                .Where(x => x["MessageData"] != null)
                .Select(x => JsonNode.Parse((string)x["MessageData"]).AsObject().Single())
                .ToLookup(x => x.Key, x => x.Value.AsObject());
        }

        [Fact]
        public void Stock_ShowsAPartsLocationsAndReservations()
        {
            Phone.FromDrawer("Stock", "StockList");
            Phone.WaitForText("SEAL-100 | 24");
            Driver.Tap("SEAL-100");
            Phone.WaitFor("StockTabs");
            Driver.Tap("Stock locations");
            Phone.WaitForText("WH-A1 | 20 | Main warehouse A1");
            Driver.Tap("Reservations");
            Phone.WaitForText("2001 | 1 | VAN1");
        }

        [Fact]
        public void StockMove_ExecutesAnOutgoingTransportTask()
        {
            Phone.FromDrawer("Move stock", "StockMoveMenu");
            Driver.Tap("Outgoing stock");
            Phone.WaitForText("802 | OIL-5L | 1");
            Driver.DialogButton("802 | OIL-5L | 1");
            Phone.WaitFor("OutgoingStockDetails");
            Driver.Menu("Execute");
            Phone.WaitFor("StockMoveMenu");
            // Home brings back the work order list before the side menu opens Stock.
            Phone.Home();
            Phone.FromDrawer("Stock", "StockList");
            Phone.WaitForText("OIL-5L | 2 | Gear oil 5 l");
        }

        [Fact]
        public void PoolWork_ATaskTaken_JoinsMyWork_AndIsTheUsersAtTheServer()
        {
            Phone.FromDrawer("Pool work", "PoolTasksList");
            Phone.WaitForText("Grease pump bearings");
            Driver.Tap("Grease pump bearings");
            Phone.WaitFor("ExecutionInstanceTabs");
            // The quotes match the whole Accept label, not some other text that merely contains
            // the word.
            Phone.WaitForText("\"Accept\"");
            Driver.Tap("Accept");
            Phone.WaitForText("3004 - Accepted");
            // The sync that sends it brings the task back as the user's new work.
            Phone.WaitForText("New work assignments are available");
            Driver.DialogButton("New work assignments");
            Phone.WaitFor("ExecutionInstanceList");
            Phone.WaitForText("2004 | 3004 | Accepted");

            var server = ServerRows();
            // The server holds exactly one mobile_work_order row for task 3004, and it is of the
            // ASSIGNED type.
            Assert.Equal(new[] { "ASSIGNED" }, server["mobile_work_order"].Where(x => (int)x["task_seq"] == 3004).Select(x => (string)x["assignment_type"]));
            Assert.Contains(server["jt_execution_instance"], x => (int)x["task_seq"] == 3004 && (string)x["objstate"] == "ACCEPTED" && (string)x["resource_id"] == "TECH1");
        }

        [Fact]
        public void HistoricalTasks_OfAnObject()
        {
            Phone.FromDrawer("Objects", "ObjectInfoList");
            Phone.WaitForText("PUMP-01");
            Driver.Tap("PUMP-01");
            Phone.WaitFor("ObjectInfoTabs");
            Driver.Tap("Actions");
            Phone.WaitForText("Historical work orders");
            Driver.Tap("Historical work orders");
            Phone.WaitFor("HistoricalTaskList");
            Phone.WaitForText("1902 | 2902 | Completed | Replace pump coupling");
            // Search matches the items by their summary.
            Driver.Menu("Search");
            Driver.Type("SearchView", "coupling");
            // WaitForText returns the screen once the matching task shows, and that same screen
            // must no longer list the other task.
            Assert.DoesNotContain("Pump vibration check", Phone.WaitForText("Replace pump coupling"));
        }

        [Fact]
        public void NewWork_AssignedToMe_JoinsMyWork()
        {
            Phone.FromDrawer("New work order", "NewWorkPager");
            // "Yes" is the assign-to-me choice; the keep-on-device choice is "Yes@2", as the next
            // test shows.
            Driver.Check("Yes", true);
            Driver.Type("Field_JtTask.Description", "Leaking valve at quay");
            ChoosePump01OnTheObjectPage();
            for (var page = 0; page < 3; page++)
                Driver.Tap("right_btn");
            // Each allocated time field opens a date picker and a time picker: both fall on the
            // same date, from 08:00 to 10:00.
            foreach (var (field, time) in new[] { ("Field_JtExecutionInstance.AllocatedStart", "08:00"), ("Field_JtExecutionInstance.AllocatedFinish", "10:00") })
            {
                Driver.Tap(field);
                Driver.Type("date_picker", "2026-12-20");
                Driver.Type("time_picker", time);
                Driver.DialogButton("OK");
            }
            FinishNewWork("Leaking valve at quay");
            // The server's work order and task numbers replace the phone's own.
            Android.RemoteAssistanceTests.WaitFor(() => Regex.IsMatch(Screen.Describe(), @"\d+ \| \d+ \| Assigned \| Leaking valve at quay"));
        }

        [Fact]
        public void NewWork_KeptOnDevice_StaysKeptWhenAssignToMeIsUndone()
        {
            Phone.FromDrawer("New work order", "NewWorkPager");
            // Keep on the device, then assign to me and take it back: the keep choice still shows and holds.
            Driver.Check("Yes@2", true);
            Driver.Check("Yes", true);
            Driver.Check("No", true);
            Driver.Type("Field_JtTask.Description", "Loose flange on outlet");
            ChoosePump01OnTheObjectPage();
            for (var page = 0; page < 2; page++)
                Driver.Tap("right_btn");
            FinishNewWork("Loose flange on outlet");
        }

        private static void ChoosePump01OnTheObjectPage()
        {
            // The object page is the next page after the first one of the wizard.
            Driver.Tap("right_btn");
            Phone.WaitForText("Object *");
            Driver.Tap("Field_ObjSummary");
            Phone.WaitForText("STATION-1");
            Driver.Tap("PUMP-01");
        }

        /// <summary>Saves the new work, closes both notices (the new work one on top) and finds it on Home.</summary>
        private static void FinishNewWork(string description)
        {
            Driver.Tap("Done");
            Phone.WaitForText("New work assignment created successfully");
            Phone.WaitForText("New work assignments are available");
            // The new work notice is on top, so Cancel closes it first, and Ok then closes the
            // success notice.
            Driver.DialogButton("Cancel");
            Driver.DialogButton("Ok");
            Phone.Home();
            Phone.WaitForText(description);
        }

        [Fact]
        public void Barcode_ScannedWithTheCamera_FiltersTheStock()
        {
            // A fresh name for each run keeps this picture apart from any file left behind by an
            // earlier run.
            var picture = Path.Combine(Path.GetTempPath(), "mwo-barcode-" + System.Guid.NewGuid().ToString("N") + ".pgm");
            // ZXing encodes the text as a Code 128 bit matrix sized from 400 by 80.
            var code = new ZXing.OneD.Code128Writer().encode("SEAL-100", ZXing.BarcodeFormat.CODE_128, 400, 80);
            using (var file = File.Create(picture))
            {
                // A binary PGM (P5) header gives the width, the height and a maximum gray of 255,
                // followed by one byte per pixel, row by row: set bits become black (0) and the
                // rest white (255).
                var header = Encoding.ASCII.GetBytes("P5\n" + code.Width + " " + code.Height + "\n255\n");
                file.Write(header, 0, header.Length);
                for (var y = 0; y < code.Height; y++)
                    for (var x = 0; x < code.Width; x++)
                        file.WriteByte(code[x, y] ? (byte)0 : (byte)255);
            }
            Phone.FromDrawer("Stock", "StockList");
            Phone.WaitForText("BEARING-200");
            Driver.Menu("Scan barcode");
            Phone.WaitForText("Camera");
            Driver.Type("picture file to scan", picture);
            Driver.DialogButton("Scan");
            File.Delete(picture);
            // The loop waits up to 20 seconds for BEARING-200 to leave the list, and the assert
            // below then checks that on the screen that shows SEAL-100.
            var deadline = System.DateTime.UtcNow.AddSeconds(20);
            while (Screen.Describe().Contains("BEARING-200") && System.DateTime.UtcNow < deadline)
                Device.Loop.RunFor(System.TimeSpan.FromMilliseconds(200));
            Assert.DoesNotContain("BEARING-200", Phone.WaitForText("SEAL-100 | 24"));
        }
    }
}
