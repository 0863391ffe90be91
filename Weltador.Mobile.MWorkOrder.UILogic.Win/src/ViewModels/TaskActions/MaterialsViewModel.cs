/*
 * View model for the materials task action that shows a planned list and a reported list of
 * materials beside one shared form. Selecting an item in either list clears the other list's
 * selection and loads that item into the form, and having nothing selected loads a new material
 * entry instead. Quick issue and unissue are added to Actions, and their visibility is
 * recalculated on navigation and, for unissue, whenever the selection changes. Navigating to the
 * page activates and loads both lists before the form is loaded, and leaving it deactivates them.
 */
using Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Core.Lists.TaskActions;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Events.EventArguments;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.UI;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Forms;
using WelriVio.Framework.UI.Navigation;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.TaskActions
{
    public class MaterialsViewModel : WorkTaskContextViewModel<MaterialsFormData>, IMaterialsViewModel, IActionNavigationAware
    {
        /// <summary>
        /// Set while code clears one list's selection, so the other SelectedItemChanged handler
        /// ignores the event this raises instead of reloading the form or clearing the first list
        /// in turn.
        /// </summary>
        private bool _selectingItem = false;
        private FormDataAction _unissueAction;
        private FormDataAction _quickIssueAction;

        public MaterialsListData PlannedListData { get; }
        public MaterialsListData ReportedListData { get; }
        public Command IssueCommand { get; private set; }

        /// <summary>
        /// Kept for the static CanShowQuickIssue and CanShowUnIssue checks, which need it alongside
        /// the work task.
        /// </summary>
        private IDataHandler _dataHandler;

        public MaterialsViewModel(IDataHandler data, IWorkTaskContext workTaskContext, MaterialsFormData formData, IUiController uiController, IEventAggregator eventAggregator, IAppPermissions _permissionsTemp) : base(workTaskContext, formData, eventAggregator)
        {
            _dataHandler = data;

            // Only the HasChanges notification is mirrored; the handler compares against this view
            // model's property name, which is the same name the form data raises.
            FormData.PropertyChanged += FormData_PropertyChanged;

            PlannedListData = new MaterialsListData(data, uiController, eventAggregator);
            PlannedListData.MaterialsToShow = MaterialView.Planned;
            PlannedListData.RelatedFormData = FormData;
            PlannedListData.SelectedItemChanged += PlannedListData_SelectedItemChanged;

            ReportedListData = new MaterialsListData(data, uiController, eventAggregator);
            ReportedListData.MaterialsToShow = MaterialView.Reported;
            ReportedListData.RelatedFormData = FormData;
            ReportedListData.SelectedItemChanged += ReportedListData_SelectedItemChanged;

            IssueCommand = Command.FromAsyncMethod(OnQuickIssueAsync);
            _quickIssueAction = new FormDataAction(Resources.QuickIssue, Symbol.Accept, IssueCommand);
            _quickIssueAction.IsVisible = true;
            Actions.Add(_quickIssueAction);

            _unissueAction = new FormDataAction(Resources.Unissue, Symbol.Undo, FormData.UnissueCommand);
            _unissueAction.IsVisible = false;
            Actions.Add(_unissueAction);
        }
        private void FormData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(HasChanges))
            {
                HasChanges = FormData.HasChanges;
            }
        }

        /// <summary>
        /// Example: picking a planned item clears the reported selection (that handler returns at
        /// once because the flag is set), hides unissue and loads the planned item into the form.
        /// </summary>
        private void PlannedListData_SelectedItemChanged(object sender, EventArgs e)
        {
            if (!_selectingItem)
            {
                _selectingItem = true;
                ReportedListData.SelectedItem = null;
                _selectingItem = false;
                _unissueAction.IsVisible = false;
                LoadSelectedMaterial();
            }
        }

        /// <summary>
        /// Unissue is offered only for reported materials, so its visibility is awaited from the
        /// permission check before the selected item is loaded.
        /// </summary>
        private async void ReportedListData_SelectedItemChanged(object sender, EventArgs e)
        {
            if (!_selectingItem)
            {
                _selectingItem = true;
                PlannedListData.SelectedItem = null;
                _selectingItem = false;
                _unissueAction.IsVisible = await MaterialsFormData.CanShowUnIssue(WorkTaskContext.WorkTask, _dataHandler);
                LoadSelectedMaterial();
            }
        }

        protected override void OnAddNew()
        {
            CreateNewMaterial();
        }

        /// <summary>
        /// Both lists are awaited one after the other and the form is reloaded last, after the
        /// lists hold the current work task's data.
        /// </summary>
        protected async override void OnExecutionInstanceChanged(WorkTaskChangedEventArgs e)
        {
            base.OnExecutionInstanceChanged(e);

            // A details refresh has nothing to reload, so the lists and form are refreshed only
            // for other change types.
            if (e.ChangeType != ExecutionInstanceChangeType.Details)
            {
                await PlannedListData.LoadAsync(WorkTaskContext.WorkTask);
                await ReportedListData.LoadAsync(WorkTaskContext.WorkTask);
                await FormData.ReloadAsync(WorkTaskContext.WorkTask);
            }
        }

        /// <summary>
        /// Clearing selections normally goes through the handlers above, which end by loading a new
        /// material entry because nothing is selected.
        /// </summary>
        private void CreateNewMaterial()
        {
            PlannedListData.SelectedItem = null;
            ReportedListData.SelectedItem = null;
        }

        /// <summary>
        /// The flag stops the handlers from reloading the form while the selections are cleared. If
        /// a list item was selected, the form is explicitly reset to a new entry so quick issue
        /// never acts on an existing material; with no selection, the entry already in the form is
        /// issued as it stands.
        /// </summary>
        private async Task OnQuickIssueAsync()
        {
            bool hadSelection = PlannedListData.SelectedItem != null || ReportedListData.SelectedItem != null;
            _selectingItem = true;
            CreateNewMaterial();
            _selectingItem = false;
            if (hadSelection)
            {
                // Reading Value throws if the work order sequence has no value.
                await FormData.LoadNewMaterialAsync(WorkTaskContext.MobileWorkOrderSeq.Value);
            }

            await FormData.QuickIssueAsync();
        }

        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
            // Navigating to this URI leaves both lists active, while any other destination
            // deactivates them.
            if (e.Uri?.ToString() != "app://external")
            {
                PlannedListData.IsActive = false;
                ReportedListData.IsActive = false;
            }
        }

        /// <summary>
        /// The lists must finish loading before LoadSelectedMaterial, which does nothing while
        /// either list is still updating.
        /// </summary>
        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);
            PlannedListData.IsActive = true;
            await PlannedListData.LoadAsync(WorkTaskContext.WorkTask);

            ReportedListData.IsActive = true;
            await ReportedListData.LoadAsync(WorkTaskContext.WorkTask);

            LoadSelectedMaterial();

            _quickIssueAction.IsVisible = await MaterialsFormData.CanShowQuickIssue(WorkTaskContext.WorkTask, _dataHandler);
            _unissueAction.IsVisible = await MaterialsFormData.CanShowUnIssue(WorkTaskContext.WorkTask, _dataHandler);
        }

        /// <summary>
        /// If both lists had a selection, the planned item wins.
        /// </summary>
        private async void LoadSelectedMaterial()
        {
            if (!ReportedListData.IsUpdating && !PlannedListData.IsUpdating)
            {
                var material = PlannedListData.SelectedItem ?? ReportedListData.SelectedItem;

                if (material == null)
                {
                    // No item selected, start a new material entry
                    await FormData.LoadNewMaterialAsync(WorkTaskContext.MobileWorkOrderSeq.Value);
                }
                else
                {
                    // An existing material is identified by the work order sequence together with
                    // its line item number, line item detail and maintenance material order
                    // number.
                    await FormData.LoadExistingMaterialAsync(WorkTaskContext.WorkTask.MobileWorkOrderSeq, material.Material.LineItemNo, material.Material.LineItemNoDetail, material.Material.MaintMaterialOrderNo);
                }
            }
        }

        /// <summary>
        /// Action navigation is handled like page navigation; the action arguments are not used.
        /// </summary>
        public void OnActionNavigatedFrom(ActionNavigationEventArgs ae, NavigationEventArgs e, IDictionary<string, object> state)
        {
            OnNavigatedFrom(e, state);
        }

        public void OnActionNavigatedTo(ActionNavigationEventArgs ae, NavigationEventArgs e, IDictionary<string, object> state)
        {
            OnNavigatedTo(e, state);
        }
    }
}
