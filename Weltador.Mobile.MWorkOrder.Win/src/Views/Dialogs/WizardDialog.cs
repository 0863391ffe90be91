/*
 * Hosts the wizard dialog view: the constructor resolves its view model as data context, and once
 * loaded the dialog passes the view model's Close and Dismiss events to the base dialog's Close
 * and Dismiss calls.
 */
namespace Weltador.Mobile.MWorkOrder.Win.Views.Dialogs
{
    using System;
    using Windows.UI.Xaml;
    using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Dialog;
    using WelriVio.Framework;
    using WelriVio.UI.Controls;

    /// <summary>
    /// View class for the wizard dialog.
    /// </summary>
    public partial class WizardDialog : Dialog
    {
        private WizardDialogViewModel _viewModel;

        public WizardDialog()
        {
            DataContext = Resolver.Resolve<WizardDialogViewModel>();

            this.InitializeComponent();
        }

        private void Dialog_Loaded(object sender, RoutedEventArgs e)
        {
            // The cast expects DataContext to still hold the resolved WizardDialogViewModel; any
            // other non-null type throws InvalidCastException here.
            _viewModel = (WizardDialogViewModel)DataContext;
            _viewModel.Close += ViewModel_Close;
            _viewModel.Dismiss += ViewModel_Dismiss;
        }

        private void ViewModel_Close(object sender, EventArgs e)
        {
            Close(null);
        }

        private void ViewModel_Dismiss(object sender, EventArgs e)
        {
            Dismiss();
        }
    }
}
