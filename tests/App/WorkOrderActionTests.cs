using Android.StandIn;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.App
{
    /// <summary>
    /// A work order's own screens, opened from the work order list: its tabs, actions and the forms they open.
    /// Each test moves its own work order through the states its action needs (no other test moves 2001 or 2002).
    /// </summary>
    [Collection("App")]
    public class WorkOrderActionTests
    {
        public WorkOrderActionTests(Phone phone)
        {
            phone.Use();
        }

        /// <summary>Opens the work order, taps its status buttons in turn up to the state given, then the action.</summary>
        private static void Open(string workOrder, string state, string action, params string[] buttons)
        {
            Driver.Tap(workOrder);
            Phone.WaitFor("ExecutionInstanceTabs");
            foreach (var button in buttons)
            {
                Phone.WaitForText("\"" + button + "\"");
                Driver.Tap(button);
            }
            Phone.WaitForText(" - " + state + "\"");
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
            Driver.Type("Field_Quantity", "1.5");
            var now = System.DateTime.Now;
            Assert.Contains(now.AddHours(-1.5).ToString("HH:mm"), Screen.Describe());
            Driver.Menu("Save");
            Phone.WaitForText("created successfully");
            Driver.Tap("Previous time reports");
            Assert.Contains("1.5", Phone.WaitForText(now.ToString("HH:mm")));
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
    }
}
