/*
 * Loads map pins from every pin definition of the metadata map and tracks which pin's card is
 * open. On load and on reload, LoadPinsAsync empties Pins and queries each definition's own entity
 * set, or else the element's data source. Each query selects the definition's attributes plus its
 * latitude and longitude attributes. Every record with both coordinates becomes a pin carrying its
 * card data, an interpolated label and a colour from the emphasis expression. Setting
 * CurrentCardPin opens or closes the native card panel, and GetCardDefForPin builds the card shown
 * for a pin.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WelriVio.AppData;
using WelriVio.AppData.Expressions;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI.Cards;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.UI;
using WelriVio.Utility;

namespace WelriVio.Framework.UI.Elements.Maps
{
    /// <summary>
    /// A map of pins: each pin definition reads its records (latitude, longitude, colour) from its
    /// data source; tapping a pin shows its record as a card.
    /// </summary>
    public class MapElement : ElementWithButtonBase
    {
        private readonly IMetadata _metadata;
        private readonly IDataHandler _data;
        private readonly ILogger _logger;
        private readonly ICardDefCreator _cardDefCreator;
        private MapPin _currentCardPin;

        public CpiMap Map { get; private set; }
        public ObservableCollection<MapPin> Pins { get; } = new ObservableCollection<MapPin>();
        /// <summary>
        /// When this is null, setting CurrentCardPin changes only the property, and no panel is
        /// shown or closed.
        /// </summary>
        public INativeMapElement NativeMapElement { get; set; }

        public MapPin CurrentCardPin
        {
            get => _currentCardPin;
            set
            {
                // The panel is touched only on a real change. Switching from one pin to another
                // calls ShowCardPanel again.
                if (SetProperty(ref _currentCardPin, value))
                {
                    if (value == null)
                    {
                        NativeMapElement?.CloseCardPanel();
                    }
                    else
                    {
                        NativeMapElement?.ShowCardPanel();
                    }
                }
            }
        }

        public MapElement(IMetadata metadata, IDataHandler data, ILogger logger, ICardDefCreator cardDefCreator)
        {
            _metadata = metadata;
            _data = data;
            _logger = logger;
            _cardDefCreator = cardDefCreator;
            OpenElementButtonCommand = Command.FromMethod(() => DisplayState = ElementDisplayState.FullScreen, OpenElementButtonCommandCanExecute);
        }

        protected override bool OnInitialize()
        {
            Map = _metadata.FindMap(ProjectionName, Content?.Map);
            if (Map == null)
            {
                return false;
            }

            // The label comes from the map only; no content override is read here.
            Label = Map.Label;
            return true;
        }

        protected override bool OnLoad()
        {
            // The pins load in the background, so OnLoad returns before any pin exists.
            ExecuteBackgroundTask(LoadPinsAsync());
            return true;
        }

        protected override void OnReloadData()
        {
            base.OnReloadData();
            ExecuteBackgroundTask(LoadPinsAsync());
        }

        public CardDef GetCardDefForPin(MapPin pin)
        {
            // The card is looked up in the definition's data source projection, falling back to
            // the element's projection. A null pin leads to a lookup with a null card name.
            var card = _metadata.FindCard(pin?.Definition?.DatasourceProjection ?? ProjectionName, pin?.Definition?.Card);
            return card == null ? null : _cardDefCreator?.CreateCardDef(ProjectionName, card, null, null, CommandExecutor);
        }

        private async Task LoadPinsAsync()
        {
            // Pins is emptied before the definitions are read, so a reload rebuilds every pin.
            Pins.Clear();
            foreach (var definition in Map.Pins?.Values ?? Enumerable.Empty<CpiMapPin>())
            {
                // A definition without its own entity set uses the element's bound data source.
                // When that source is null the definition adds no pins.
                var source = definition.DatasourceEntitySet == null ? DataSource
                    : EntityDataSource.FromEntitySet(_metadata, definition.DatasourceProjection ?? ProjectionName, definition.DatasourceEntitySet);
                if (source == null)
                {
                    continue;
                }

                var query = new EntityQuery(source);
                // The coordinate attributes are always added to the set. A null coordinate name is
                // removed on the next line.
                var attributes = new HashSet<string>(definition.SelectAttributes ?? new string[0]) { definition.Latitude, definition.Longitude };
                query.SelectAttributes = attributes.Where(x => x != null).ToArray();
                // Definitions are queried one after another and awaited, so the pins of earlier
                // definitions come first in Pins.
                var result = await _data.GetRecordsAsync(query, CancellationToken.None);
                foreach (var entityRecord in result.Records)
                {
                    var record = new RecordData(_logger, _metadata, _data);
                    record.LoadRecord(source.ProjectionName, entityRecord);
                    var latitude = ToDouble(record[definition.Latitude]);
                    var longitude = ToDouble(record[definition.Longitude]);
                    // A record missing either coordinate gets no pin.
                    if (latitude != null && longitude != null)
                    {
                        var data = new CardData(PageData, record);
                        // The colour comes from the offline emphasis expression when set,
                        // otherwise the general one, evaluated against this record's card data.
                        Pins.Add(new MapPin(definition, data, latitude.Value, longitude.Value,
                            InterpolateString(definition.Label), UmaColor.FromEmphasis(ExpressionRunner.GetEmphasis(definition.OfflineEmphasis ?? definition.Emphasis, data))));
                    }
                }
            }

            // The count covers only records that became pins, across all definitions.
            ElementButtonItemsCount = Pins.Count;
        }

        private static double? ToDouble(object value)
        {
            return value == null ? (double?)null : System.Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// One pin on a map: where it is, its label and colour, and the record it stands for.
    /// </summary>
    public sealed class MapPin
    {
        public CpiMapPin Definition { get; }
        public CardData CardData { get; }
        public double Latitude { get; }
        public double Longitude { get; }
        public string Label { get; }
        public UmaColor? Color { get; }

        public MapPin(CpiMapPin definition, CardData data, double latitude, double longitude, string label, UmaColor? color)
        {
            Definition = definition;
            CardData = data;
            Latitude = latitude;
            Longitude = longitude;
            Label = label;
            Color = color;
        }
    }
}
