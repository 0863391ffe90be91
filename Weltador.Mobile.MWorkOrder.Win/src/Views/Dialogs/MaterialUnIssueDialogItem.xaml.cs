/*
 * Dialog item bound to a MaterialUnIssueDialogItemViewModel from Resolver, set as DataContext
 * before InitializeComponent so the XAML bindings find it at once.
 */
using WelriVio.Framework;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.Dialogs
{
    public sealed partial class MaterialUnIssueDialogItem : UserControl
    {
        public MaterialUnIssueDialogItem()
        {
            DataContext = Resolver.Resolve<UILogic.Win.ViewModels.Dialog.MaterialUnIssueDialogItemViewModel>();
            this.InitializeComponent();
        }
    }
}
