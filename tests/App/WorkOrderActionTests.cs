using System.Linq;
using Android.StandIn;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.App
{
    /// <summary>A work order's own screens, opened from the work order list: its tabs, actions and the forms they open.</summary>
    [Collection("App")]
    public class WorkOrderActionTests
    {
        public WorkOrderActionTests(Phone phone)
        {
            phone.Use();
        }

        private static string Open(string workOrder, string action)
        {
            Driver.Tap(workOrder);
            Phone.WaitFor("ExecutionInstanceTabs");
            Driver.Tap("Actions");
            Phone.WaitForText(action);
            Driver.Tap(action);
            return Screen.Describe();
        }

        [Fact]
        public void TimeReport_HoursTyped_SetTheTimes_AndTheSavedReportIsListed()
        {
            Open("2003", "Time report");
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
            Driver.Tap("2003");
            Phone.WaitFor("ExecutionInstanceTabs");
            if (Screen.Describe().Contains("\"Pending completion\""))
                Driver.Tap("Pending completion");
            Phone.WaitForText("\"Complete\"");
            Driver.Tap("Actions");
            Phone.WaitForText("Expenses");
            Driver.Tap("Expenses");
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
