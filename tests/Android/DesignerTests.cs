using System.Linq;
using Android.App;
using Android.Content;
using Android.StandIn;
using WelriVio.UI.Summaries;
using WelriVio.Utility;
using Weltador.Mobile.MWorkOrder.Tests.UI;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Android
{
    /// <summary>The summary (card) designer adds a field to the layout and hands Ok back.</summary>
    [Collection("Android")]
    public class DesignerTests
    {
        [Fact]
        public void TheSummaryDesignerAddsAFieldToTheCard()
        {
            using var device = AndroidTestHost.Start();
            var def = SummaryDefs.Create(typeof(PartSummary), new InMemorySettings());
            // Site is taken off the card so that Add offers it; the last assertion checks that it
            // came back.
            def.Items.Remove(def.Items.Single(x => x.Id == "Site"));
            var host = AndroidTestHost.Launch<HostActivity>();

            // The result task completes only when the designer closes, which is why it is checked
            // after Done.
            var result = AndroidTestHost.OnUi(() => host.StartActivityForResultAsync(new Intent(host, typeof(SummaryDefDesignerDialog)), new[] { def }));
            AndroidTestHost.AssertNoCrash();
            Assert.IsType<SummaryDefDesignerDialog>(Device.CurrentActivity);
            Assert.True(Driver.Find("Part") != null, Screen.Describe());

            Driver.Menu(WelriVio.UI.Properties.Resources.Add);
            Driver.Tap("Site");
            Driver.Menu(WelriVio.UI.Properties.Resources.Done);

            // Done hands Ok back to the host activity at once, so the task has already completed
            // here.
            Assert.True(result.IsCompleted);
            Assert.Equal(Result.Ok, result.Result.ResultCode);
            Assert.Same(host, Device.CurrentActivity);
            Assert.Contains(def.Items, x => x.Id == "Site");
            AndroidTestHost.AssertNoCrash();
        }
    }
}
