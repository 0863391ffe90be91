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
            Driver.Type("Field_Quantity", "1.5");
            var now = System.DateTime.Now;
            Assert.Contains(now.AddHours(-1.5).ToString("HH:mm"), Screen.Describe());
            Driver.Menu("Save");
            Phone.WaitForText("created successfully");
            Driver.Tap("Previous time reports");
            Assert.Contains("1.5", Phone.WaitForText(now.ToString("HH:mm")));
        }
    }
}
