/*
 * Builds one element list per record of the bound array. LoadSectionsAsync empties Sections,
 * queries the data source with the section's sort order, and for each record creates page data
 * around that record, sharing the data source and the page. It then loads a fresh ElementList from
 * the section content and binds it to that page data. Sections are rebuilt when the data source
 * changes after the first load and when stored changes affect the source. ElementCreator must be
 * set before loading, or no sections are built.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WelriVio.AppData;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Framework.Data;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.Utility;

namespace WelriVio.Framework.UI.Elements
{
    /// <summary>
    /// Repeats the section's elements once for every record of its array, each copy bound to its own record.
    /// </summary>
    public class RepeatingSectionElement : ElementBase
    {
        private readonly IMetadata _metadata;
        private readonly IDataHandler _data;
        private readonly ILogger _logger;
        private CpiRepeatingSection _section;

        protected override BindingType BindingPropertyType => BindingType.Array;

        /// <summary>
        /// Set from outside the constructor. While it is null, LoadSectionsAsync leaves Sections
        /// empty.
        /// </summary>
        public IElementCreator ElementCreator { get; set; }
        public ObservableCollection<ElementList> Sections { get; } = new ObservableCollection<ElementList>();

        public RepeatingSectionElement(IMetadata metadata, IDataHandler data, ILogger logger)
        {
            _metadata = metadata;
            _data = data;
            _logger = logger;
        }

        protected override bool OnInitialize()
        {
            _section = _metadata.FindRepeatingSection(ProjectionName, Content?.RepeatingSection);
            // Initialization succeeds only when the repeating section exists in the metadata.
            return _section != null;
        }

        protected override bool OnLoad()
        {
            ExecuteBackgroundTask(LoadSectionsAsync());
            return true;
        }

        protected override void OnDataSourceChanged()
        {
            base.OnDataSourceChanged();
            if (HasLoaded)
            {
                ExecuteBackgroundTask(LoadSectionsAsync());
            }
        }

        protected override void OnStoredDataChanged(DataChangeSet changeSet)
        {
            base.OnStoredDataChanged(changeSet);
            if (HasLoaded && DataSource != null && DataSource.IsEffectedByChangeSet(changeSet))
            {
                ExecuteBackgroundTask(LoadSectionsAsync());
            }
        }

        private async Task LoadSectionsAsync()
        {
            // Emptied before the checks, so a missing data source or creator leaves no old
            // sections behind.
            Sections.Clear();
            if (DataSource == null || ElementCreator == null)
            {
                return;
            }

            var query = new EntityQuery(DataSource);
            foreach (var order in _section.OrderBy ?? new CpiKeyValue[0])
            {
                // A value starting with "desc" in any case sorts descending. Any other value, or
                // null, sorts ascending.
                query.AddSort(order.Key, order.Value != null && order.Value.StartsWith("desc", System.StringComparison.OrdinalIgnoreCase) ? ESortOrder.Descending : ESortOrder.Ascending);
            }

            // No Take is set on this query, unlike the list element's page size.
            var result = await _data.GetRecordsAsync(query, CancellationToken.None);
            foreach (var entityRecord in result.Records)
            {
                var record = new RecordData(_logger, _metadata, _data);
                record.LoadRecord(DataSource.ProjectionName, entityRecord);
                var pageData = new PageData(record) { DataSource = DataSource, Page = PageData?.Page };
                var section = new ElementList(ElementCreator);
                // Load runs while the new list's PageData is still null, so each element is added
                // with null page data. Setting PageData next binds every element to the record and
                // picks the primary element.
                section.Load(ProjectionName, _section.Content);
                section.PageData = pageData;
                Sections.Add(section);
            }
        }
    }
}
