using WelriVio.Framework.Data;
using WelriVio.Metadata;
using WelriVio.UI.Lists;
using System.Net.NetworkInformation;
using WelriVio.Framework.UI.Cards;
using WelriVio.Framework.UI.Elements.Lists;

namespace WelriVio.Framework.UI.Lookups
{
    /// <summary>
    /// Represents a single listelement in listelements
    /// </summary>
    public class LovItem : CardData
    {
        /// <summary>
        /// Constructor for LovItem
        /// </summary>
        /// <param name="pageData"></param>
        /// <param name="record"></param>
        public LovItem(PageData pageData, RecordData record) : base(pageData, record)
        {

        }

        /// <summary>
        /// Reads a field value by name from the underlying record; any missing-name behaviour is
        /// the record's own.
        /// </summary>
        public object this[string name] => Record[name];
    }

}
