/*
 * Turns a list of items into CardPanel views for a recycler list, drawing each item with a card
 * definition. Subclasses may override which definition and which data object each item uses; by
 * default every item shares CardDef and serves as its own data. Search filtering is delegated to
 * each item's card definition.
 */
using System.Linq;
using Android.Views;
using WelriVio.Framework.UI.Elements.Lists;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.Utility;

namespace WelriVio.Framework.UI.Cards
{
    public class CardListAdapter<T> : RecyclerListAdapter<T> where T : class
    {
        CardDef _cardDef;

        public CardDef CardDef
        {
            get => _cardDef;
            set
            {
                _cardDef = value;
                NotifyDataSetChanged();
            }
        }

        protected virtual CardDef GetCardDefForItem(T item)
        {
            return CardDef;
        }

        protected virtual object GetCardItemForItem(T item)
        {
            return item;
        }

        protected override bool OnFilterItem(T item)
        {
            return GetCardDefForItem(item).MatchFilter(SearchText, item);
        }

        public override View GetItemView(T item, View convertView, ViewGroup parent, int itemPosition)
        {
            // A recycled panel has its definition and data cleared before the new ones are
            // assigned.
            var card = convertView as CardPanel;

            if (card == null)
                card = new CardPanel(parent.Context);
            else
            {
                card.CardDef = null;
                card.CardData = null;
            }

            var cardDef = GetCardDefForItem(item);

            // Card items that are not list element items leave the card without data.
            card.CardData = GetCardItemForItem(item) as ListElementItem;
            card.CardDef = cardDef;
            
            return card;
        }

        protected void SetAutomationIdentifier(T item, CardPanel container, int itemPosition)
        {
            // This uses the adapter-wide CardDef rather than the per-item one; for example,
            // position 3 gives 3, a colon and the title-cased label of the first card item.
            var firstItem = CardDef?.Items.FirstOrDefault();
            if (firstItem != null)
            {
                var descriptor = $"{itemPosition}:{firstItem.Label.ToTitleCase()}";
                container.SetAutomationIdentifier(descriptor);
            }
        }
    }
}
