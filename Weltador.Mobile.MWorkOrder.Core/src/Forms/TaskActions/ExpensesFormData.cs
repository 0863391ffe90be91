/*
 * Drives a task expense entry form. It builds fields from an expense row plus a separate per-unit
 * cost, loads a new or stored expense for a work task, picks insert, update or read-only mode, and
 * saves through the update handler. Every load path ends in InitializeExpense, which detaches the
 * old row, resets change tracking, sets the row and Cost, recomputes form state and title, then
 * attaches the new row. Editing quantity or cost recomputes the cost amount, and changing the
 * transaction type clears the cost category. Saving gives new rows a transaction id, submits, then
 * reloads or starts a fresh expense.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Services;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Core.Utility;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Observables;
using WelriVio.Utility;
using Command = WelriVio.UI.Command;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions
{
    /// <summary>
    /// FormData class for the my expenses task form
    /// </summary>
    public class ExpensesFormData : FormData
    {
        /// <summary>
        /// The form definition name
        /// </summary>
        private const string ExpenseFormName = "TaskExpenses";


        /// <summary>
        /// Title shown for the form, set by UpdateFormTitleText from the current edit state and
        /// whether the row is new.
        /// </summary>
        private string _formTitleText;
        #region Properties

        /// <summary>
        /// Row being edited. It is null when no expense can be created, which happens when there is
        /// no work task or the task is in the Reporting work state.
        /// </summary>
        private MobileTaskExpensesRow _expense;

        /// <summary>
        /// Per-unit cost, seeded from the row's CalculatedCost on load. It is only used to derive
        /// CostAmount.
        /// </summary>
        private double? _cost;
        private JtCostCategoryRow _costCategory;
        private readonly IDataHandler _data;
        private readonly IUpdateHandler _updateHandler;
        private readonly IUiController _uiController;
        private readonly IAppLookupService _lookupService;
        private readonly IAppPermissions _permissions;
        private readonly IToastService _toastService;
        private readonly IAppNavigationService _navigation;
        private readonly IUser _userInfo;
        private DoubleField _qtyField;
        private Field _comment;
        private Field _costAmountField;
        private Field _costCategoryField;
        private LookupField _costCategoryLookupField;
        private ComboField _transactionType;
        /// <summary>
        /// Work task owning the expense. It is used for the lock checks, transaction id allocation,
        /// navigation after save, and reloads.
        /// </summary>
        private WorkTask _wt;

        public bool IsReadOnly => Form.EditState == FieldEditState.ReadOnly;

        public string FormTitleText
        {
            get { return _formTitleText; }
            set
            {
                if (_formTitleText != value)
                {
                    _formTitleText = value;
                    OnPropertyChanged(() => FormTitleText);
                }
            }
        }

        /// <summary>
        /// The Expense
        /// </summary>
        public MobileTaskExpensesRow TaskExpense
        {
            get { return _expense; }
            private set
            {
                if (_expense != value)
                {
                    _expense = value;
                    OnPropertyChanged(() => TaskExpense);
                }
            }
        }

        /// <summary>
        /// The cost per unit
        /// </summary>
        public double? Cost
        {
            get { return _cost; }
            set
            {
                if(_cost!=value)
                {
                    _cost = value;
                    OnPropertyChanged(() => Cost);          
                }
            }
        }

        /// <summary>
        /// Cost category
        /// </summary>
        public JtCostCategoryRow CostCategory
        {
            get { return _costCategory; }
            set
            {
                if (_costCategory != value)
                {
                    _costCategory = value;

                    // Keeps the summary shown by the lookup field in step with the selected
                    // category. A null category clears the lookup display, and both property
                    // changes are raised together.
                    CostCategorySummary = value == null ? null : new CostCategorySummary(_costCategory);

                    OnPropertyChanged(() => CostCategory);
                    OnPropertyChanged(() => CostCategorySummary);
                }
            }
        }

        /// <summary>
        /// Cost category summary object
        /// </summary>
        public CostCategorySummary CostCategorySummary { get; private set; } 
        #endregion

        public ExpensesFormData(IDataHandler data, IUpdateHandler updateHandler, IUiController uiController, IAppLookupService lookupService,
            IAppPermissions permissions, IToastService toast, IAppNavigationService navigation, IUser userInfo)
        {
            _data = data;
            _updateHandler = updateHandler;
            _uiController = uiController;
            _lookupService = lookupService;
            _permissions = permissions;
            _toastService = toast;
            _navigation = navigation;
            _userInfo = userInfo;
            // If Form is not built yet, Form?.EditState is null and the title falls to the view
            // title. InitializeExpense recomputes it once an expense is loaded.
            UpdateFormTitleText();
            SetupForm();
        }

        /// <summary>
        /// Builds the form from the row's fields and then adjusts them. Cost amount is required but
        /// read-only because it is computed. Quantity accepts signed values. The cost category is
        /// edited through a lookup field bound to CostCategorySummary instead of the raw id field.
        /// </summary>
        protected override Form OnSetupForm()
        {
            var builder = _uiController.CreateFormBuilder(this, ExpenseFormName);

            builder.AddRowFields(x => x.TaskExpense);

            builder.AddField(x => x.Cost);

            _costAmountField = builder.GetField(builder.Path(x => x.TaskExpense.CostAmount));
            _costAmountField.IsRequired = true;
            _costAmountField.IsReadOnly = true;

            _qtyField = (DoubleField)builder.GetField(builder.Path(x => x.TaskExpense.Quantity));
            _qtyField.IsRequired = true;
            _qtyField.IsSigned = true;

            _comment = builder.GetField(builder.Path(x => x.TaskExpense.ReportComment));
            _comment.Name = Resources.Comment;

            _costCategoryField = builder.GetField(builder.Path(x => x.TaskExpense.CostCategoryId));
            _costCategoryLookupField = builder.AddLookupField(Resources.CostCategory, (ExpensesFormData x) => x.CostCategorySummary, _uiController, _costCategoryField);
            _costCategoryLookupField.Command = Command.FromAsyncMethod(ShowCostCategoryLookup);

            _transactionType = (ComboField)builder.GetField(builder.Path(i => i.TaskExpense.TransactionType));
            // Keeps only the Expenses and External transaction types. Entries with a null value
            // are dropped, so the combo offers no empty choice.
            var allowedTransactionTypes = ((IEnumerable<SelectableItem<object>>)_transactionType.ItemsSource).Where(i => i.Value!=null && ((JtTaskTransactionType) i.Value).IsIn(JtTaskTransactionType.Expenses,JtTaskTransactionType.External)).ToArray();
            _transactionType.ItemsSource = allowedTransactionTypes;

            var reportedDate = (DateTimeField)builder.GetField(builder.Path(x => x.TaskExpense.TransactionDate));
            

            // Quantity and Cost share one listener, so a change to either one recomputes
            // CostAmount.
            builder.AddValueChangeListener(builder.Path(x => x.TaskExpense.TransactionType), TransactionType_ValueChanged);
            builder.AddValueChangeListener(builder.Path(x => x.TaskExpense.Quantity), CalculateCostAmount);
            builder.AddValueChangeListener(builder.Path(x => x.Cost), CalculateCostAmount);

            // Each inner array is one layout row, with quantity and cost side by side. The
            // reported-date field is fetched only to place it here.
            builder.SetLayout(new[] {
                new[] {_transactionType.Id},
                new[] {_costCategoryLookupField.Id},
                new[] {builder.Path(x => x.TaskExpense.Quantity), builder.Path(x => x.Cost)},
                new[] {builder.Path(x => x.TaskExpense.CostAmount)},
                new[] {reportedDate.Id},
                new[] {_comment.Id}});

            return builder.Form;
        }

        private void TransactionType_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // Reacts only to changes whose source is the observer. Clearing the id forces a new
            // choice, because the category lookup is filtered by transaction type.
            if (e.Source == ValueChangedSource.Observer)
            {
                TaskExpense.CostCategoryId = null;
            }
        }

        private void CalculateCostAmount(object sender, ValueChangedEventArgs e)
        {
            if(e.Source==ValueChangedSource.Observer)
            {
                // The multiplication uses nullable values, so a null Cost or Quantity makes
                // CostAmount null. Example: Cost 12.5 and Quantity 4 give 50, and a signed
                // Quantity of -2 gives -25.
                TaskExpense.CostAmount = Cost*TaskExpense.Quantity;
            }
        }

        private async Task ShowCostCategoryLookup()
        {
            // Does nothing when no expense is loaded. The lookup is filtered by site, current
            // category and transaction type, with the type's default value used when it is unset.
            // A canceled lookup leaves the category as it was.
            var filter = TaskExpense;
            if (filter != null)
            {
                var result = await _lookupService.LookupCostCategory(
                    filter.Site,
                    filter.CostCategoryId,
                    filter.TransactionType.GetValueOrDefault(),
                    true);

                if (!result.Canceled)
                {
                    TaskExpense.CostCategoryId = result.Item;
                }
            }
        }

        private void UpdateFormState()
        {
            // Starts false, so with no expense the CanAddNew checks below see only the read-only
            // state and leave CanAddNew unchanged.
            var editable = false; 
            if (TaskExpense == null)
            {
                Form.EditState = FieldEditState.ReadOnly;
            }
            else
            {
                var jwState = _wt?.JtExecutionInstance?.Objstate;
                // With no work task loaded, or a work task in Reported, Approved, Closed,
                // CompletedWork or Invoiced state, editing is blocked.
                // Despite its name, "editable" is true when the form must become read-only.
                editable = _wt == null || (jwState == JtExecutionInstanceStates.Reported || jwState == JtExecutionInstanceStates.Approved || jwState == JtExecutionInstanceStates.Closed || jwState == JtExecutionInstanceStates.CompletedWork || jwState == JtExecutionInstanceStates.Invoiced);
                // For an existing row on an open task, lacking the modify permission that matches
                // the row's transaction type (External or Expenses) locks the form.
                if (!editable && !TaskExpense.IsNew())
                {
                    if (TaskExpense.TransactionType == JtTaskTransactionType.External &&
                        !_permissions.CanModifyExpensesExternal()
                        ||
                        TaskExpense.TransactionType == JtTaskTransactionType.Expenses &&
                        !_permissions.CanModifyExpenses())
                    {
                        editable = true;
                    }

                }

                // Posted rows are locked whatever the task state or permissions.
                if(!TaskExpense.IsNew() && TaskExpense.StateId == MobileTaskExpensesRow.StateIdEnum.Posted)
                {
                    editable = true;
                }

                // A locked or on-hold task gives ReadOnly. Otherwise a new row gives Insert and an
                // existing row gives Update.
                Form.EditState = editable || (_wt.IsOnHold)
                    ? FieldEditState.ReadOnly
                    : TaskExpense.IsNew()
                        ? FieldEditState.Insert
                        : FieldEditState.Update;
            }

            // Adding another expense is offered when the form is locked or shows an existing row,
            // and withheld while inserting.
            if (editable || Form.EditState == FieldEditState.Update)
            {
                CanAddNew = true;
            }

            if (Form.EditState == FieldEditState.Insert)
            {
                CanAddNew = false;
            }

            // Update is then turned into ReadOnly, so existing rows open for viewing. Because
            // CanAddNew was set before this step, that read-only view still allows adding.
            if (Form.EditState == FieldEditState.Update)
            {
                Form.EditState = FieldEditState.ReadOnly;
            }
        }

        private void UpdateFieldStates()
        {
            var expense = TaskExpense;
            if (expense == null)
            {
                return;
            }      
        }

        private void UpdateFormTitleText()
        {
            // Insert and Update choose between the create and edit titles by whether the row is
            // new. ReadOnly, or no form at all, gives the view title.
            switch (Form?.EditState)
            {
                case FieldEditState.Insert:
                case FieldEditState.Update:
                    FormTitleText = TaskExpense == null || TaskExpense.IsNew() ? Resources.ExpenseCreateTitle : Resources.ExpenseEditExistingTitle;
                    break;
                case FieldEditState.ReadOnly:
                default:
                    FormTitleText = Resources.ExpenseViewExistingTitle;
                    break;
            }
        }
        /// <summary>
        /// With no row loaded, this starts a fresh expense. Otherwise it re-reads the current
        /// transaction from storage, which discards unsaved edits.
        /// </summary>
        public async Task ReloadAsync(WorkTask wt)
        {
            if (TaskExpense == null)
            {
                LoadNewExpense(wt);
            }
            else
            {
                await LoadExistingExpenseAsync(wt, TaskExpense.TransactionId);
            }
        }

        /// <summary>
        /// Public method used to load a new Expense data object
        /// </summary>
        public async Task LoadNewExpense(long mobileWorkOrderSeq)
        {
            // Fetches the work task by its sequence and then uses the WorkTask overload.
            LoadNewExpense(await _data.GetWorkTaskDetailsAsync(mobileWorkOrderSeq));
        }

        public void LoadNewExpense(WorkTask wt)
        {
            _wt = wt;
            // No task, or a task in the Reporting work state, yields no expense, so the form shows
            // empty and read-only.
            if (wt == null || wt.WorkState == ExecutionInstanceWorkState.Reporting)
            {
                InitializeExpense(null);
                return;
            }
            // New rows copy their keys from the task and default to the Expenses type, the current
            // user and time, state Reported and unit pcs.
            var expense = new MobileTaskExpensesRow
            {
                ExecutionInstanceSeq=wt.JtExecutionInstance.ExecutionInstanceSeq,
                Site=wt.JtTask.Site,
                CreatedDate =DateTime.Now,
                TransactionType=JtTaskTransactionType.Expenses,
                TaskSeq=wt.TaskSeq,
                Company=wt.JtTask.Company,
                CreatedBy=_userInfo.UserId,
                State="Reported",
                UnitCode="pcs"
            };
            InitializeExpense(expense);
        }

        public async Task LoadExistingExpenseAsync(long mobileWorkOrderSeq, long transactionId)
        {
            var wt = await _data.GetWorkTaskDetailsAsync(mobileWorkOrderSeq);
            await LoadExistingExpenseAsync(wt, transactionId);
        }

        public async Task LoadExistingExpenseAsync(WorkTask wt, long transactionId)
        {
            _wt = wt;
            MobileTaskExpensesRow expense = null;
            if (wt != null)
            {
                // If the transaction is not found, or there is no task, the method falls back to a
                // new expense.
                expense = await _data.GetWorkOrderTaskExpenseAsync(wt.TaskSeq, transactionId);
            }
            if (expense == null)
            {
                LoadNewExpense(_wt);
            }
            else
            {
                InitializeExpense(expense);
            }
        }

        /// <summary>
        /// Setup the task for editing
        /// </summary>
        private void InitializeExpense(MobileTaskExpensesRow expense)
        {
            if (TaskExpense != null)
            {
                // Unsubscribes before the row is replaced, so edits to the old row no longer mark
                // the form changed.
                TaskExpense.PropertyChanged -= Expense_PropertyChanged;
            }

            // Pending changes, validation and the dirty flag are cleared before the swap, so the
            // new row does not inherit the previous row's state.
            _updateHandler.ForgetChanges();
            Form.ClearValidation();
            HasChanges = false;

            TaskExpense = expense;
            Cost = TaskExpense?.CalculatedCost;

            if (TaskExpense != null)
            {
                // A missing transaction date defaults to now. This runs before the PropertyChanged
                // handler is hooked, so it does not set HasChanges.
                if (!TaskExpense.TransactionDate.HasValue)
                {
                    TaskExpense.TransactionDate = DateTime.Now;
                }
            }

            // State and title depend on the new row, so they run only after TaskExpense and Cost
            // are set.
            UpdateFormState();
            UpdateFieldStates();
            UpdateFormTitleText();

            if (TaskExpense != null)
            {
                // The row is attached to the update handler and subscribed only after setup is
                // done.
                _updateHandler.Attach(TaskExpense);
                TaskExpense.PropertyChanged += Expense_PropertyChanged;
            }
        }

        private void Expense_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on the row marks the form dirty and hides add-new until the next
            // UpdateFormState.
            HasChanges = true;
            CanAddNew = false;
        }

        protected override async Task OnSaveChangesAsync()
        {
            // Captured before submitting, so the later branches use the row's state at save time.
            var isNew = TaskExpense.IsNew();
            long transactionId = 0;
            if (isNew)
            {
                // New rows get the next expense row number for the task as their transaction id.
                // Existing rows keep theirs.
                var newEpressNo = await _data.GetNextWorkOrderExpenseRowNo(_wt.TaskSeq);
                transactionId = newEpressNo;
                TaskExpense.TransactionId = transactionId;
            }

            // State and unit are forced to the same values used for new rows.
            TaskExpense.State = "Reported";
            TaskExpense.UnitCode = "pcs";
            await _updateHandler.SubmitChangesAsync();

            if (ReloadOnSave)
            {
                // For a new row with StartFormAsNewOnSave set, a toast is shown whose action
                // navigates to the saved expense by its ids, and the form restarts with a blank
                // expense. Otherwise the saved row is reloaded.
                if (Behaviours.StartFormAsNewOnSave && isNew)
                {
                    _toastService.Show(string.Format(Resources.CreatedSuccessfully, Resources.Expense), () => _navigation.NavigateToExpense(Weltador.Mobile.MWorkOrder.Data.NavParams.TaskExpensesNavParam.FromObject(_wt.ExecutionInstanceSeq.Value, _wt.TaskSeq, _wt.MobileWorkOrderSeq, transactionId)));
                    LoadNewExpense(_wt);
                }
                else
                {
                    await ReloadAsync(_wt);
                }
            }
        }

        protected override bool OnValidate()
        {
            Form.ClearValidation();
            var valid = Form.ValidateRequiredFields(false);

            // A quantity of zero is rejected even though negative quantities are allowed. The
            // message names the quantity field, and focus moves to it.
            if (TaskExpense.Quantity == 0)
            {
                var message = String.Format(Resources.ValueCannotBeZero, _qtyField.Name, 0);
                Form.SetFieldInvalid(_qtyField, message);
                Form.FocusOnField(_qtyField);
                valid = false;
            }

            return valid;
        }

        protected override async Task OnCancelChangesAsync()
        {
            // Cancel discards edits by reloading the row from storage, or by starting a fresh
            // expense when none is loaded.
            await ReloadAsync(_wt);
        }
    }
}
