/*
 * Adds card-definition support and command notification to the generic list data. One CardDef in
 * ItemCardDef serves every item by default and drives search matching, and CommandExecuted wraps a
 * list element item in event arguments for CommmandExecutedEvent listeners.
 */
using System;
using System.Runtime.CompilerServices;
using WelriVio.AppData;
using WelriVio.Framework.UI.Cards;
using WelriVio.Framework.UI.Elements.Lists;
using WelriVio.UI.Lists;
using WelriVio.Utility;
using Prism.Events;
using Unity;

namespace WelriVio.Framework.UI.Lists
{
    public class CommandExecutedItemEventArgs : EventArgs
    {
        public object Item { get; private set; }

        public CommandExecutedItemEventArgs(object item)
        {
            Item = item;
        }
    }

    public abstract class CardListData<T> : ListData<T> where T : class
    {
        public event EventHandler<CommandExecutedItemEventArgs> CommmandExecutedEvent;
        public CardListData([OptionalDependency]IEventAggregator eventAggregator) : base(eventAggregator) { }

        private CardDef _itemCardDef;
        public CardDef ItemCardDef
        {
            get { return _itemCardDef; }
            set
            {
                // Notification and hook run only when the new value differs, so assigning the same
                // definition again fires nothing; the property notice comes before
                // OnItemCardDefValueChanged.
                if (_itemCardDef != value)
                {
                    _itemCardDef = value;
                    OnPropertyChanged(() => ItemCardDef);
                    OnItemCardDefValueChanged();
                }
            }
        }
        
        public virtual void OnItemCardDefValueChanged()
        {
        }

        /// <summary>
        /// By default every item gets the shared definition; overrides can choose one per item.
        /// </summary>
        public virtual CardDef GetCardDefForItem(T item)
        {
            return ItemCardDef;
        }
        
        protected override bool OnMatchSearchTerm(T item)
        {
            // Matching is delegated to the shared definition, so ItemCardDef must be set before
            // searching.
            return ItemCardDef.MatchFilter(this.SearchTerm, item);
        }

        public void CommandExecuted(ListElementItem item)
        {
            // With no subscribers the null-conditional makes this a no-op.
            CommmandExecutedEvent?.Invoke(this, new CommandExecutedItemEventArgs(item));
        }
    }
}
