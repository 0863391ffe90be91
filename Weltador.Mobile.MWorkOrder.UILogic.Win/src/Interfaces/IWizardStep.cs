/*
 * Wizard step exposing the commands it offers.
 */
using System.Collections.Generic;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface IWizardStep
    {
        IEnumerable<WizardCommand> Commands { get; }

    }



}
