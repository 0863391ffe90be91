/*
 * Builds a grid of work-order counts for one of three two-field groupings and keeps the chosen
 * grouping in the home view settings. LoadData fills the grouping options, stores the priorities
 * and selects the saved grouping; the SelectedGroupingType setter then calls
 * GroupingTypeSelectionChanged, which awaits MakeGroups and assigns the result to
 * GroupedDataItems. MakeGroups asks QuickFilterHelper for filter groups and their display texts
 * and the data handler for counts. It lays the cells out in rows of a fixed width, keeps only rows
 * with a nonzero count and then removes empty columns.
 */
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Utility;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.UI;
using WelriVio.UI.Observables;
using WelriVio.Utility;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;


namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Main
{
    public class TwoFieldGroupingControlViewModel : WelriVio.UI.Observables.ViewModelBase, Interfaces.ITwoFieldGroupingControlViewModel
    {
        #region Fields

        private readonly IAppNavigationService _navigationService;
        private readonly IDataHandler _dataHandler;
        private readonly ISettings _settings;

        /// <summary>
        /// Set only for the duration of LoadData; GroupingTypeSelectionChanged reads it to decide
        /// whether to save the selection.
        /// </summary>
        private bool _loading = false;
        private IEnumerable<MaintenancePriorityRow> _priorities = null;
        private ObservableCollection<GroupedDataItem> _groupedDataItems = null;
        private ObservableCollection<SelectableItem<GroupingType>> _groupingTypes = null;
        private SelectableItem<GroupingType> _selectedGroupingType = null;
        private Visibility _controlVisibility = Visibility.Visible;

        #endregion

        #region Properties

        /// <summary>
        /// A null collection collapses the control.
        /// </summary>
        public ObservableCollection<GroupedDataItem> GroupedDataItems { get => _groupedDataItems; set { SetProperty(ref _groupedDataItems, value); SetControlVisibility(); } }
        public ObservableCollection<SelectableItem<GroupingType>> GroupingTypes { get => _groupingTypes; set => SetProperty(ref _groupingTypes, value); }
        /// <summary>
        /// SetProperty returns true only when the value changes, so picking the same grouping again
        /// does not rebuild the grid.
        /// </summary>
        public SelectableItem<GroupingType> SelectedGroupingType { get => _selectedGroupingType; set { if (SetProperty(ref _selectedGroupingType, value) == true) { GroupingTypeSelectionChanged(_selectedGroupingType); } } }
        public Visibility ControlVisibility { get { return _controlVisibility; } set { SetProperty(ref _controlVisibility, value); } }

        private void SetControlVisibility()
        {
            if (GroupedDataItems == null)
            {
                ControlVisibility = Visibility.Collapsed;
            }
        }

        #endregion

        #region Constructors

        public TwoFieldGroupingControlViewModel(
            IAppNavigationService navigationService,
            IDataHandler dataHandler,
            IEventAggregator eventAggregator,
            WelriVio.Framework.Profiles.ILocalProfile localProfile)
        {
            _navigationService = navigationService;
            _dataHandler = dataHandler;
            // The "WorkOrderGroupingType" key is read and written inside this settings subgroup.
            _settings = localProfile.Settings.GetSubGroup("Views/Home");
        }

        #endregion

        #region Methods

        public void LoadData(IEnumerable<TaskObject> taskObject, IEnumerable<MaintenancePriorityRow> maintenancePriority)
        {
            _loading = true;

            GroupingTypes = new ObservableCollection<SelectableItem<GroupingType>>(new List<SelectableItem<GroupingType>>()
            {
                new SelectableItem<GroupingType>(Resources.WorkOrderType_Priority, GroupingType.WorkOrderType_Priority),
                new SelectableItem<GroupingType>(Resources.Timeline_Priority, GroupingType.Timeline_Priority),
                new SelectableItem<GroupingType>(Resources.Timeline_WorkOrderType, GroupingType.Timeline_WorkOrderType)
            });
            _priorities = maintenancePriority;

            // Falls back to WorkOrderType_Priority when nothing is stored; if no option matches,
            // the selection is null and no grid is built.
            var defaultSelectedItem = GroupingTypes.FirstOrDefault(x => x.Value == _settings.GetEnum<GroupingType>("WorkOrderGroupingType", GroupingType.WorkOrderType_Priority));
            SelectedGroupingType = defaultSelectedItem;

            _loading = false;
        }

        /// <summary>
        /// Returns void, so the caller does not wait for the grid to be rebuilt.
        /// </summary>
        public async void GroupingTypeSelectionChanged(SelectableItem<GroupingType> selectedItem)
        {
            if (selectedItem != null)
            {
                GroupedDataItems = await MakeGroups(selectedItem.Value);

                // Read after the await, so the save is skipped only if loading is still marked at
                // that point.
                if (!_loading)
                {
                    _settings.Set("WorkOrderGroupingType", selectedItem.Value);
                }
            }
        }

        private async Task<ObservableCollection<GroupedDataItem>> MakeGroups(GroupingType selectedGroupType)
        {
            // Row width: 2 unless the grouping takes its column count from the work-order type or
            // timeline filters.
            int navigationColumns = 2;
            if (selectedGroupType == GroupingType.WorkOrderType_Priority)
            {
                navigationColumns = QuickFilterHelper.WOTypeFilter.Count;
            }
            else if (selectedGroupType == GroupingType.Timeline_Priority || selectedGroupType == GroupingType.Timeline_WorkOrderType)
            {
                navigationColumns = QuickFilterHelper.TimeLineFilters.Count;
            }

            // Priorities passed to LoadData are reused; they are fetched only when none were
            // given.
            var maintPriorities = _priorities ?? await _dataHandler.GetPrioritiesAsync();

            var filterGroups = QuickFilterHelper.MakeFilterGroups(selectedGroupType, maintPriorities);
            // Counts are looked up by the key "header-subheader" built from each cell's display
            // texts below, and missing keys count as 0.
            var woCounts = await _dataHandler.GetWoCountsForGroupedDataAsync(selectedGroupType, filterGroups);

            List<GroupedDataItem> newData = new List<GroupedDataItem>();
            // Holds the row being filled; it is reused for every row and overwritten slot by slot.
            var tempData = new GroupedDataItem[navigationColumns];

            int rowIndex = 0, columnIndex = 0, index = 0;
            foreach (var displayTexts in QuickFilterHelper.MakeFilterDisplayTexts(filterGroups))
            {
                var key = string.Format("{0}-{1}", displayTexts[0], displayTexts[1]);
                // Pairs each display-text entry with the filter group at the same position, so
                // both sequences must be in the same order.
                var filter = filterGroups[index];
                GroupedDataItem groupedData = new GroupedDataItem(columnIndex, rowIndex)
                {
                    HeaderLabel = displayTexts[0],
                    SubheaderLabel = displayTexts[1],
                    Filter = filter,
                    Count = woCounts.ContainsKey(key) ? woCounts[key] : 0,
                };
                // The lambda captures this iteration's filter, so each cell navigates with its own
                // filter.
                groupedData.SelectedGroupedDataItemCommand = Command.FromMethod(() => _navigationService.NavigateToExecutionInstanceDetail(FilterHelper.MakeEiNavParam(filter)));
                tempData[columnIndex] = groupedData;
                columnIndex++;

                if (columnIndex == navigationColumns)
                {
                    // A row whose counts are all 0 is dropped and rowIndex is not advanced, so the
                    // next kept row takes its place. Cells after the last full row never reach
                    // newData.
                    if (tempData.Where(i => i != null).Any(i => i.Count > 0))
                    {
                        newData.AddRange(tempData);
                        rowIndex++;
                    }
                    columnIndex = 0;
                }
                index++;
            }

            if (newData.Any())
            {
                // Walks from the highest column down to 1, so column 0 always stays. With columns
                // 0 to 3 and only column 2 all zero, the remaining cells keep ColumnIndex 0, 1 and
                // 3, because indices are not renumbered.
                for (var col = newData.Max(d => d.ColumnIndex); col > 0; col--)
                {
                    var canEmptyColumn = newData.Where(d => d.ColumnIndex == col).ToArray();
                    if (canEmptyColumn.All(x => x.Count == 0))
                    {
                        foreach (var columnItem in canEmptyColumn)
                            newData.Remove(columnItem);
                    }
                }
            }

            return new ObservableCollection<GroupedDataItem>(newData);
        }

        #endregion
    }
}
