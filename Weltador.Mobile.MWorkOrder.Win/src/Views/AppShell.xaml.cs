using Weltador.Mobile.MWorkOrder.UILogic.Win.Features;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels;
using WelriVio.Framework;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views
{
    /// <summary>
    /// The page shown once the session is ready: the menu of app features beside the frame that
    /// hosts every feature page.
    /// </summary>
    public sealed partial class AppShell : Page
    {
        public AppShell()
        {
            var viewModel = Resolver.Resolve<AppShellViewModel>();
            DataContext = viewModel;
            this.InitializeComponent();
            FeatureList.ItemClick += (s, e) => viewModel.AppFeatureSelected((AppFeature)e.ClickedItem);
            SystemMenuList.ItemClick += (s, e) => viewModel.AppFeatureSelected((MenuItem)e.ClickedItem);
        }
    }
}
