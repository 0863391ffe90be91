using WelriVio.Framework.Data;
using WelriVio.Framework.UI.Cards;

namespace WelriVio.Framework.UI.Elements.Lists
{
    /// <summary>
    /// One row of a list element, shown as a card.
    /// </summary>
    public class ListElementItem : CardData
    {
        public ListElement List { get; }

        public ListElementItem(ListElement list, PageData pageData, RecordData record) : base(pageData, record)
        {
            List = list;
        }
    }
}
