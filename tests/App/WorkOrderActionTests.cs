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
        public WorkOrderActionTests(Phone phone)
        {
            phone.Use();
        }

        /// <summary>Opens the work order at the state given (Phone.OpenAt), then the action.</summary>
        private static void Open(string workOrder, string state, string action, params string[] buttons)
        {
            Phone.OpenAt(workOrder, state, buttons);
            Driver.Tap("Actions");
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
            Driver.Menu("Save");
            Phone.WaitForText("The value cannot be zero.");
            Driver.Type("Field_Quantity", "1.5");
            var now = System.DateTime.Now;
            Assert.Contains(now.AddHours(-1.5).ToString("HH:mm"), Screen.Describe());
            Driver.Menu("Save");
            Phone.WaitForText("created successfully");
            Driver.Tap("Previous time reports");
            Assert.Contains("1.5", Phone.WaitForText(now.ToString("HH:mm")));
        }

        [Fact]
        public void OnHold_WhileItsReasonIsAsked_KeepsTheOtherStatusButtonDisabled()
        {
            Phone.OpenAt("2002", "Work started", "Start work");
            Driver.Tap("AppCompatImageButton");
            Phone.WaitForText("\"On hold\"");
            Driver.Tap("On hold");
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
            Assert.Contains("\"30.8\"", Screen.Describe());
            Driver.Menu("Save");
            Phone.WaitForText("created successfully");
            Driver.Pick("tabLayout", 1);
            Phone.WaitForText("Expenses | 30.8 |");
        }

        [Fact]
        public void Material_AddedAndIssued_IsReported_AndPlannedBesideThePlannedLine()
        {
            // Materials are offered once the work is pending completion.
            Open("2001", "Pending completion", "Materials", "Accept", "Start work", "Pending completion");
            Phone.WaitFor("MaterialTabs");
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
    }
}
