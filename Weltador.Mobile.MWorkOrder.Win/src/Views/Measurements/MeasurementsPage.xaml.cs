/*
 * Page bound to the MeasurementsPageViewModel from Resolver, set before InitializeComponent so the
 * XAML bindings see it at once.
 */
using WelriVio.Framework;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.Measurements
{
    public sealed partial class MeasurementsPage : Page
    {
        public MeasurementsPage()
        {
            DataContext = Resolver.Resolve<UILogic.Win.ViewModels.Measurements.MeasurementsPageViewModel>();
            this.InitializeComponent();
        }
    }
}
