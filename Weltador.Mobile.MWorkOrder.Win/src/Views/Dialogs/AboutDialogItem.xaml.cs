using WelriVio.UI.Controls;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.Dialogs
{
    public sealed partial class AboutDialogItem : Dialog
    {
        public AboutDialogItem()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Handles Click events for back button
        /// </summary>
        /// <param name="sender">Event raising source</param>
        /// <param name="e">Event information</param>
        private void AboutFlyout_BackClick(object sender, BackClickEventArgs e)
        {
            // Back on the embedded flyout closes this dialog without a result.
            Dismiss();
        }
    }
}
