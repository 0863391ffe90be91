using WelriVio.Framework;
using WelriVio.Framework.UI.Controls;
using WelriVio.Localization;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.Win.Views
{
    public sealed partial class LoginPage : Page
    {
        public LoginPage()
        {
            var viewModel = Resolver.Resolve<LoginFormViewModel>();
            // The about dialog is the app's own, so the page gives the framework's login its command.
            viewModel.AboutCommand = WelriVio.UI.Command.FromAsyncMethod(() => new Dialogs.AboutDialogItem().ShowAsync());
            // The app's name heads the form, as on the phone's login screen.
            viewModel.Title = Resolver.Resolve<WelriVio.Framework.App.AppRegistration>().Name;
            DataContext = viewModel;
            this.InitializeComponent();
            LoginButton.Content = Strings.Login;
            ConnectButton.Content = Strings.Connect;
            DeactivateButton.Content = Strings.Deactivate;
            AboutButton.Content = Strings.About;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            ((LoginFormViewModel)DataContext).OnNavigatedTo(e.Parameter);
        }
    }
}
