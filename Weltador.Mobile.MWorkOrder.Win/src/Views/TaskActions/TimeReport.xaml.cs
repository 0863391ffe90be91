/*
 * A task action panel for time reports, with its view model resolved by interface before
 * InitializeComponent.
 */
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Win.Views.TaskActions
{
    public sealed partial class TimeReport : UILogic.Win.BaseClasses.TaskActionView
    {
        public TimeReport()
        {
            DataContext = Resolver.Resolve<UILogic.Win.Interfaces.ITimeReportViewModel>();
            this.InitializeComponent();
        }
    }
}
