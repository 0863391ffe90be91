/*
 * Activity hosting two time-report tabs, one to create a report and one to browse earlier ones,
 * each given an ExecutionInstancesNavParam. OnCreate also builds a menu item titled after the
 * activity with the time-report icon, exposed as BookmarkMenuItem.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.Content;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework;
using WelriVio.UI.Controls;
using WelriVio.UI.Services;
using Unity;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;

namespace Weltador.Mobile.MWorkOrder.Screens.TimeReport
{
    [Activity]
    public class TimeReportTabs : UmaTabActivity
    {
        public MenuItem BookmarkMenuItem { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);

            BookmarkMenuItem = new MenuItem(this.Title)
            {
                Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.TimeReport)
            };

            Resolver.BuildUp(this);
        }

        public override void SetupTabs()
        {
            // Tabs appear in the order added: create first, then the list.
            AddTab<AddNewTimeReport, ExecutionInstancesNavParam>(Localisation.Properties.Resources.TimeReportCreateTitle, 0);
            AddTab<TimeReportList, ExecutionInstancesNavParam>(Localisation.Properties.Resources.PreviousTimeReports, 0);
        }
    }
}
