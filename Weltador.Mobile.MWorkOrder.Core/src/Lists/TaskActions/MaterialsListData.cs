/*
 * Shows the material lines of one work order task, filtered by MaterialsToShow, and keeps the
 * selection and an IsRelevant flag up to date across refreshes. Either LoadAsync overload takes
 * the work order number and task sequence from a work task or a pool task, then calls UpdateAsync.
 * That runs OnUpdateAsync, which remembers the selected row id, rebuilds Items, selects the
 * matching row again and recomputes IsRelevant. Setting MaterialsToShow only swaps the summary
 * layout and does not reload by itself. Changes to material request rows trigger a reload.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using WelriVio.Framework.Data;
using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Lists;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions
{
    /// <summary>
    /// Holds the data of materials in a task retrieved from the specified <see cref="IDataHandler"/>.
    /// It also has the capability to sort the list, refresh it and summary modifications can be performed through
    /// this class.
    /// </summary>
    public class MaterialsListData : ListData<MaterialSummary>
    {
        #region Fields

        /// <summary>
        /// This one value is the filter passed to the query, the choice of summary layout and the
        /// rule used for IsRelevant.
        /// </summary>
        private MaterialView _materialsToShow;
        private bool _isRelevant;

        private readonly IDataHandler _data;

        /// <summary>
        /// Both keys stay null until a LoadAsync call with a non-null argument. The query runs only
        /// when both have a value.
        /// </summary>
        private long? _woNo;
        private long? _taskSeq;

        /// <summary>
        /// Read by UpdateIsRelevant for the work state of the planned view.
        /// </summary>
        private WorkTask _wt;
        private PoolTask _pt;

        #endregion

        #region Properties
        //==============================================================

        /// <summary>
        /// Gets/sets the data of the current edit form (if any).
        /// </summary>
        public MaterialsFormData RelatedFormData { get; set; }

        /// <summary>
        /// Defines which kind of materials should be shown by this list.
        /// </summary>
        public MaterialView MaterialsToShow
        {
            get { return _materialsToShow; }
            set
            {
                // The layout is looked up again only when the view actually changes, so assigning
                // the same value does nothing.
                if (_materialsToShow != value)
                {
                    _materialsToShow = value;
                    OnMaterialsToShowChanged();
                }
            }
        }

        /// <summary>
        /// Recomputed at the end of every update. PropertyChanged is raised only when the value
        /// flips.
        /// </summary>
        public bool IsRelevant
        {
            get { return _isRelevant; }
            private set
            {
                if (_isRelevant != value)
                {
                    _isRelevant = value;
                    OnPropertyChanged(() => IsRelevant);
                }
            }
        }

        #endregion

        #region Constructors
        //==============================================================

        public MaterialsListData(IDataHandler data, IUiController uiController, IEventAggregator eventAggregator)
            : base(uiController, eventAggregator)
        {
            _data = data;
        }

        #endregion

        #region Update members
        //==============================================================

        /// <summary>
        /// Loads the data for the specified work task.
        /// </summary>
        public Task LoadAsync(WorkTask wt)
        {
            // A null argument keeps the earlier keys and task, so the call just refreshes the
            // current data.
            if (wt != null)
            {
                _wt = wt;
                _woNo = wt.WoNo;
                _taskSeq = wt.TaskSeq;
            }

            return UpdateAsync();
        }

        /// <summary>
        /// Loads the data for the specified pool task.
        /// </summary>
        public Task LoadAsync(PoolTask pt)
        {
            if (pt != null)
            {
                _pt = pt;
                // For a pool task, both keys come from its mobile work order.
                _woNo = pt.MobileWorkOrder.WoNo;
                _taskSeq = pt.MobileWorkOrder.TaskSeq;
            }

            return UpdateAsync();
        }

        protected override async Task OnUpdateAsync()
        {
            // Get the current selected row ID, this will be used to retain the selection over refreshes.
            long? previousRowId = null;
            // The line open in the edit form takes priority over the list selection, so the record
            // being edited stays selected after the reload.
            if (RelatedFormData != null && RelatedFormData.MobileMaterialReqLine != null)
                previousRowId = RelatedFormData.MobileMaterialReqLine.RowId;
            else if (SelectedItem != null)
                previousRowId = SelectedItem.Material.RowId;

            if (_woNo != null && _taskSeq != null)
            {
                var rows = await _data.GetTaskMaterialsAsync(_woNo.Value, _taskSeq.Value, MaterialsToShow);
                MaterialSummary itemToSelect = null;

                // Add all summaries
                using (Items.DeferRefresh())
                {
                    Items.Clear();
                    foreach (var row in rows)
                    {
                        var summary = new MaterialSummary(row.Material, row.SyncPart, row.ConditionCode,
                            row.MaterialLocation, row.MaintMaterialReqLine);

                        Items.Add(summary);

                        // The row id is compared with a nullable value. When nothing was selected
                        // before, no row matches and the selection ends up empty. For example, if
                        // previousRowId is 42, the summary built from the row with RowId 42 is
                        // selected.
                        if (row.Material.RowId == previousRowId)
                            itemToSelect = summary;
                    }
                }
                // This runs after the deferred scope has closed, so the chosen summary is already
                // in Items. If the earlier row has gone, it sets null and clears the selection.
                SelectedItem = itemToSelect;
            }
            else
            {
                Items.Clear();
            }

            // Update the appropriate property that determines the availability of this list.
            UpdateIsRelevant();
        }

        /// <summary>
        /// Updates the <see cref="IsRelevant"/> property.
        /// </summary>
        private void UpdateIsRelevant()
        {
            // Without both keys no query ran, so the list counts as not relevant whatever the
            // view.
            if (_woNo == null || _taskSeq == null)
            {
                IsRelevant = false;
                return;
            }

            switch (MaterialsToShow)
            {
                // When no work task has been loaded, _wt is null and every state comparison below
                // is false, so the planned list is not relevant.
                case MaterialView.Planned:
                    // The list of planned materials becomes irrelevant when task is finished.
                    if (_wt?.WorkState == ExecutionInstanceWorkState.Planning || _wt?.WorkState == ExecutionInstanceWorkState.Working ||
                        _wt?.WorkState == ExecutionInstanceWorkState.WorkingOnHold)
                    {
                        IsRelevant = true;
                    }
                    else if (_wt?.WorkState == ExecutionInstanceWorkState.Reporting ||
                        _wt?.WorkState == ExecutionInstanceWorkState.Reporting)
                    {
                        // While reporting, the planned list is only relevant if it actually holds
                        // lines.
                        IsRelevant = Items.Count > 0;
                    }
                    else
                    {
                        IsRelevant = false;
                    }
                    break;
                case MaterialView.Reported:
                    // The reported view is only relevant when the last update returned at least
                    // one line.
                    IsRelevant = Items.Count > 0;
                    break;
                default:
                    // If no specific case, then the available check determines isRelevant.
                    IsRelevant = true;
                    break;
            }
        }

        protected override async void OnDataChanged(DataChangedEventArgs args)
        {
            base.OnDataChanged(args);

            // If changes are done on this table (even if it is uncommitted), we should sync the list.
            if ((args.Cause != "Sync" && args.ChangeSet.HasChanges<MobileMaterialReqLineRow>()) || args.ChangeSet.HasChanges<MaintMaterialReqLineRow>())
            {
                // This runs for mobile request-line changes whose cause is not "Sync", and for
                // every maintenance request-line change, including those from sync.
                await UpdateAsync();
            }
        }

        #endregion

        #region Compare members
        //==============================================================

        protected override int OnSortItem(MaterialSummary x, MaterialSummary y)
        {
            // Lines are sorted by ascending row id, so RowId 7 comes before RowId 12.
            return Comparer<long>.Default.Compare(x.Material.RowId, y.Material.RowId);
        }

        #endregion

        #region Dynamic Summary Def handling
        //==============================================================

        private void OnMaterialsToShowChanged()
        {
            // Planned and Reported each use a named layout. Any other view falls back to the
            // default summary definition for the type.
            switch (MaterialsToShow)
            {
                case MaterialView.Planned:
                    ItemSummaryDef = SummaryDefController.GetSummaryDef(typeof(MaterialSummary),
                        MaterialSummary.PlannedLayoutName);
                    break;
                case MaterialView.Reported:
                    ItemSummaryDef = SummaryDefController.GetSummaryDef(typeof(MaterialSummary),
                        MaterialSummary.ReportedLayoutName);
                    break;
                default:
                    ItemSummaryDef = SummaryDefController.GetSummaryDef(typeof(MaterialSummary));
                    break;
            }
        }

        /// <summary>
        /// The designer opens on the same named layout that OnMaterialsToShowChanged applied, so
        /// edits change the layout being shown.
        /// </summary>
        protected override Task<bool> OnOpenSummaryDefDesigner()
        {
            if (MaterialsToShow == MaterialView.Planned)
            {
                return SummaryDefController.OpenSummaryDefDesigner(typeof(MaterialSummary),
                    MaterialSummary.PlannedLayoutName, Items);
            }
            if (MaterialsToShow == MaterialView.Reported)
            {
                return SummaryDefController.OpenSummaryDefDesigner(typeof(MaterialSummary),
                    MaterialSummary.ReportedLayoutName, Items);
            }
            // Views without a named layout use the base designer behaviour.
            return base.OnOpenSummaryDefDesigner();
        }

        #endregion
    }
}
