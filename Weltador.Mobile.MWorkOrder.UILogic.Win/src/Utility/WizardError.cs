/*
 * Carries a wizard error's message, title and button text; the title and button text default to
 * the localised Error and OK resources.
 */
namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Utility
{
    using Weltador.Mobile.MWorkOrder.Localisation.Properties;

    public class WizardError
    {
        public string Message { get; set; }

        public string Title { get; set; } = Resources.Error;

        public string ButtonText { get; set; } = Resources.OK;
    }
}
