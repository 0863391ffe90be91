/*
 * Shows the new work order page, with its view model taken from the resolver and its save and back
 * button labels taken from the localised resources.
 */
using WelriVio.Framework;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.NewWorkOrder
{
    public sealed partial class NewWorkOrderPage : Page
    {
        public NewWorkOrderPage()
        {
            DataContext = Resolver.Resolve<UILogic.Win.ViewModels.NewWorkOrder.NewWorkOrderPageViewModel>();
            this.InitializeComponent();
            // The named buttons exist only once InitializeComponent has run, so these labels can
            // be set here but not before it.
            CreateButton.Label = Localisation.Properties.Resources.Save;
            BackButton.Label = Localisation.Properties.Resources.Back;
        }
    }
}
