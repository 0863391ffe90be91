/*
 * Declares the delegate cards use to read an attribute path from a data context, and three card
 * definition builders: from a selector, from a list, or from a card with its related list.
 */
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.Framework.Execution.Commands;

namespace WelriVio.Framework.UI.Cards
{
    public delegate object CardValueProvider(AttributePath attributePath, object datacontext);

    public interface ICardDefCreator
    {
        CardDef CreateCardDef(string projectionName, CpiSelector selector, CardValueProvider valueProvider);
        CardDef CreateCardDef(string projectionName, CpiList list, CardValueProvider valueProvider, ICommandExecutor commandExecutor, bool unlimitedFields);
        CardDef CreateCardDef(string projectionName, CpiCard card, CpiList relatedList, CardValueProvider valueProvider, ICommandExecutor commandExecutor);
    }
}
