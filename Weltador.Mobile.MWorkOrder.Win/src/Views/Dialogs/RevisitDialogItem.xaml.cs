/*
 * Dialog item bound to a RevisitDialogItemViewModel from Resolver, set as DataContext before
 * InitializeComponent so the XAML bindings find it.
 */
using WelriVio.Framework;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.Dialogs
{
    public sealed partial class RevisitDialogItem : UserControl
    {
        public RevisitDialogItem()
        {
            DataContext = Resolver.Resolve<UILogic.Win.ViewModels.Dialog.RevisitDialogItemViewModel>();
            this.InitializeComponent();
        }
    }
}
