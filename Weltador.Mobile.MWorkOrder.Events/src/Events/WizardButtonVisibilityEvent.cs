/*
 * Tells wizard views to enable, disable, hide or show named buttons; the single state in each
 * event applies to every name it lists.
 */
using System;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Events.Events
{
    public enum WizardButtonState
    {
        EnableButton,
        DisableButton,
        HideButton,
        ShowButton
    }

    public class WizardButtonVisibilityEvent : PubSubEvent<WizardButtonVisibilityEventArgs>
    {
    }

    public class WizardButtonVisibilityEventArgs : EventArgs 
    {
        public string[] Buttons { get; private set; }

        public WizardButtonState State { get; private set; }

        /// <summary>
        /// The state comes first because a params array must be the last parameter.
        /// </summary>
        public WizardButtonVisibilityEventArgs(WizardButtonState state, params string[] buttonNames) {
            Buttons = buttonNames;
            State = state;
        }
    }
}
