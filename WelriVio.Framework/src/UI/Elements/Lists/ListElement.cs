/*
 * Shows the records of an array as cards, loaded one page at a time. Initialization resolves the
 * list, builds its card definition, creates a "none" sort option plus one option per attribute
 * field with the list's default order applied, and builds an optional command block. ReloadItems
 * builds a fresh first-page query from the data source, selected attributes and active sorts, then
 * runs LoadItemsAsync through the updater, which empties and refills Items. LoadMoreAsync appends
 * the next page using the query returned with the previous page. The selected record's key is kept
 * in the list state, so the matching item is selected again when items reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WelriVio.AppData;
using WelriVio.AppData.Expressions;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI.Cards;
using WelriVio.Framework.UI.Commands;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.UI;
using WelriVio.Utility;

namespace WelriVio.Framework.UI.Elements.Lists
{
    /// <summary>
    /// A list of the records of an array (or entity set) shown as cards. It loads a page at a time
    /// through the data handler, sorts by the list's order or the sort the user picks, and reloads
    /// when its data source or the stored data behind it changes.
    /// </summary>
    public class ListElement : ElementWithButtonBase
    {
        /// <summary>
        /// Used as the Take of every query that CreateQuery builds.
        /// </summary>
        public const int PageSize = 25;

        private readonly IMetadata _metadata;
        private readonly IDataHandler _data;
        private readonly ICardDefCreator _cardDefCreator;
        private readonly ILogger _logger;
        /// <summary>
        /// Runs LoadItemsAsync with a cancellation token. AddItemsAsync checks the token after the
        /// fetch, so a cancelled load adds no items.
        /// </summary>
        private readonly CancellingUpdater _loader;
        /// <summary>
        /// Query for the next page. ReloadItems sets it to a first-page query, each loaded page
        /// replaces it with the result's next query, and it is null when there is no data source or
        /// no further page.
        /// </summary>
        private EntityQuery _nextQuery;
        private bool _hasMoreItems;
        private ListElementItem _selectedItem;
        private CardDef _cardDef;

        protected override BindingType BindingPropertyType => BindingType.Array;

        public CpiList List { get; private set; }
        public ViewableCollection<ListElementItem> Items { get; } = new ViewableCollection<ListElementItem>();
        public List<ListSortOption> SortOptions { get; } = new List<ListSortOption>();
        public ListElementState State { get; private set; }
        public CommandBlock Commands { get; private set; }

        public CardDef CardDef
        {
            get => _cardDef;
            private set => SetProperty(ref _cardDef, value);
        }

        public bool HasMoreItems
        {
            get => _hasMoreItems;
            private set => SetProperty(ref _hasMoreItems, value);
        }

        public ListElementItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (SetProperty(ref _selectedItem, value))
                {
                    if (State != null)
                    {
                        // The selection is stored as the primary key in key-separated form, or
                        // null when cleared. AddItemsAsync compares loaded records against this
                        // value.
                        State.Selection = value?.Record?.ToPrimaryKey()?.ToKeySeparatedValues();
                    }

                    if (Commands != null)
                    {
                        // The list commands take the selected item as their view data.
                        Commands.ViewData = value;
                    }
                }
            }
        }

        public ListElement(IMetadata metadata, IDataHandler data, ICardDefCreator cardDefCreator, ILogger logger)
        {
            _logger = logger;
            _metadata = metadata;
            _data = data;
            _cardDefCreator = cardDefCreator;
            _loader = new CancellingUpdater(LoadItemsAsync);
            // Opening the element switches it to full-screen display.
            OpenElementButtonCommand = Command.FromMethod(() => DisplayState = ElementDisplayState.FullScreen, OpenElementButtonCommandCanExecute);
        }

        protected override bool OnInitialize()
        {
            // The list is looked up in the content's data source projection when one is given,
            // otherwise in the page's projection.
            List = _metadata.FindList(Content.DatasourceProjection ?? ProjectionName, Content?.List);
            if (List == null)
            {
                return false;
            }

            Label = Content.Override?.Label ?? List.Label;
            CardDef = _cardDefCreator?.CreateCardDef(ProjectionName, List, null, CommandExecutor, false);
            // The "none" option has a null attribute and always comes first. SortBy treats it as
            // switching sorting off.
            SortOptions.Add(new ListSortOption(WelriVio.Localization.Strings.None, null));
            foreach (var field in List.Content?.Select(x => x.Field).Where(x => x?.Attribute != null) ?? Enumerable.Empty<CpiField>())
            {
                SortOptions.Add(new ListSortOption(field.Label ?? field.Attribute, field.Attribute));
            }

            // The list's default order is applied only to attributes that have a sort option. For
            // example, an entry Name with value "DESC" makes the Name option descending, while
            // "asc" or a null value makes it ascending.
            foreach (var order in List.OrderBy ?? new CpiKeyValue[0])
            {
                var option = SortOptions.FirstOrDefault(x => x.Attribute == order.Key);
                if (option != null)
                {
                    option.SortOrder = IsDescending(order.Value) ? ESortOrder.Descending : ESortOrder.Ascending;
                }
            }

            // Commands are built only when the list has command groups and an executor exists.
            // Otherwise Commands stays null, and SelectedItem skips it.
            if (List.CommandGroups != null && CommandExecutor != null)
            {
                Commands = new CommandBlock(UpdatingState, _metadata, CommandExecutor, ExpressionRunner);
                Commands.Load(ProjectionName, List.CommandGroups, false, false, false);
            }

            return true;
        }

        /// <summary>
        /// A case-insensitive prefix test, so "desc", "Descending" and "DESC" all count as
        /// descending.
        /// </summary>
        private static bool IsDescending(string order) => order != null && order.StartsWith("desc", StringComparison.OrdinalIgnoreCase);

        protected override void OnPageDataChanged(PageData oldValue, PageData newValue)
        {
            // The state is rebuilt from the new page's view state before base handling, so a
            // restored selection belongs to the new page.
            State = new ListElementState(newValue?.ViewState, Content?.List);
            base.OnPageDataChanged(oldValue, newValue);
        }

        protected override bool OnLoad()
        {
            ReloadItems();
            return true;
        }

        protected override void OnDataSourceChanged()
        {
            base.OnDataSourceChanged();
            // A change of data source before the first load is ignored, because OnLoad loads the
            // items anyway.
            if (HasLoaded)
            {
                ReloadItems();
            }
        }

        protected override void OnReloadData()
        {
            base.OnReloadData();
            ReloadItems();
        }

        protected override void OnStoredDataChanged(DataChangeSet changeSet)
        {
            base.OnStoredDataChanged(changeSet);
            // Only change sets that affect this list's data source trigger a reload.
            if (HasLoaded && DataSource != null && DataSource.IsEffectedByChangeSet(changeSet))
            {
                ReloadItems();
            }
        }

        /// <summary>
        /// Sorts by the option (none turns sorting off); the other options lose their order.
        /// </summary>
        public void SortBy(ListSortOption option, ESortOrder sortOrder)
        {
            // Every option is cleared first, so after SortBy at most one option is sorted.
            // Initialization can leave several options sorted from the list's order.
            foreach (var other in SortOptions)
            {
                other.SortOrder = null;
            }

            if (!option.IsNone)
            {
                option.SortOrder = sortOrder;
            }

            ReloadItems();
        }

        public void ReloadItems()
        {
            // The query is built before the background load starts. With no data source it is
            // null, and LoadItemsAsync then only empties the list.
            _nextQuery = DataSource == null ? null : CreateQuery();
            ExecuteBackgroundTask(_loader.UpdateAsync());
        }

        public Task LoadMoreAsync()
        {
            if (!HasMoreItems || _nextQuery == null)
            {
                return Task.CompletedTask;
            }

            // Runs with no cancellation token, so a later reload does not cancel a page being
            // appended.
            return AddItemsAsync(_nextQuery, CancellationToken.None);
        }

        private EntityQuery CreateQuery()
        {
            var query = new EntityQuery(DataSource) { Take = PageSize };
            // A set, so an attribute that appears both in the select list and as a field is
            // requested once.
            var attributes = new HashSet<string>(List?.SelectAttributes ?? new string[0]);
            foreach (var field in List?.Content?.Select(x => x.Field).Where(x => x?.Attribute != null) ?? Enumerable.Empty<CpiField>())
            {
                attributes.Add(field.Attribute);
            }

            query.SelectAttributes = attributes.ToArray();
            // Sorts are added in SortOptions order, meaning field order and not the order of the
            // list's OrderBy entries. For example, if OrderBy names B then A but field A comes
            // before B, A becomes the primary sort.
            foreach (var option in SortOptions.Where(x => x.SortOrder != null))
            {
                query.AddSort(option.Attribute, option.SortOrder.Value);
            }

            return query;
        }

        private async Task LoadItemsAsync(CancellationToken cancelToken)
        {
            // The query is captured before the await, because AddItemsAsync replaces _nextQuery
            // with the following page's query.
            var query = _nextQuery;
            Items.Clear();
            HasMoreItems = false;
            if (query != null)
            {
                await AddItemsAsync(query, cancelToken);
            }

            // The button count is the number of loaded items, which after a reload is at most one
            // page.
            ElementButtonItemsCount = Items.Count;
        }

        private async Task AddItemsAsync(EntityQuery query, CancellationToken cancelToken)
        {
            var result = await _data.GetRecordsAsync(query, cancelToken);
            // A cancelled load throws here, before any record is added to Items.
            cancelToken.ThrowIfCancellationRequested();
            foreach (var entityRecord in result.Records)
            {
                var record = new RecordData(_logger, _metadata, _data);
                record.LoadRecord(query.DataSource.ProjectionName, entityRecord);
                var item = new ListElementItem(this, PageData, record);
                Items.Add(item);
                if (State?.Selection != null && record.ToPrimaryKey()?.ToKeySeparatedValues() == State.Selection)
                {
                    // The backing field is set directly, so no change notification is raised and
                    // neither State nor Commands is updated here.
                    _selectedItem = item;
                }
            }

            // A null next query marks the last page and turns HasMoreItems off.
            _nextQuery = result.GetNextQuery();
            HasMoreItems = _nextQuery != null;
        }
    }
}
