/*
 * Dialog item bound to a ReportInDialogItemViewModel from Resolver, set as DataContext before
 * InitializeComponent so the bindings find it.
 */
using WelriVio.Framework;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.Dialogs
{
    public sealed partial class ReportInDialogItem : UserControl
    {
        public ReportInDialogItem()
        {
            DataContext = Resolver.Resolve<UILogic.Win.ViewModels.Dialog.ReportInDialogItemViewModel>();
            this.InitializeComponent();
        }
    }
}
