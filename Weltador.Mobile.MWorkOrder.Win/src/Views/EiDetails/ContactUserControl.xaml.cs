/*
 * Code-behind for a page that, on its first Loaded event, takes its view model from DataContext
 * and gives it to the flyout container, then sends flyout item clicks to that view model's
 * map-locating command.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.EiDetails
{
    public sealed partial class ContactUserControl : Page
    {
        public ContactUserControl()
        {
            this.InitializeComponent();
        }

        private bool _loaded = false;
        private UILogic.Win.ViewModels.EiDetails.ContactUserControlViewModel _viewModel = null;

        private void SeparateContactUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once, so the flag limits this setup to the first time.
            if (!_loaded)
            {
                _loaded = true;
                _viewModel = this.DataContext as UILogic.Win.ViewModels.EiDetails.ContactUserControlViewModel;
                this.grdFlyoutContainer.DataContext = _viewModel;
            }
        }

        private void ViewModel_ShowAddress(object sender, Core.Forms.EiDetails.AddressEventArgs e)
        {
            var addressField = e.Field;

        }

        private void FlyoutAddress_Click(object sender, RoutedEventArgs e)
        {
            MenuFlyoutItem item = sender as MenuFlyoutItem;
            if (item != null)
            {
                // The clicked item's DataContext becomes the command parameter; a sender that is
                // not a MenuFlyoutItem is ignored.
                _viewModel.LocateCustomerInfoAddressOnMapCommand.Execute(item.DataContext);
            }
        }
    }
}
