/*
 * Every path ends in a CardDef of label plus CardDefItems built with the shared metadata,
 * expression runner and logger. A list falls through to the card path when the metadata holds the
 * card it names, and its own content is then ignored.
 */
using System.Collections.Generic;
using System.Linq;
using WelriVio.AppData.Expressions;
using WelriVio.Framework.Execution.Commands;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.Utility;

namespace WelriVio.Framework.UI.Cards
{
    /// <summary>
    /// Builds card definitions from the metadata: a list's card (or, without one, the list's own
    /// fields), a selector's fields, or a card's content.
    /// </summary>
    public sealed class CardDefCreator : ICardDefCreator
    {
        private readonly IMetadata _metadata;
        private readonly IExpressionRunner _expressionRunner;
        private readonly ILogger _logger;

        public CardDefCreator(IMetadata metadata, IExpressionRunner expressionRunner, ILogger logger)
        {
            _metadata = metadata;
            _expressionRunner = expressionRunner;
            _logger = logger;
        }

        /// <summary>
        /// A null selector still yields a definition, with a null label and no items.
        /// </summary>
        public CardDef CreateCardDef(string projectionName, CpiSelector selector, CardValueProvider valueProvider)
        {
            return new CardDef(selector?.Label, FieldItems(projectionName, selector?.Content, valueProvider));
        }

        /// <summary>
        /// FindCard gets list?.Card, which is null when the list is null. A found card wins, and
        /// the list then only supplies a fallback label.
        /// </summary>
        public CardDef CreateCardDef(string projectionName, CpiList list, CardValueProvider valueProvider, ICommandExecutor commandExecutor, bool unlimitedFields)
        {
            var card = _metadata.FindCard(projectionName, list?.Card);
            if (card != null)
            {
                return CreateCardDef(projectionName, card, list, valueProvider, commandExecutor);
            }

            // A missing list or list content becomes an empty sequence, giving an empty definition
            // rather than null.
            IEnumerable<CpiFieldContent> content = list?.Content ?? new CpiFieldContent[0];
            // Ranking applies only when unlimitedFields is false and the ranking holds at least
            // one name. Otherwise every entry keeps its own order.
            if (!unlimitedFields && list?.FieldRanking != null && list.FieldRanking.Length > 0)
            {
                content = list.FieldRanking
                    .Select(name => content.FirstOrDefault(x => x.Field?.Attribute == name || x.Field?.Name == name))
                    .Where(x => x != null);
            }

            return new CardDef(list?.Label, FieldItems(projectionName, content, valueProvider));
        }

        /// <summary>
        /// Entries with neither a field nor markdown are dropped. The label falls back to the
        /// related list's label when the card is null or has none.
        /// </summary>
        public CardDef CreateCardDef(string projectionName, CpiCard card, CpiList relatedList, CardValueProvider valueProvider, ICommandExecutor commandExecutor)
        {
            var items = (card?.Content ?? new CpiCardContent[0])
                .Where(x => x.Field != null || x.MarkdownText != null)
                .Select(x => new CardDefItem(_metadata, _expressionRunner, _logger, projectionName, x.Field, x.MarkdownText, x.Override, valueProvider));
            return new CardDef(card?.Label ?? relatedList?.Label, items);
        }

        /// <summary>
        /// Entries without a field are skipped, and items get no markdown or override. ToList
        /// builds each item once, here.
        /// </summary>
        private IEnumerable<CardDefItem> FieldItems(string projectionName, IEnumerable<CpiFieldContent> content, CardValueProvider valueProvider)
        {
            return (content ?? new CpiFieldContent[0])
                .Where(x => x.Field != null)
                .Select(x => new CardDefItem(_metadata, _expressionRunner, _logger, projectionName, x.Field, null, null, valueProvider))
                .ToList();
        }
    }
}
