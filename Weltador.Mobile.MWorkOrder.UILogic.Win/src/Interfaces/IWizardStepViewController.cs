/*
 * Returns the user control for a wizard step type.
 */
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IWizardStepViewController
    {
        UserControl GetWizardStepUserControl(WizardStepType type);
    }
}
