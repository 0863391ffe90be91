using System.Linq;
using System.Threading.Tasks;
using WelriVio.AppData;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI.Cards;
using WelriVio.Framework.UI.Lookups;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;

namespace WelriVio.Framework.UI.Elements.Selectors
{
    /// <summary>
    /// Shows the page's record as a card and lets the user pick another record of the page's data
    /// source from a list of values; the picked record becomes the page's record.
    /// </summary>
    public class SelectorElement : RecordLoaderElement
    {
        private readonly IMetadata _metadata;
        private readonly ICardDefCreator _cardDefCreator;
        private readonly ILovService _lovService;
        private CpiSelector _selector;

        public CardDef CardDef { get; private set; }

        public bool IsOpenable => _lovService != null && DataSource != null;

        /// <summary>
        /// The picked record as the selector's card names it, or the selector's label without one.
        /// </summary>
        public string Title => CardDef?.Items.FirstOrDefault()?.GetText(LoaderViewData) ?? Header;

        protected override BindingType BindingPropertyType => BindingType.Reference;

        public SelectorElement(IMetadata metadata, ICardDefCreator cardDefCreator, ILovService lovService) : base(metadata)
        {
            _metadata = metadata;
            _cardDefCreator = cardDefCreator;
            _lovService = lovService;
            HasHeader = true;
        }

        protected override CpiRecordLoader OnInitializeRecordLoader()
        {
            _selector = _metadata.FindSelector(ProjectionName, Content?.Selector);
            if (_selector != null)
            {
                Label = _selector.Label;
                CardDef = _cardDefCreator?.CreateCardDef(ProjectionName, _selector, null);
            }

            return _selector;
        }

        /// <summary>
        /// Opens the list of values; the record picked there is loaded as the page's record.
        /// </summary>
        public async Task<bool> OpenSelectorLov()
        {
            if (DataSource == null || _lovService == null)
            {
                return false;
            }

            var key = await _lovService.OpenLovAsync(new EntityQuery(DataSource), _selector, Header, LoaderViewData?.Record?.ToPrimaryKey());
            if (key == null)
            {
                return false;
            }

            PageData.Filter = PageValues.FromPrimaryKey(key);
            await LoadPageRecordAsync();
            return true;
        }
    }
}
