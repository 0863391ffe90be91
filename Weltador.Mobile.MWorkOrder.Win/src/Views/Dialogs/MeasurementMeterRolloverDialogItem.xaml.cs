/*
 * Dialog item bound to a MeasurementMeterRolloverDialogItemViewModel from Resolver, which becomes
 * DataContext before InitializeComponent, so the XAML bindings see it from the start.
 */
using WelriVio.Framework;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.Win.Views.Dialogs
{
    public sealed partial class MeasurementMeterRolloverDialogItem : UserControl
    {
        public MeasurementMeterRolloverDialogItem()
        {
            DataContext = Resolver.Resolve<UILogic.Win.ViewModels.Dialog.MeasurementMeterRolloverDialogItemViewModel>();
            this.InitializeComponent();
        }
    }
}
