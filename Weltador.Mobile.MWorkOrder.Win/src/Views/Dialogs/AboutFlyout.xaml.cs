using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels;
using WelriVio.Framework;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.Dialogs
{
    /// <summary>
    /// The about panel shown by AboutDialogItem: the app and protocol versions and the map terms
    /// of use link, from AboutFlyoutViewModel.
    /// </summary>
    public sealed partial class AboutFlyout : SettingsFlyout
    {
        public AboutFlyout()
        {
            DataContext = Resolver.Resolve<AboutFlyoutViewModel>();
            this.InitializeComponent();
            Title = Localisation.Properties.Resources.About;
            TermsOfUseLink.Content = Localisation.Properties.Resources.AboutFlyout_BingTermsOfUseLinkAddress;
        }
    }
}
