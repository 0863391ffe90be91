/*
 * Page bound to the MainPageViewModel from Resolver, set before InitializeComponent so the XAML
 * bindings see it at once.
 */
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels;
using WelriVio.Framework;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views
{
    public sealed partial class MainPage : Page
    {
        public MainPage()
        {
            DataContext = Resolver.Resolve<MainPageViewModel>();
            this.InitializeComponent();
        }
    }
}
