/*
 * Reports a wizard button click, naming one or more buttons.
 */
using Prism.Events;
using System;

namespace Weltador.Mobile.MWorkOrder.Events.Events
{
    public class WizardButtonClickEvent : PubSubEvent<WizardButtonClickEventArgs>
    {
    }

    public class WizardButtonClickEventArgs : EventArgs
    {
        public string[] Buttons { get; private set; }

        /// <summary>
        /// Because of params, a call with no names gives an empty array rather than null.
        /// </summary>
        public WizardButtonClickEventArgs(params string[] buttonNames)
        {
            Buttons = buttonNames;
        }
    }
}
