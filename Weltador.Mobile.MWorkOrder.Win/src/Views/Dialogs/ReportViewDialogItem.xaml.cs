/*
 * Dialog item bound to a ReportViewDialogItemViewModel from Resolver, set as DataContext before
 * InitializeComponent so the bindings find it.
 */
using WelriVio.Framework;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.Dialogs
{
    public sealed partial class ReportViewDialogItem : UserControl
    {
        public ReportViewDialogItem()
        {
            DataContext = Resolver.Resolve<UILogic.Win.ViewModels.Dialog.ReportViewDialogItemViewModel>();
            this.InitializeComponent();
        }
    }
}
