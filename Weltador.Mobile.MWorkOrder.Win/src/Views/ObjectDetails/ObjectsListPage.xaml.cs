/*
 * Shows the objects list page, with its view model resolved and set as DataContext before
 * InitializeComponent so the first bindings find it.
 */
using WelriVio.Framework;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.ObjectDetails
{
    public sealed partial class ObjectsListPage : Page
    {
        public ObjectsListPage()
        {
            DataContext = Resolver.Resolve<UILogic.Win.ViewModels.ObjectDetails.ObjectsListPageViewModel>();
            this.InitializeComponent();
        }
    }
}
