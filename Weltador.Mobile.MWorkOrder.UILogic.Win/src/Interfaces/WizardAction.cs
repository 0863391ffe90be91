/*
 * Wizard outcomes: None, Previous, Next, Cancel or Failed.
 */
namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public enum WizardAction
    {
        None,
        Previous,
        Next,
        Cancel,
        Failed
    }
}
