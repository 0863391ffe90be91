/*
 * Selects the template for a technical specification entry: alphanumeric summaries get
 * AlphaNumTemplate and everything else gets NumericTemplate.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;

namespace Weltador.Mobile.MWorkOrder.Win.DataTemplateSelectors
{
    public class TypeDesignationDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate AlphaNumTemplate { get; set; }
        public DataTemplate NumericTemplate { get; set; }

        protected override DataTemplate SelectTemplateCore(object item, DependencyObject container)
        {
            if (item != null)
            {
                // Only TechnicalSpecAlphanumSummary is tested, so any other item type, and also a
                // null item, is shown with NumericTemplate.
                if (item is TechnicalSpecAlphanumSummary)
                {
                    return AlphaNumTemplate;
                }
                else
                {
                    return NumericTemplate;
                }
            }
            return NumericTemplate;
        }
    }
}
