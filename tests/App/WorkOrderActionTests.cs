/*
 * UI tests of one work order's actions, run in the shared "App" collection on one Phone fixture
 * whose Use returns the app to the work order list before each test. A test reaches its screen
 * through Open, which relies on Phone.OpenAt to bring the work order to a state and then picks an
 * entry from the Actions menu. It types into form fields, saves through the menu and reads the
 * result back from Screen.Describe text. The configuration test first inserts rows on the stub
 * server and delivers a push, so that the app's sync brings them before the screens are opened.
 */
using Android.StandIn;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.App
{
    /// <summary>
    /// A work order's own screens, opened from the work order list: its tabs, actions and the forms they open.
    /// Each test brings its work order to the state its action needs (no other test moves 2001 or 2002).
    /// </summary>
    [Collection("App")]
    public class WorkOrderActionTests
    {
        /// <summary>
        /// Kept for the server handle, which only the configuration test uses.
        /// </summary>
        private readonly Phone _phone;

        public WorkOrderActionTests(Phone phone)
        {
            _phone = phone;
            phone.Use();
        }

        /// <summary>Opens the work order at the state given (Phone.OpenAt), then the action.</summary>
        private static void Open(string workOrder, string state, string action, params string[] buttons)
        {
            // OpenAt taps the buttons only when the state text is not shown yet; e.g. once one
            // test leaves 2001 at "Pending completion", the next test taps none of "Accept",
            // "Start work" and "Pending completion".
            Phone.OpenAt(workOrder, state, buttons);
            Driver.Tap("Actions");
            // Waiting for the action's text makes sure the Actions list has been drawn before the
            // tap.
            Phone.WaitForText(action);
            Driver.Tap(action);
        }

        [Fact]
        public void TimeReport_HoursTyped_SetTheTimes_AndTheSavedReportIsListed()
        {
            Open("2002", "Work started", "Time report", "Start work");
            Phone.WaitFor("TimeReportTabs");
            Phone.WaitForText("\"Hours *\"");
            // Zero hours are refused, in a plain sentence.
            Driver.Type("Field_Quantity", "1");
            Driver.Type("Field_Quantity", "0");
            // Saving with the quantity at zero must show the validation sentence instead of
            // saving.
            Driver.Menu("Save");
            Phone.WaitForText("The value cannot be zero.");
            Driver.Type("Field_Quantity", "1.5");
            // The typed hours set the start to now minus the hours; at 14:00 a quantity of 1.5
            // shows 12:30.
            var now = System.DateTime.Now;
            Assert.Contains(now.AddHours(-1.5).ToString("HH:mm"), Screen.Describe());
            Driver.Menu("Save");
            Phone.WaitForText("created successfully");
            Driver.Tap("Previous time reports");
            // The listed report shows the end time as now's HH:mm together with its 1.5 hours.
            Assert.Contains("1.5", Phone.WaitForText(now.ToString("HH:mm")));
        }

        [Fact]
        public void OnHold_WhileItsReasonIsAsked_KeepsTheOtherStatusButtonDisabled()
        {
            Phone.OpenAt("2002", "Work started", "Start work");
            // The view found by the name AppCompatImageButton is tapped; after it the "On hold"
            // choice shows.
            Driver.Tap("AppCompatImageButton");
            Phone.WaitForText("\"On hold\"");
            Driver.Tap("On hold");
            // WaitForText returns the whole screen, so while the reason is asked the same text
            // must show the other status button as disabled.
            Assert.Contains("\"Pending completion\" (disabled)", Phone.WaitForText("On hold reason"));
            // Left without a reason: the work stays started.
            Driver.Back();
        }

        [Fact]
        public void Expense_CostTimesQuantity_IsSaved_AndListed()
        {
            // Expenses are offered once the work is pending completion.
            Open("2001", "Pending completion", "Expenses", "Accept", "Start work", "Pending completion");
            Phone.WaitFor("ExpenseTabs");
            Driver.Type("Field_Cost", "15.4");
            Driver.Type("Field_TaskExpense.Quantity", "2");
            // The total is computed as the fields are typed: 15.4 × 2 = 30.8, shown before the
            // save.
            Assert.Contains("\"30.8\"", Screen.Describe());
            Driver.Menu("Save");
            Phone.WaitForText("created successfully");
            // Tab 1 lists the saved expenses, where the new line's total appears.
            Driver.Pick("tabLayout", 1);
            Phone.WaitForText("Expenses | 30.8 |");
        }

        [Fact]
        public void Material_AddedAndIssued_IsReported_AndPlannedBesideThePlannedLine()
        {
            // Materials are offered once the work is pending completion.
            Open("2001", "Pending completion", "Materials", "Accept", "Start work", "Pending completion");
            Phone.WaitFor("MaterialTabs");
            // Tab 0 already holds the work order's planned line for SEAL-100 with quantity 1.
            Phone.WaitForText("Mechanical seal 100 mm | SEAL-100 | 1");
            Driver.Pick("tabLayout", 1);
            Driver.Tap("Field_MobileSyncPartSummary");
            Phone.WaitForText("\"O-ring set for seal 100 | ORING-100\"");
            Driver.Tap("ORING-100");
            Driver.Type("Field_MobileMaterialReqLine.PlanQty", "3");
            Driver.Type("Field_MobileMaterialReqLine.QtyToIssue", "2");
            Driver.Menu("Save");
            Driver.Pick("tabLayout", 2);
            // Reported cards give the issued count against the plan, planned ones the plan.
            Assert.DoesNotContain("SEAL-100", Phone.WaitForText("O-ring set for seal 100 | ORING-100 | 2\u00A0/\u00A03"));
            Driver.Pick("tabLayout", 0);
            Assert.Contains("Mechanical seal 100 mm | SEAL-100 | 1", Phone.WaitForText("O-ring set for seal 100 | ORING-100 | 3"));
        }

        [Fact]
        public void Material_ConfigurationLookup_OnALineWithAConfiguration_OffersTheOtherConfigurationsToo()
        {
            // The back office adds a configurable part with two configurations in the van, sent on the next sync.
            using (var client = new System.Net.Http.HttpClient())
            {
                // configurable_usage 1 with every tracking flag 0 marks CONF-1 as configurable
                // only.
                client.PostAsync(_phone.Server.Url + "/stub/insert?table=inventory_part&send=true", new System.Net.Http.StringContent("{\"contract\": \"MAIN\", \"part_no\": \"CONF-1\", \"part_desc\": \"Configurable valve\", \"unit_measure\": \"pcs\", \"company\": \"10\", \"catalog_no\": \"CONF-1\", \"serial_tracking\": 0, \"lot_batch_tracking\": 0, \"condition_code_usage\": 0, \"eng_serial_tracking\": 0, \"rec_iss_serial_tracking\": 0, \"configurable_usage\": 1}")).Result.EnsureSuccessStatusCode();
                // Both rows place five pieces in VAN1 and differ only in configuration_id.
                foreach (var configurationId in new[] { "CFG-A", "CFG-B" })
                    client.PostAsync(_phone.Server.Url + "/stub/insert?table=mobile_material_location&send=true", new System.Net.Http.StringContent("{\"contract\": \"MAIN\", \"part_no\": \"CONF-1\", \"loca_no\": \"VAN1\", \"loca_name\": \"Service van 1\", \"activity_seq\": 0, \"configuration_id\": \"" + configurationId + "\", \"ec_level\": \"1\", \"handling_unit_id\": 0, \"lb_no\": \"*\", \"serial_no\": \"*\", \"wdr_no\": \"*\", \"qty_onhand\": 5, \"qty_reserved\": 0, \"part_ownership\": \"COMPANY OWNED\"}")).Result.EnsureSuccessStatusCode();
            }
            // The push starts the app's sync, which brings the rows just inserted.
            Assert.True(Push.Deliver(new System.Collections.Generic.Dictionary<string, string> { ["message"] = "Parts changed" }));
            var data = WelriVio.Framework.Resolver.Resolve<Weltador.Mobile.MWorkOrder.Data.Interfaces.IDataHandler>();
            var filter = new Weltador.Mobile.MWorkOrder.Data.Models.MaterialLocationFilter { Contract = "MAIN", PartNo = "CONF-1" };
            // The data handler is asked off the test thread, while WaitFor pumps the phone's loop
            // between checks, until it returns both locations of CONF-1 or 20 seconds pass.
            Android.RemoteAssistanceTests.WaitFor(() => System.Linq.Enumerable.Count(System.Threading.Tasks.Task.Run(() => data.GetAvailableMaterialLocationsAsync(filter)).Result) == 2);

            Open("2001", "Pending completion", "Materials", "Accept", "Start work", "Pending completion");
            Phone.WaitFor("MaterialTabs");
            Driver.Pick("tabLayout", 1);
            Driver.Tap("Field_MobileSyncPartSummary");
            Phone.WaitForText("\"Configurable valve | CONF-1\"");
            Driver.Tap("CONF-1");
            Driver.Type("Field_MobileMaterialReqLine.QtyToIssue", "1");
            // The van is the default location, so the line takes its first configuration.
            Phone.WaitForText("\"CFG-A\"");
            Driver.Tap("Field_MobileMaterialReqLine.ConfigurationIdLookup");
            // The lookup lists the other configuration, CFG-B, not just the one already on the
            // line.
            Assert.Contains("\"CFG-B\"", Phone.WaitForText("\"Configuration ID\" menu"));
            Driver.Tap("CFG-B");
            Assert.DoesNotContain("\"CFG-A\"", Phone.WaitForText("\"CFG-B\""));
            // The line is left through the Cancel menu item, not saved.
            Driver.Menu("Cancel");
        }
    }
}
