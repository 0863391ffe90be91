using Android.StandIn;
using Android.Widget;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.Android
{
    /// <summary>A menu screen shown as a fragment: Back on one of its sub-screens returns to its list and is not passed on.</summary>
    [Collection("Android")]
    public class MenuFragmentTests
    {
        [Fact]
        public void BackOnASubScreenReturnsToTheListAndIsHandled()
        {
            using var device = AndroidTestHost.Start();
            var host = AndroidTestHost.Launch<HostActivity>();
            var menu = new MenuScreen();
            AndroidTestHost.OnUi(() =>
            {
                // The container's id, 4711, is the one the transaction below adds the menu to.
                host.SetContentView(new FrameLayout(host) { Id = 4711 });
                host.SupportFragmentManager.BeginTransaction().Add(4711, menu).Commit();
            });
            // Open pushes one plain fragment onto the menu's child back stack, hence the count of
            // one.
            AndroidTestHost.Await(() => menu.Open());
            Assert.Equal(1, menu.ChildFragmentManager.BackStackEntryCount);

            var result = AndroidTestHost.OnUi(() => menu.OnBackPressed());

            Assert.Equal(NavigationBackResult.AlreadyHandled, result);
            Assert.Equal(0, menu.ChildFragmentManager.BackStackEntryCount);
            // With the child stack now empty, Back is reported as still needing handling.
            Assert.Equal(NavigationBackResult.StillNeedsHandling, AndroidTestHost.OnUi(() => menu.OnBackPressed()));
            AndroidTestHost.AssertNoCrash();
        }

        public class MenuScreen : UmaMenuFragment
        {
            public System.Threading.Tasks.Task Open() => NavigateToFragment(typeof(UmaFragment));

            protected override void OnItemSelected(MenuItem menuItem, global::Android.Views.IMenuItem platformMenuItem)
            {
            }
        }
    }
}
