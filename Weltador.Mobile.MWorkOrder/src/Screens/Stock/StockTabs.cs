/*
 * Hosts the stock screens for one part as four tabs (details, orders, locations and reservations),
 * each receiving the activity's StockNavParam, and exposes a bookmark entry for the screen.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.Content;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.UI.Controls;
using WelriVio.UI.Services;
using WelriVio.UI.Helpers;

namespace Weltador.Mobile.MWorkOrder.Screens.Stock
{
    [Activity]
    public class StockTabs: UmaTabActivity, IBookmarkedLocation
    {
        private StockNavParam _navParam;
        public BookmarkItem BookmarkMenuItem { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = Localisation.Properties.Resources.Stock;
            // The bookmark item is created once per activity with the Stock title and icon; its
            // subtext is filled in on each start.
            BookmarkMenuItem = new BookmarkItem(Localisation.Properties.Resources.Stock, null)
            {
                Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.ic_baseline_local_mall_24px)
            };
        }

        protected override void OnStart()
        {
            base.OnStart();
            _navParam = NavigationHelper.GetNavigationParameter<StockNavParam>(Intent);
            // The subtext shows the part number, or null when the intent carries no StockNavParam.
            BookmarkMenuItem.SubText = _navParam?.PartNo;
        }

        public override void SetupTabs()
        {
            AddTab<StockDetail, StockNavParam>(Localisation.Properties.Resources.Details, 0);
            AddTab<StockOrderListTab, StockNavParam>(Localisation.Properties.Resources.StockOrders, 0);
            AddTab<StockLocationListTab, StockNavParam>(Localisation.Properties.Resources.StockLocations, 0);
            AddTab<StockReservationsListTab, StockNavParam>(Localisation.Properties.Resources.Reservations, 0);
        }
    }
}
