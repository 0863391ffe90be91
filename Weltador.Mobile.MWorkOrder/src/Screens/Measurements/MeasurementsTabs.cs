/*
 * Builds a tabbed measurement screen. OnCreate sets the title and a bookmark entry with an icon.
 * OnStart reads the navigation parameter from the Intent. SetupTabs then adds the add-new,
 * previous-list and graph tabs, each typed with MeasurementNavParam.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.Content;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.UI.Services;

namespace Weltador.Mobile.MWorkOrder.Screens.Measurements
{
    [Activity]
    class MeasurementsTabs : UmaTabActivity, IBookmarkedLocation
    {
        private MeasurementNavParam _navParam;
        public BookmarkItem BookmarkMenuItem { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Title = Localisation.Properties.Resources.Measurement;

            BookmarkMenuItem = new BookmarkItem(Localisation.Properties.Resources.Measurement, null)
            {
                Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.uma_truck)
            };
        }

        protected override void OnStart()
        {
            base.OnStart();

            // This runs on every start, so _navParam is re-read from the Intent each time the
            // activity becomes visible again.
            _navParam = NavigationHelper.GetNavigationParameter<MeasurementNavParam>(Intent);
        }

        public override void SetupTabs()
        {
            // Tabs appear in the order they are added.
            AddTab<NewMeasurementTab, MeasurementNavParam>(Localisation.Properties.Resources.AddNew);
            AddTab<PreviousMeasurementListTab, MeasurementNavParam>(Localisation.Properties.Resources.Previous);
            AddTab<GraphViewTab, MeasurementNavParam>(Localisation.Properties.Resources.Graph);
        }
    }
}
