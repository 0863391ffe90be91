namespace WelriVio.UI.Dialogs
{
    using WelriVio.UI.Lists;
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Controls;

    /// <summary>
    /// A template selector for Lookup item type used to show a text box or a summary of data.
    /// </summary>
    public class LookupItemTemplateSelector: DataTemplateSelector
    {
        /// <summary>
        /// The DataTemplate used for summary items.
        /// </summary>
        public DataTemplate SummaryItem { get; set; }
        /// <summary>
        /// The DataTemplate used for text items.
        /// </summary>
        public DataTemplate TextItem { get; set; }
        
        /// <summary>
        /// Override the DataTemplate respective to a item passed as parameter.
        /// </summary>
        /// <param name="item">Lookup Item</param>
        /// <returns>Respective Template</returns>
        protected override DataTemplate SelectTemplateCore(object item)
        {
            var lookupItem = item as LookupItem;
            // Anything that is not a LookupItem gets no template and is left to the control's
            // default.
            if (lookupItem == null)
            {
                return null;
            }

            // Only the Summary type uses SummaryItem. Every other item type falls back to
            // TextItem.
            return lookupItem.ItemType == Lists.LookupItemType.Item ? SummaryItem : TextItem;
        }
    }
}
