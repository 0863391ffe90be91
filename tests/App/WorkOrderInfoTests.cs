/*
 * UI tests for documents, measurements and object details, reached from the work order list or
 * through the Objects drawer entry. OpenObject is the shared path: it opens the objects list,
 * waits for the object and taps it, then opens its Actions and taps the named action. The document
 * test also logs out, starts the shared Phone again and logs in, to check what the start-up
 * cleanup leaves on disk. The unmeasured-parameter test adds rows through the stub server's insert
 * endpoint and sends a push before it opens the object.
 */
using System.IO;
using System.Linq;
using Android.StandIn;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.App
{
    /// <summary>Documents, measurements and object information, from the work order list.</summary>
    [Collection("App")]
    public class WorkOrderInfoTests
    {
        private readonly Phone _phone;

        public WorkOrderInfoTests(Phone phone)
        {
            _phone = phone;
            phone.Use();
        }

        /// <summary>
        /// Each wait comes before its tap, so the tap lands on the screen it expects; mchCode is
        /// both the text waited for and the item tapped.
        /// </summary>
        private static void OpenObject(string mchCode, string action)
        {
            Phone.FromDrawer("Objects", "ObjectInfoList");
            Phone.WaitForText(mchCode);
            Driver.Tap(mchCode);
            Phone.WaitFor("ObjectInfoTabs");
            Driver.Tap("Actions");
            Phone.WaitForText(action);
            Driver.Tap(action);
        }

        [Fact]
        public void ADocumentPicked_IsSavedOnTheWorkOrder_AndListed()
        {
            // The file is written to the machine's temp folder and queued in PickedFiles before
            // the gallery button is tapped.
            var file = Path.Combine(Path.GetTempPath(), "pump-notes.txt");
            File.WriteAllText(file, "All seals checked.");
            Driver.Tap("Pump station alarm");
            Phone.WaitFor("ExecutionInstanceTabs");
            Driver.Tap("Actions");
            Phone.WaitForText("Documents");
            Driver.Tap("Documents");
            Phone.WaitForText("Select from gallery");
            Device.PickedFiles.Enqueue(file);
            Driver.Tap("Select from gallery");
            Phone.WaitForText("Text file");
            Driver.Menu("Save");

            Phone.WaitForText("Document created successfully.");
            // The second tab lists the work order's documents, where the file shows by its name
            // without the extension.
            Driver.Pick("tabLayout", 1);
            Phone.WaitForText("pump-notes | Work order documents");

            // After a new start the start-up cleanup (5 s after the login) keeps the work order's files;
            // it goes through the work order folders, then deletes a picture that no row owns.
            var root = Path.Combine(Device.DataDir, "external", "files", "Pictures");
            // A picture in a folder that no row owns; it is created after the restart but before
            // the login, so it exists when the cleanup runs.
            var unowned = Path.Combine(root, "Other", "Pictures", "unowned.jpg");
            Device.Loop.Attach();
            Phone.FromDrawer("Logout", "MWOLogin");
            _phone.Start();
            Directory.CreateDirectory(Path.GetDirectoryName(unowned));
            File.WriteAllText(unowned, "");
            _phone.LogIn(_phone.Password);
            Phone.WaitForText("New work assignments");
            Driver.DialogButton("Cancel");
            // The unowned file going away shows the cleanup has run, and only then is the work
            // order's own copy checked.
            Android.RemoteAssistanceTests.WaitFor(() => !File.Exists(unowned));
            Assert.NotEmpty(Directory.GetFiles(Path.Combine(root, "WO"), "pump-notes*", SearchOption.AllDirectories));
        }

        [Fact]
        public void AReading_ShowsTheLastOne_AndIsAddedToThePreviousReadings()
        {
            OpenObject("PUMP-01", "Measurements");
            Phone.WaitForText("Outlet pressure");
            // The first entry is the outlet pressure parameter, whose last reading is 4.2.
            Driver.Pick("List", 0);
            var form = Phone.WaitForText("Last measurement");
            Assert.Contains("\"4.2\"", form);

            Phone.Type("Field_Measurement.RecordedValue", "4.1");
            Driver.Menu("Save");
            Phone.WaitForText("Measurement created successfully.");
            Driver.Tap("Previous");
            // The new 4.1 reading is listed with the object, the parameter code and the value.
            Phone.WaitForText("PUMP-01 | PRESSURE | 4.1");
        }

        [Fact]
        public void AReadingDatedBeforeTheLastOne_KeepsTheLastReadingOnTheObject()
        {
            OpenObject("PUMP-01", "Measurements");
            Phone.WaitForText("Running hours");
            Driver.Pick("List", 1);
            Phone.WaitForText("Last measurement");
            Driver.Tap("Field_Measurement.RegDate");
            Phone.WaitForText("date_picker");
            // Ten days before today, formatted as yyyy-MM-dd with the invariant culture so the
            // typed text doesn't depend on the machine's culture; with 09:00 it is dated before
            // the reading of a week ago.
            Driver.Type("date_picker", System.DateTime.Today.AddDays(-10).ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
            Driver.Type("time_picker", "09:00");
            Driver.DialogButton("OK");
            Phone.Type("Field_Measurement.RecordedValue", "15100");
            Driver.Menu("Save");
            Phone.WaitForText("Measurement created successfully.");

            // The object's last reading stays the one of a week ago (10:00), not the earlier-dated one.
            Driver.Back();
            Phone.WaitFor("ObjectMeasurementList");
            // Takes the first line of the measurement list that holds the running hours row.
            var row = Phone.WaitForText("Running hours |").Split('\n').First(x => x.Contains("Running hours |"));
            // 10:00 is the time of the existing reading; the row would show the new reading's
            // 09:00 if that reading had become the last one.
            Assert.Contains(" 10:00 |", row);
        }

        [Fact]
        public void AReading_OfAParameterWithoutItsMeasurementParameter_Opens()
        {
            // The back office gives the motor a test point and on it a vibration parameter that has no
            // measurement parameter row, sent on the next sync.
            using (var client = new System.Net.Http.HttpClient())
                foreach (var (table, row) in new[]
                {
                    ("equipment_object_test_pnt", "{\"test_pnt_seq\": 81, \"test_point_id\": \"TP2\", \"contract\": \"MAIN\", \"mch_code\": \"MOTOR-01\", \"description\": \"Drive end\", \"lu_name\": \"EquipmentObject\"}"),
                    ("equipment_object_param", "{\"test_pnt_seq\": 81, \"test_point_id\": \"TP2\", \"parameter_code\": \"VIBRATION\", \"parameter_description\": \"Bearing vibration\", \"contract\": \"MAIN\", \"mch_code\": \"MOTOR-01\", \"unit_code\": \"mm/s\", \"lu_name\": \"EquipmentObject\"}"),
                })
                    client.PostAsync(_phone.Server.Url + "/stub/insert?table=" + table + "&send=true", new System.Net.Http.StringContent(row)).Result.EnsureSuccessStatusCode();
            // Deliver returns whether the "Objects changed" push went through.
            Assert.True(Push.Deliver(new System.Collections.Generic.Dictionary<string, string> { ["message"] = "Objects changed" }));
            var data = WelriVio.Framework.Resolver.Resolve<Weltador.Mobile.MWorkOrder.Data.Interfaces.IDataHandler>();
            // Polls the app's data handler until MOTOR-01 at site MAIN has a parameter, so the new
            // rows are stored before the UI is opened.
            Android.RemoteAssistanceTests.WaitFor(() => System.Linq.Enumerable.Any(System.Threading.Tasks.Task.Run(() => data.GetObjectsParametersAsync("MAIN", "MOTOR-01", null)).Result));

            OpenObject("MOTOR-01", "Measurements");
            Phone.WaitForText("Drive end");
            // The first entry is the new Drive end test point.
            Driver.Pick("List", 0);
            Phone.WaitFor("MeasurementsTabs");
            // The value field appearing shows that the measurement form opened for a parameter
            // with no measurement parameter row.
            Phone.WaitForText("Field_Measurement.RecordedValue");
        }

        [Fact]
        public void AnObject_ShowsItsTechnicalDataAndStructure()
        {
            OpenObject("PUMP-01", "Technical data");
            // Rated flow and Seal type are both rows of the pump's technical data.
            Phone.WaitForText("Rated flow");
            // A second opening in the session shows it too.
            Driver.Back();
            Driver.Tap("Technical data");
            Phone.WaitFor("TechnicalDataList");
            Phone.WaitForText("Seal type");

            Driver.Back();
            Driver.Back();
            Driver.Back();
            OpenObject("STATION-1", "Structure");
            Phone.WaitForText("Pump drive motor");
            Phone.WaitForText("Main water pump");
            // The motor has no children: those of the station go.
            Driver.Tap("MOTOR-01");
            // The waits used above wait for text to appear, so here the station's child is polled
            // out instead: up to 20 seconds, running the loop in 200 ms steps.
            var deadline = System.DateTime.UtcNow.AddSeconds(20);
            while (Screen.Describe().Contains("Main water pump") && System.DateTime.UtcNow < deadline)
                Device.Loop.RunFor(System.TimeSpan.FromMilliseconds(200));
            Assert.DoesNotContain("Main water pump", Screen.Describe());
        }
    }
}
