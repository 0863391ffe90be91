/*
 * Dialog item bound to a MeasurementMeterSetupDialogItemViewModel from Resolver, which becomes
 * DataContext before InitializeComponent, so the XAML bindings see it from the start.
 */
using WelriVio.Framework;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.Dialogs
{
    public sealed partial class MeasurementMeterSetupDialogItem : UserControl
    {
        public MeasurementMeterSetupDialogItem()
        {
            DataContext = Resolver.Resolve<UILogic.Win.ViewModels.Dialog.MeasurementMeterSetupDialogItemViewModel>();
            this.InitializeComponent();
        }
    }
}
