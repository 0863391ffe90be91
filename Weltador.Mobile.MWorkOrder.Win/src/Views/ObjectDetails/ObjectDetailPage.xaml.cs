/*
 * Shows the object detail page, with its view model resolved and set as DataContext before the
 * XAML loads so the first bindings find it.
 */
using WelriVio.Framework;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.ObjectDetails
{
    public sealed partial class ObjectDetailPage : Page
    {
        public ObjectDetailPage()
        {
            DataContext = Resolver.Resolve<UILogic.Win.ViewModels.ObjectDetails.ObjectDetailPageViewModel>();
            this.InitializeComponent();
        }
    }
}
