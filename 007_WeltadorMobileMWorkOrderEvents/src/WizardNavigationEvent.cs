using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Events
{
    /// <summary>
    /// CloseWizard is the only state, so every WizardNavigationEvent payload currently asks for the
    /// wizard to close.
    /// </summary>
    public enum WizardState
    {
        CloseWizard
    }

    public class WizardNavigationEvent : PubSubEvent<WizardNavigationEventArgs>
    { }
}
