/*
 * Holds and edits the planning dates of one task and, when loaded for a work order, its execution
 * instance. The form is built once in the constructor. Only the earliest start, latest start and
 * latest finish fields are editable, and only while inserting or updating. Each load, clear, save
 * or cancel ends in InitializeData, which swaps the bound rows and resets validation and pending
 * changes. It then recomputes the edit state and attaches the new rows to the update handler,
 * whose tracked changes a save submits before reloading. Validation collects all date-order errors
 * rather than stopping at the first.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using Weltador.Mobile.MWorkOrder.Core.Utility;
using WelriVio.UI.Fields;
using WelriVio.UI.Observables;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails
{
    [SuppressMessage("ReSharper", "UnusedMember.Local")]
    public class PlanningFormData : EiFormData
    {
        /// <summary>
        /// Passed to CreateFormBuilder as the name of the form being built.
        /// </summary>
        public const string FormName = "EIPlanning";

        private readonly IDataHandler _dataHandler;
        private readonly IUiController _uiController;
        private readonly IUpdateHandler _updateHandler;
        /// <summary>
        /// Set only by LoadExecutionInstanceAsync; LoadTaskAsync nulls it, and a null value forces
        /// the form to read-only in UpdateFormEditState.
        /// </summary>
        private WorkTask _wt;

        /// <summary>
        /// Kept from the last InitializeData so that save and cancel can reload the same work order
        /// by its sequence.
        /// </summary>
        private MobileWorkOrderRow _mobileWorkOrderRow;

        private JtExecutionInstanceRow _executionInstance;
        /// <summary>
        /// Base editability fed into UpdateFormEditState; false after a task load, otherwise the
        /// caller's flag or the workflow's answer.
        /// </summary>
        private bool _editableForm;

        private JtTaskRow _jtTaskRow;

        /// <summary>
        /// Assigned only in LoadExecutionInstanceAsync, from the workflow configuration matching
        /// the task; InitializeData does not reset it.
        /// </summary>
        private MobileWorkflowCfgFilterRow _filter;

        /// <summary>
        /// Raises a change only when a different row reference is assigned, so re-assigning the
        /// same row notifies nothing.
        /// </summary>
        public JtExecutionInstanceRow ExecutionInstance
        {
            get { return _executionInstance; }
            set
            {
                if (_executionInstance != value)
                {
                    _executionInstance = value;
                    OnPropertyChanged(() => ExecutionInstance);
                }
            }
        }

        public JtTaskRow JtTask
        {
            get { return _jtTaskRow; }
            set
            {
                if (_jtTaskRow != value)
                {
                    _jtTaskRow = value;
                    OnPropertyChanged(() => JtTask);
                }
            }
        }

        public MobileWorkflowCfgFilterRow Filter
        {
            get { return _filter; }
            set
            {
                if (_filter != value)
                {
                    _filter = value;
                    OnPropertyChanged(() => Filter);
                }
            }
        }

        public PlanningFormData(IDataHandler dataHandler, IUiController uiController, IUpdateHandler updateHandler)
        {
            _dataHandler = dataHandler;
            _uiController = uiController;
            _updateHandler = updateHandler;
            Title = Resources.Planning;
            SetupForm();
        }

        protected override WelriVio.UI.Forms.Form OnSetupForm()
        {
            var builder = _uiController.CreateFormBuilder<PlanningFormData>(this, FormName);
            // The instance's row fields are added read-only, while the task's fields below are
            // added with the builder's default editability.
            builder.AddRowReadOnlyFields(x => x.ExecutionInstance);
            builder.AddRowFields(x => x.JtTask);
            builder.SetFieldEditability(builder.Path<DateTime?>(x => x.ExecutionInstance.AllocatedStart), FieldEditability.Never);
            builder.SetFieldEditability(builder.Path<DateTime?>(x => x.ExecutionInstance.AllocatedFinish), FieldEditability.Never);
            builder.SetFieldEditability(builder.Path<DateTime?>(x => x.JtTask.PlannedStart), FieldEditability.Never);
            builder.SetFieldEditability(builder.Path<DateTime?>(x => x.JtTask.PlannedFinish), FieldEditability.Never);
            // These three are the only dates the user can change, and only while the form is
            // inserting or updating.
            builder.SetFieldEditability(builder.Path<DateTime?>(x => x.JtTask.EarliestStart), FieldEditability.InsertingOrUpdating);
            builder.SetFieldEditability(builder.Path<DateTime?>(x => x.JtTask.LatestStart), FieldEditability.InsertingOrUpdating);
            builder.SetFieldEditability(builder.Path<DateTime?>(x => x.JtTask.LatestFinish), FieldEditability.InsertingOrUpdating);
            builder.SetFieldEditability(builder.Path<DateTime?>(x => x.JtTask.SlaLatestStart), FieldEditability.Never);
            builder.SetFieldEditability(builder.Path<DateTime?>(x => x.JtTask.SlaLatestFinish), FieldEditability.Never);
            builder.SetFieldEditability(builder.Path<DateTime?>(x => x.JtTask.FixedStart), FieldEditability.Never);

            // Ten date fields, one per row, in this order; fields of the two rows not listed here
            // are left out of the layout.
            builder.SetLayout(new[] {
                new[] { builder.Path<DateTime?>(x => x.ExecutionInstance.AllocatedStart) },
                new[] { builder.Path<DateTime?>(x => x.ExecutionInstance.AllocatedFinish) },
                new[] { builder.Path<DateTime?>(x => x.JtTask.PlannedStart) },
                new[] { builder.Path<DateTime?>(x => x.JtTask.PlannedFinish) },
                new[] { builder.Path<DateTime?>(x => x.JtTask.EarliestStart) },
                new[] { builder.Path<DateTime?>(x => x.JtTask.LatestStart) },
                new[] { builder.Path<DateTime?>(x => x.JtTask.LatestFinish) },
                new[] { builder.Path<DateTime?>(x => x.JtTask.SlaLatestStart) },
                new[] { builder.Path<DateTime?>(x => x.JtTask.SlaLatestFinish) },
                new[] { builder.Path<DateTime?>(x => x.JtTask.FixedStart) }});
            return builder.Form;
        }
        
        private void UpdateFormEditState()
        {
            // Starts from the stored flag; the check below can only lower it to read-only, never
            // raise it to Update.
            Form.EditState = _editableForm ? FieldEditState.Update : FieldEditState.ReadOnly;
            // Read-only when there is no work task (task view or cleared), when it is on hold, or
            // when it is not to be planned and the instance is in Completed, Incompleted or Cancelled.
            // The null check must stay first, because the later checks dereference _wt.
            if (_wt == null || _wt.IsOnHold || (!_wt.IsToPlan && _wt.JtExecutionInstance.Objstate.GetValueOrDefault().IsIn(
                JtExecutionInstanceStates.Completed,
                JtExecutionInstanceStates.Incompleted,
                JtExecutionInstanceStates.Cancelled)))
            {
                Form.EditState = FieldEditState.ReadOnly;
            }
        }

        /// <summary>
        /// Leaves _wt, _editableForm and Filter as they were, so the recomputed edit state still
        /// depends on them.
        /// </summary>
        public override void Clear()
        {
            InitializeData(null, null, null);
        }

        public override async Task LoadTaskAsync(long mobileWorkOrderSeq, long taskSeq)
        {
            // Cleared before the fetch, so a task view always ends read-only even when the load
            // succeeds.
            _wt = null;
            var eiTask = await _dataHandler.GetTaskPlanningAsync(mobileWorkOrderSeq, taskSeq);
            if (eiTask == null)
            {
                InitializeData(null, null, null);
                return;
            }

            _editableForm = false;
            // No execution instance is passed, so only the task row is bound and attached to the
            // update handler.
            InitializeData(eiTask.TaskData.MobileWorkOrder, eiTask.TaskData.JtTask, null);
        }

        public override async Task LoadExecutionInstanceAsync(long mobileWorkOrderSeq, bool? isFormEditable = null)
        {
            var eiForm = await _dataHandler.GetExecutionInstancePlanningAsync(mobileWorkOrderSeq);
            if (eiForm == null)
            {
                InitializeData(null, null, null);
                return;
            }
            _wt = eiForm.WorkTask;
            // A passed flag skips the workflow query; for example false makes the base state
            // read-only without asking about EDIT_WORK_ASSIGNMENT.
            _editableForm = isFormEditable ?? await _dataHandler.IsActionAllowedByWorkflow(eiForm.WorkTask, "EDIT_WORK_ASSIGNMENT");
            Filter = await _dataHandler.GetMatchingWorkflowConfiguration(_wt.JtTask);
            InitializeData(eiForm.WorkTask.MobileWorkOrder, eiForm.WorkTask.JtTask, eiForm.WorkTask.JtExecutionInstance);
        }

        /// <summary>
        /// Order matters: the old task's listener is removed before the rows are replaced, and
        /// changes are forgotten before the new rows are attached.
        /// </summary>
        private void InitializeData(MobileWorkOrderRow mobileWorkOder, JtTaskRow task, JtExecutionInstanceRow executionInstance)
        {
            if (JtTask != null)
            {
                // Without this, edits to a discarded task row would still set HasChanges on this
                // form.
                JtTask.PropertyChanged -= ExecutionInstance_PropertyChanged;
            }

            ExecutionInstance = executionInstance;
            JtTask = task;
            _mobileWorkOrderRow = mobileWorkOder;
            Form.ClearValidation();
            // Dropping pending changes and clearing HasChanges here means binding new rows is
            // never counted as a user edit.
            _updateHandler.ForgetChanges();
            HasChanges = false;
            UpdateFormEditState();

            // With no task nothing is subscribed or attached, even if an execution instance was
            // passed.
            if (JtTask == null) return;
            // Only edits to the task row set HasChanges; changes to the execution instance do not
            // raise it.
            JtTask.PropertyChanged += ExecutionInstance_PropertyChanged;
            if (ExecutionInstance != null)
            {
                // Null in the task view, where only the task is tracked.
                _updateHandler.Attach(ExecutionInstance);
            }
            _updateHandler.Attach(JtTask);
        }

        /// <summary>
        /// Despite its name, it is subscribed to the task row's PropertyChanged in InitializeData.
        /// </summary>
        private void ExecutionInstance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            HasChanges = true;
        }

        protected override async Task OnSaveChangesAsync()
        {
            await _updateHandler.SubmitChangesAsync();
            // Reloads without an editable flag, so editability is asked of the workflow again even
            // if the first load passed one.
            await LoadExecutionInstanceAsync(_mobileWorkOrderRow.MobileWorkOrderSeq);
        }

        /// <summary>
        /// Runs every check rather than returning early, so all bad fields get marked. Each failing
        /// check moves focus, so the last one found keeps it.
        /// </summary>
        protected override bool OnValidate()
        {
            Form.ClearValidation();
            bool valid = true;

            if (!Form.ValidateRequiredFields())
            {
                valid = false;
            }

            // A null EarliestStart makes the lifted comparison false. For example, a latest start
            // of 08:00 against an earliest start of 09:00 marks LatestStart invalid.
            if (JtTask.LatestStart != null && JtTask.LatestStart < JtTask.EarliestStart)
            {
                var loweredField = Form.FindField(ObservableBase.Path<DateTime?>(() => JtTask.LatestStart));
                var greaterField = Form.FindField(ObservableBase.Path<DateTime?>(() => JtTask.EarliestStart));
                var error = string.Format(Resources.CannotBeBefore, loweredField.Name, greaterField.Name);
                WelriVio.UI.Forms.Form.SetFieldInvalid(loweredField, error);
                Form.FocusOnField(loweredField);
                valid = false;
            }

            if (JtTask.LatestFinish != null && JtTask.LatestFinish < JtTask.LatestStart)
            {
                var loweredField = Form.FindField(ObservableBase.Path<DateTime?>(() => JtTask.LatestFinish));
                var greaterField = Form.FindField(ObservableBase.Path<DateTime?>(() => JtTask.LatestStart));
                var error = string.Format(Resources.CannotBeBefore, loweredField.Name, greaterField.Name);
                WelriVio.UI.Forms.Form.SetFieldInvalid(loweredField, error);
                Form.FocusOnField(loweredField);
                valid = false;
            }

            // Here the finish field is the one marked and focused, and the message names the
            // finish first, then the start.
            if (JtTask.ActualStart != null && JtTask.ActualFinish != null && JtTask.ActualStart > JtTask.ActualFinish)
            {
                var loweredField = Form.FindField(ObservableBase.Path<DateTime?>(() => JtTask.ActualStart));
                var greaterField = Form.FindField(ObservableBase.Path<DateTime?>(() => JtTask.ActualFinish));
                var error = string.Format(Resources.CannotBeBefore, greaterField.Name, loweredField.Name);
                WelriVio.UI.Forms.Form.SetFieldInvalid(greaterField, error);
                Form.FocusOnField(greaterField);
                valid = false;
            }

            // Compared with local DateTime.Now, so any actual finish later than the current moment
            // is rejected.
            if (JtTask.ActualFinish != null && JtTask.ActualFinish > DateTime.Now)
            {
                var loweredField = Form.FindField(ObservableBase.Path<DateTime?>(() => JtTask.ActualFinish));
                var error = Resources.NotFuture;
                WelriVio.UI.Forms.Form.SetFieldInvalid(loweredField, error);
                Form.FocusOnField(loweredField);
                valid = false;
            }

            return valid;
        }

        protected override async Task OnCancelChangesAsync()
        {
            // Reloading rebuilds the bound rows from the data handler, and InitializeData forgets
            // the tracked edits.
            await LoadExecutionInstanceAsync(_mobileWorkOrderRow.MobileWorkOrderSeq);
        }

        public override async Task<bool> ValidateForm()
        {
            return await ValidateAsync();
        }
    }
}
