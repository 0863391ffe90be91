using System.Runtime.Serialization;
using Android.App;
using Android.OS;
using Android.StandIn;
using Android.Views;
using Android.Widget;
using WelriVio.Framework;
using WelriVio.UI.Controls;
using WelriVio.UI.Navigation;
using WelriVio.UI.Services;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Android
{
    [DataContract]
    public sealed class PartNavParam : NavigationParameter
    {
        [DataMember]
        public string PartNo { get; set; }
    }

    /// <summary>A tabbed screen as the app's detail screens are built.</summary>
    [Activity(Label = "Part")]
    public class PartActivity : UmaTabActivity, INavigatedTo
    {
        public NavigatedToArgs Arrived { get; private set; }

        public override void SetupTabs()
        {
            AddTab<PartDetailsTab>("Details");
            AddTab<PartSitesTab>("Sites");
        }

        public void OnNavigatedTo(NavigatedToArgs args) => Arrived = args;
    }

    public class PartDetailsTab : UmaTabView
    {
        public override View OnCreateTabView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => new TextView(Context) { Text = "Part details" };
    }

    public class PartSitesTab : UmaTabView
    {
        public override View OnCreateTabView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => new TextView(Context) { Text = "Sites of the part" };
    }

    /// <summary>How every screen of the app is reached: the navigation service, the parameter, the tabs, back.</summary>
    [Collection("Android")]
    public class NavigationTests
    {
        [Fact]
        public void AScreenGetsItsParameterShowsItsTabsAndGoesBack()
        {
            using var device = AndroidTestHost.Start();
            var host = AndroidTestHost.Launch<HostActivity>();
            var navigation = Resolver.Resolve<INavigationService>();
            Assert.False(navigation.CanNavigateBack());

            AndroidTestHost.OnUi(() => navigation.NavigateTo<PartActivity, PartNavParam>(new PartNavParam { PartNo = "P-3" }));

            var part = Assert.IsType<PartActivity>(Device.CurrentActivity);
            Assert.Equal(NavigationMode.New, part.Arrived.NavigationMode);
            Assert.Equal("P-3", part.Arrived.GetNavParam<PartNavParam>().PartNo);
            Assert.NotNull(Driver.Find("Part details"));
            Assert.Null(Driver.Find("Sites of the part"));
            Driver.Tap("Sites");
            Assert.NotNull(Driver.Find("Sites of the part"));
            Assert.Equal(1, part.SelectedIndex);

            Assert.True(navigation.CanNavigateBack());
            AndroidTestHost.OnUi(navigation.NavigateBack);
            Assert.Same(host, Device.CurrentActivity);
            AndroidTestHost.AssertNoCrash();
        }
    }
}
