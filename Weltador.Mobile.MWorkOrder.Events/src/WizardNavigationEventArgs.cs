/*
 * Carries the wizard's current state and an optional extra object of any type.
 */
using System;

namespace Weltador.Mobile.MWorkOrder.Events
{
    public class WizardNavigationEventArgs : EventArgs
    {
        public WizardState CurrentWizardState { get; private set; }

        public object AdditionalData { get; private set; }

        /// <summary>
        /// AdditionalData is null when omitted, so subscribers cast it and check for null.
        /// </summary>
        public WizardNavigationEventArgs(WizardState wizardState, object additionalData = null)
        {
            CurrentWizardState = wizardState;
            AdditionalData = additionalData;
        }
    }
}
