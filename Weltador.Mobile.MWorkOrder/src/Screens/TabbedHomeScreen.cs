/*
 * Shows the home screen as three tabs, dashboard, quick filters and grouped view, and offers a
 * top-level bookmark entry with the app logo as its icon.
 */
namespace Weltador.Mobile.MWorkOrder.Screens
{
	using Android.App;
	using Android.OS;
	using Android.Support.V4.Content;
	using Core.Interfaces;
	using Data.Interfaces;
	using Data.NavParams;
	using WelriVio.Framework;
	using WelriVio.Framework.Data;
	using WelriVio.UI.Controls;
	using WelriVio.UI.Helpers;
	using WelriVio.UI.Services;
	using WelriVio.Utility;
	using Resource = Weltador.Mobile.MWorkOrder.Resource;

    [Activity]
    public class TabbedHomeScreen : UmaTabActivity, IBookmarkedLocation
    {
        public BookmarkItem BookmarkMenuItem    { get; private set; }

        public TabbedHomeScreen()
        {
            // A null parent id leaves the bookmark with no parent entry. It is created in the
            // constructor, so it is set before any lifecycle method runs.
            this.BookmarkMenuItem = new BookmarkItem( Localisation.Properties.Resources.Home,null                        /* no Parent id*/)
            {
                Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.Logo)
            };
        }


        /// <summary>
        /// Tabs appear in the order they are added here, with the dashboard first.
        /// </summary>
        public override void SetupTabs()
        {
            base.AddTab<HomeScreen>(Localisation.Properties.Resources.Dashboard);
            base.AddTab<QuickFiltersViewController>(Localisation.Properties.Resources.QuickFilters);
            base.AddTab<AggregateDataViewController>(Localisation.Properties.Resources.GroupedView);
        }
    }
}
