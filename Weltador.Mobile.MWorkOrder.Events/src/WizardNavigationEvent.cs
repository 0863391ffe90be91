/*
 * Declares a Prism pub-sub event for wizard navigation, plus wizard states.
 */
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Events
{
    public enum WizardState
    {
        CloseWizard,
        Next
    }

    public class WizardNavigationEvent : PubSubEvent<WizardNavigationEventArgs>
    { }
}
