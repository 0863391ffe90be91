using WelriVio.Framework.Data;

namespace WelriVio.Framework.UI.Cards
{
    /// <summary>
    /// The record shown on one card: a view of the page's data over a record of its own.
    /// </summary>
    public class CardData : ViewData
    {
        public CardData(PageData pageData, RecordData record) : base(pageData, record)
        {
            Parent = pageData?.DefaultViewData;
            CanEdit = false;
        }
    }
}
