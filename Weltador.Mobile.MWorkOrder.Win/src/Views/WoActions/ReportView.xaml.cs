/*
 * Shows the work order report; its view model is resolved by interface and set before
 * InitializeComponent so the first bindings see it.
 */
using WelriVio.Framework;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.WoActions
{
    public sealed partial class ReportView : UserControl
    {
        public ReportView()
        {
            DataContext = Resolver.Resolve<UILogic.Win.Interfaces.IReportViewViewModel>();
            this.InitializeComponent();
        }
    }
}
