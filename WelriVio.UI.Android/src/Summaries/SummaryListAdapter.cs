/*
 * Binds list items to SummaryPanelContainer views through a SummaryDef, with virtual hooks that
 * let subclasses choose the definition and the data object for each item. Filtering also goes
 * through the item's definition.
 */
using Android.Runtime;
using Android.Views;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.Utility;
using System.Linq;

namespace WelriVio.UI.Summaries
{
    public class SummaryListAdapter<T> : Controls.ListAdapter<T> where T : class
    {
        /// <summary>
        /// By default returns the shared SummaryDef for every item; both GetItemView and
        /// OnFilterItem use it.
        /// </summary>
        protected virtual SummaryDef GetSummaryDefForItem(T item)
        {
            return SummaryDef; // Default method to be overridden to adapt the this.SummaryDef-property depending on the item.
        }

        protected virtual object GetSummaryItemForItem(T item)
        {
            return item;
        }

        protected override bool OnFilterItem(T item)
        {
            return GetSummaryDefForItem(item).MatchFilter(SearchText, item);
        }

        /// <summary>
        /// Reuses convertView when it is a SummaryPanelContainer and creates a new one otherwise;
        /// the data context is set before the definition.
        /// </summary>
        public override Android.Views.View GetItemView(T item, Android.Views.View convertView, Android.Views.ViewGroup parent, int itemPosition)
        {
            var container = convertView as SummaryPanelContainer;

            if (container == null)
                container = new SummaryPanelContainer(parent.Context);

            container.SummaryPanel.DataContext = GetSummaryItemForItem(item);
            container.SummaryPanel.SummaryDef = GetSummaryDefForItem(item);

            return container;
        }

        /// <summary>
        /// The title item is the shared definition's item at row 0, column 0; with none, no
        /// identifier is set. For position 3 the id is 3, a colon, then the title-cased display
        /// value.
        /// </summary>
        protected void SetAutomationIdentifier(T item, SummaryPanelContainer container, int itemPosition)
        {
            var summaryDef = SummaryDef;
            var titleItem = summaryDef?.Items.FirstOrDefault(x => x.Column == 0 && x.Row == 0);

            if (titleItem != null)
            {
                var id = $"{itemPosition}:{titleItem.GetDisplayValue(item).ToTitleCase()}";
                container.SetAutomationIdentifier(id);
            }

        }

        public SummaryDef SummaryDef
        {
            get { return _summaryDef; }
            // Every assignment notifies the list, so visible rows rebind to the new definition.
            set
            {
                _summaryDef = value;
                NotifyDataSetChanged();
            }
        }

        private SummaryDef _summaryDef;

    }
}
