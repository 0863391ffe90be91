namespace Weltador.Mobile.MWorkOrder.Screens
{
	using Android.App;
	using Android.OS;
	using Core.Interfaces;
	using Data.Interfaces;
	using Data.NavParams;
	using Uma.Framework;
	using Uma.Framework.Data;
	using Uma.UI.Controls;
	using Uma.UI.Helpers;
	using Uma.UI.Services;
	using Uma.Utility;

    [Activity]
    public class TabbedHomeScreen : UmaTabActivity, IBookmarkedLocation
    {
        public BookmarkItem BookmarkMenuItem    { get; private set; }

        public TabbedHomeScreen()
        {
            // The home entry has no parent, so it is the top level in the bookmark hierarchy.
            this.BookmarkMenuItem = new BookmarkItem( Localisation.Properties.Resources.Home,null                        /* no Parent id*/)
            {
                Icon = Resource.Drawable.Logo
            };
        }


        /// <summary>
        /// Tabs appear in the order they are added: dashboard, quick filters, then grouped view.
        /// </summary>
        public override void SetupTabs()
        {
            base.AddTab<HomeScreen>(Localisation.Properties.Resources.Dashboard);
            base.AddTab<QuickFiltersViewController>(Localisation.Properties.Resources.QuickFilters);
            base.AddTab<AggregateDataViewController>(Localisation.Properties.Resources.GroupedView);
        }
    }
}
