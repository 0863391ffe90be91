/*
 * Chooses between the alphanumeric and numeric templates by the runtime type of each
 * technical-data summary item.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
namespace Weltador.Mobile.MWorkOrder.UILogic.Win.DataTemplateSelectors
{
    public class ObjectTechnicalDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Both templates are assigned through these properties and stay null if nothing sets them.
        /// </summary>
        public DataTemplate AlphaNumericTemplate { get; set; }
        public DataTemplate NumericTemplate { get; set; }

        protected override DataTemplate SelectTemplateCore(object item, DependencyObject container)
        {
            if (item is ObjectTechnicalAlphaSummary)
            {
                    return AlphaNumericTemplate;
            }

            if (item is ObjectTechnicalNumericSummary)
            {
                return NumericTemplate;
            }

            // Items of any other type fall back to the base selector's choice.
            return base.SelectTemplateCore(item, container);
        }
    }
}
