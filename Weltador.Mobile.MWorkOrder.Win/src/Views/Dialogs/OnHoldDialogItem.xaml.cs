/*
 * Dialog item bound to an OnHoldDialogItemViewModel from Resolver, set as DataContext before
 * InitializeComponent so the bindings find it.
 */
using WelriVio.Framework;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.Dialogs
{
    public sealed partial class OnHoldDialogItem : UserControl
    {
        public OnHoldDialogItem()
        {
            DataContext = Resolver.Resolve<UILogic.Win.ViewModels.Dialog.OnHoldDialogItemViewModel>();
            this.InitializeComponent();
        }
    }
}
