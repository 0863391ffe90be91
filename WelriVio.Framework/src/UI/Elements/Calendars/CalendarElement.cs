/*
 * Reads the records of the element's data source and turns each into calendar events, then hands
 * the events and resources to a native calendar view. Initialization resolves the calendar
 * metadata and its resources. Loading runs in the background on first load, and after that on data
 * source changes and on stored data changes that affect the source. Both attaching the native view
 * and finishing a load push the current lists, so either order works.
 */
using System;
using System.Collections.Generic;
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
using WelriVio.Utility;

namespace WelriVio.Framework.UI.Elements.Calendars
{
    /// <summary>
    /// A calendar of the records of its data source: each record gives the events the calendar's
    /// event definitions read from it (start, end, colour, resource), shown by the platform's calendar.
    /// </summary>
    public class CalendarElement : ElementBase
    {
        private readonly IMetadata _metadata;
        private readonly IDataHandler _data;
        private readonly ILogger _logger;
        /// <summary>
        /// Null until a view is attached. ShowEvents does nothing while it is null.
        /// </summary>
        private ICalendarElement _nativeCalendar;

        public CpiCalendar Calendar { get; private set; }
        public List<CalendarEvent> Events { get; } = new List<CalendarEvent>();
        public List<CalendarResource> Resources { get; } = new List<CalendarResource>();

        public ICalendarElement NativeCalendar
        {
            get => _nativeCalendar;
            // Pushes what is already loaded, so a view attached after a load is not left empty.
            set
            {
                _nativeCalendar = value;
                ShowEvents();
            }
        }

        public CalendarElement(IMetadata metadata, IDataHandler data, ILogger logger)
        {
            _metadata = metadata;
            _data = data;
            _logger = logger;
        }

        /// <summary>
        /// Returns false when the metadata has no calendar for the content's calendar name.
        /// Otherwise each resource is copied, with its key used as the label when it has none.
        /// </summary>
        protected override bool OnInitialize()
        {
            Calendar = _metadata.FindCalendar(ProjectionName, Content?.Calendar);
            if (Calendar == null)
            {
                return false;
            }

            Label = Calendar.Label;
            foreach (var resource in Calendar.Resources ?? new Dictionary<string, CpiCalendarResource>())
            {
                Resources.Add(new CalendarResource { Id = resource.Key, Label = resource.Value.Label ?? resource.Key });
            }

            return true;
        }

        protected override bool OnLoad()
        {
            ExecuteBackgroundTask(LoadEventsAsync());
            return true;
        }

        protected override void OnDataSourceChanged()
        {
            base.OnDataSourceChanged();
            // Skipped before the first load, which OnLoad starts itself.
            if (HasLoaded)
            {
                ExecuteBackgroundTask(LoadEventsAsync());
            }
        }

        protected override void OnStoredDataChanged(DataChangeSet changeSet)
        {
            base.OnStoredDataChanged(changeSet);
            // Reloads only when the change set touches the current data source.
            if (HasLoaded && DataSource != null && DataSource.IsEffectedByChangeSet(changeSet))
            {
                ExecuteBackgroundTask(LoadEventsAsync());
            }
        }

        private async Task LoadEventsAsync()
        {
            // Clearing first means a null data source ends with an empty calendar being shown.
            Events.Clear();
            if (DataSource != null)
            {
                var query = new EntityQuery(DataSource);
                // The set merges each definition's start and end attributes into the select
                // attributes, so a shared name is queried once.
                var attributes = new HashSet<string>(Calendar.SelectAttributes ?? new string[0]);
                foreach (var definition in Calendar.Events ?? new CpiCalendarEvent[0])
                {
                    if (definition.Start != null) attributes.Add(definition.Start);
                    if (definition.End != null) attributes.Add(definition.End);
                }

                query.SelectAttributes = attributes.ToArray();
                var result = await _data.GetRecordsAsync(query, CancellationToken.None);
                // Each record is checked against every definition: 3 records and 2 definitions
                // give at most 6 events.
                foreach (var entityRecord in result.Records)
                {
                    var record = new RecordData(_logger, _metadata, _data);
                    record.LoadRecord(DataSource.ProjectionName, entityRecord);
                    var data = new CardData(PageData, record);
                    foreach (var definition in Calendar.Events ?? new CpiCalendarEvent[0])
                    {
                        var calendarEvent = CreateEvent(definition, data);
                        if (calendarEvent != null)
                        {
                            Events.Add(calendarEvent);
                        }
                    }
                }
            }

            ShowEvents();
        }

        private CalendarEvent CreateEvent(CpiCalendarEvent definition, CardData data)
        {
            // A start value that is not a DateTime, including null, gives no event.
            if (!(data.Record[definition.Start] is DateTime start))
            {
                return null;
            }

            // End falls back to start when its value is missing or not a DateTime, giving a
            // zero-length event.
            var end = data.Record[definition.End] as DateTime? ?? start;
            // The id comes from the primary key; the title is the card name, else the definition
            // name; the colour comes from emphasis evaluated on the card data; the resource is the
            // first resource key, or null.
            return new CalendarEvent
            {
                Id = data.Record.ToPrimaryKey()?.ToKeySeparatedValues(),
                EventName = definition.Name,
                Title = definition.Card ?? definition.Name,
                Start = start,
                End = end,
                AllDay = definition.AllDay,
                Color = UmaColor.FromEmphasis(ExpressionRunner.GetEmphasis(definition.Emphasis, data)),
                ResourceId = definition.Resources?.Keys.FirstOrDefault(),
                Data = data,
            };
        }

        private void ShowEvents()
        {
            if (_nativeCalendar != null)
            {
                _nativeCalendar.AddResourceSegments(Resources);
                // Events are passed as a ToList copy, while the resources list is passed as is.
                _nativeCalendar.ShowCalendar(Events.ToList());
            }
        }
    }
}
