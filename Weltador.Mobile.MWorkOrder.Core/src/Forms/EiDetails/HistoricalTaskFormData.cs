/*
 * Shows one historical task row read-only, with its cancel and incompletion causes rendered as
 * combo fields. The constructor builds the form once. The three-argument
 * LoadExecutionInstanceAsync then fills both cause lists, fetches the row by execution instance
 * and task sequence, and hides the work order number, task sequence and description for the
 * showAssociatedTask intent. The base-class load overloads finish without doing anything, and
 * Clear drops the row.
 */
using System;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework.UI;
using WelriVio.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Services;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails
{
    /// <summary>
    /// Carries a single address string as the payload of an event.
    /// </summary>
    public class AddressActivatedEventArgs : EventArgs
    {
        public string Address { get; set; }

        public AddressActivatedEventArgs(string address)
        {
            Address = address;
        }
    }

    public class HistoricalTaskFormData : EiFormData
    {
        /// <summary>
        /// Name handed to the form builder when this form is created.
        /// </summary>
        private const string FormName = "EIHistoricalTaskDetails";

        private MobileObjectEiRow _historicalTask;

        private readonly IDataHandler _data;
        private readonly IUiController _uiController;
        private readonly IAppPermissions _permissions;
        private readonly IAppNavigationService _appNavigationService;
        private readonly IDialogService _dialogService;

        private Field _woNoField;
        private Field _taskSeqField;
        private Field _descriptionField;

        private ComboField _cancelCauseField;
        private ComboField _incompletionCauseField;

        public MobileObjectEiRow HistoricalTask
        {
            get => _historicalTask;
            set
            {
                // Compares by reference, so change notification is raised only when a different
                // row object is assigned.
                if (_historicalTask != value)
                {
                    _historicalTask = value;
                    OnPropertyChanged(() => HistoricalTask);
                }
            }
        }
        
        public HistoricalTaskFormData(IDataHandler data, IAppNavigationService appNavigationService, IUiController uiController, IAppPermissions permissions, IDialogService dialogService)
        {
            _data = data;
            _uiController = uiController;
            _permissions = permissions;
            _appNavigationService = appNavigationService;
            _dialogService = dialogService;

            // Called after every service is stored, because form setup reads _uiController.
            this.SetupForm();
        }


        protected override Form OnSetupForm()
        {
            var builder = _uiController.CreateFormBuilder<HistoricalTaskFormData>(this, FormName);

            // Registered before the row fields are added; the ComboField casts below depend on
            // these two fields having that type.
            builder.OverrideFieldType(builder.Path<string>(x => x.HistoricalTask.CancelCause), typeof(ComboField));
            builder.OverrideFieldType(builder.Path<string>(x => x.HistoricalTask.IncompletionCause), typeof(ComboField));

            //Add row
            builder.AddRowReadOnlyFields(x => x.HistoricalTask, true);

            // Kept so LoadExecutionInstanceAsync can toggle their visibility after a load.
            _woNoField = builder.GetField(builder.Path<long?>(x => x.HistoricalTask.WoNo));
            _taskSeqField = builder.GetField(builder.Path<long>(x => x.HistoricalTask.TaskSeq));
            _descriptionField = builder.GetField(builder.Path<string>(x => x.HistoricalTask.Description));

            _cancelCauseField = (ComboField)builder.GetField(builder.Path<string>(x => x.HistoricalTask.CancelCause));
            _incompletionCauseField = (ComboField)builder.GetField(builder.Path<string>(x => x.HistoricalTask.IncompletionCause));

            // One field per layout row, in top-to-bottom order; fields not kept in members are
            // referenced by their binding path.
            builder.SetLayout(new[] {
                new [] {_woNoField.Id},
                new [] {_taskSeqField.Id},
                new [] {_descriptionField.Id},
                new [] {builder.Path<long>(x => x.HistoricalTask.ExecutionInstanceSeq) },
                new [] {builder.Path<DateTime?>(x => x.HistoricalTask.PlannedStart)},
                new [] {builder.Path<DateTime?>(x => x.HistoricalTask.PlannedFinish)},
                new [] {builder.Path<DateTime?>(x => x.HistoricalTask.ActualStart)},
                new [] {builder.Path<DateTime?>(x => x.HistoricalTask.ActualFinish)},
                new [] {builder.Path<string>(x => x.HistoricalTask.State)},
                new [] {builder.Path<string>(x => x.HistoricalTask.CancelCause)},
                new [] {builder.Path<string>(x => x.HistoricalTask.IncompletionCause)},
            });

            return builder.Form;
        }

        /// <summary>
        /// Both cause lists come from one data call and go straight into the combo fields created
        /// in OnSetupForm.
        /// </summary>
        private async Task UpdateSelectableItems()
        {
            var eiSelectableData = await _data.GetIncompletionAndCancelTaskCausesSelectableDataAsync();

            _cancelCauseField.ItemsSource = eiSelectableData.CancelTaskCauses;
            _incompletionCauseField.ItemsSource = eiSelectableData.IncompletionCause;
        }

        public async Task LoadExecutionInstanceAsync(long executionInstanceSeq, long taskSeq,
            HistoricalExecutionInstancesNavParam.Intentions intent)
        {
            // Lists are filled before the row is assigned, so the combos already hold their items
            // when the row's cause values arrive.
            await UpdateSelectableItems();

            HistoricalTask = await _data.GetMobileObjectEiRow(executionInstanceSeq, taskSeq);

            // With showAssociatedTask the work order number, task sequence and description are all
            // hidden; any other intent shows all three.
            _woNoField.IsVisible = (intent != HistoricalExecutionInstancesNavParam.Intentions.showAssociatedTask);
            _taskSeqField.IsVisible = _woNoField.IsVisible;
            _descriptionField.IsVisible = _woNoField.IsVisible;
        }

        /// <summary>
        /// This form loads a historical task by execution instance and task, so a work task load
        /// is a completed no-op.
        /// </summary>
        public override Task LoadTaskAsync(long mobileWorkOrderSeq, long taskSeq)
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// The base-class load by work order sequence also returns a finished task; loading goes
        /// through the overload taking execution instance and task sequence.
        /// </summary>
        public override Task LoadExecutionInstanceAsync(long mobileWorkOrderSeq, bool? isFormEditable = null)
        {
            return Task.FromResult(0);
        }

        public override void Clear()
        {
            // Assigning null through the property raises a change notification when a row was
            // loaded.
            HistoricalTask = null;
        }
    }
}
