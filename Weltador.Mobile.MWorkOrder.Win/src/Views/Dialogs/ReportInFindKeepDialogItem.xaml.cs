/*
 * Dialog item bound to a ReportInFindKeepDialogItemViewModel from Resolver, set as DataContext
 * before InitializeComponent so the XAML bindings find it at once.
 */
using WelriVio.Framework;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.Dialogs
{
    public sealed partial class ReportInFindKeepDialogItem : UserControl
    {
        public ReportInFindKeepDialogItem()
        {
            DataContext = Resolver.Resolve<UILogic.Win.ViewModels.Dialog.ReportInFindKeepDialogItemViewModel>();
            this.InitializeComponent();
        }
    }
}
