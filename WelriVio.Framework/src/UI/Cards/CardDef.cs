using System;
using System.Collections.Generic;
using System.Linq;
using WelriVio.Framework.Data;

namespace WelriVio.Framework.UI.Cards
{
    /// <summary>
    /// How a card shows a record: its title and its items, in order.
    /// </summary>
    public sealed class CardDef
    {
        public string Title { get; }
        public IReadOnlyList<CardDefItem> Items { get; }

        public CardDef(string title, IEnumerable<CardDefItem> items)
        {
            Title = title;
            Items = items?.ToList() ?? new List<CardDefItem>();
        }

        /// <summary>
        /// True when the search term is empty or one of the card's texts for the item contains it.
        /// </summary>
        public bool MatchFilter(string searchTerm, object item)
        {
            if (string.IsNullOrEmpty(searchTerm))
            {
                return true;
            }

            var viewData = item as ViewData;
            return Items.Select(x => x.GetText(viewData)).Any(x => x != null && x.IndexOf(searchTerm, StringComparison.CurrentCultureIgnoreCase) >= 0);
        }
    }
}
