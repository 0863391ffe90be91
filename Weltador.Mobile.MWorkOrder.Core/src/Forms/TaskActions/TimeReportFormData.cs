/*
 * Backs a form for creating, viewing, editing and deleting one task clocking row (a time report)
 * on a work task. Callers load a report with LoadNewTaskTimeReportAsync or
 * LoadExistingTaskTimeReportAsync. Both end in InitializeTaskTimeReport, which swaps in the row,
 * its employee, time type and resource group, resets the update handler, and recomputes the form
 * state and field visibility. Value-change listeners keep start time, stop time and the hours
 * quantity in step, and reload the time type and resource group when their ids change. Lookup
 * commands let the user pick an employee, time type or resource group. Saving, cancelling and
 * deleting all go through the shared update handler and then load the form again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Services;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Core.Utility;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.UI;
using WelriVio.UI.Forms;
using WelriVio.UI.Fields;
using WelriVio.UI.Observables;
using WelriVio.UI.Services;
using IToastService = Weltador.Mobile.MWorkOrder.Core.Services.IToastService;
using WelriVio.UI.Summaries;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Comm.TouchApps;
using Weltador.Mobile.MWorkOrder.Data.Models;


namespace Weltador.Mobile.MWorkOrder.Core.Forms.TaskActions
{
	/// <summary>
	/// Holds the clocking row being edited, plus the related rows shown as lookup summaries, and
	/// the work task the row belongs to.
	/// </summary>
	public class TimeReportFormData : FormData
	{
		/// <summary>
		/// Passed to CreateFormBuilder in OnSetupForm as the form's name.
		/// </summary>
		private const string TimeReportFormName = "TaskTimeReport";
		private const string CurrencyStringFormat = "{0:0.00}";

		private string _formTitleText;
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

		private MobileTaskClockingRow _taskClocking;
		public MobileTaskClockingRow TaskClocking
		{
			get { return _taskClocking; }
			set
			{
				// Unlike the other setters, this raises PropertyChanged on every assignment, even
				// when the same instance is assigned again.
				_taskClocking = value;
				OnPropertyChanged(() => TaskClocking);
			}
		}

		private EditingControlState _state;
		public EditingControlState State
		{
			get { return _state; }
			set
			{
				if (_state != value)
				{
					_state = value;
					OnPropertyChanged(() => State);

					// The title depends on State, so it is worked out again whenever State
					// changes.
					UpdateFormTitleText();
				}
			}
		}

		private MobileTimeTypeRow _timeType;
		public MobileTimeTypeRow TimeType
		{
			get { return _timeType; }
			set
			{
				if (_timeType != value)
				{
					_timeType = value;
					// The summary is rebuilt together with the row, and a null row gives a null
					// summary. Both notifications are raised so the lookup field bound to
					// TimeTypeSummary refreshes as well.
					_timeTypeSummary = value == null ? null : new MobileTimeTypeSummary(_timeType);

					OnPropertyChanged(() => TimeType);
					OnPropertyChanged(() => TimeTypeSummary);
				}
			}
		}
		
		/// <summary>
		/// Has no setter; it changes only through the TimeType setter.
		/// </summary>
		private MobileTimeTypeSummary _timeTypeSummary;
		public MobileTimeTypeSummary TimeTypeSummary
        {
            get { return _timeTypeSummary; }
        }
		private MaintEmployeeRow _employee;
		public MaintEmployeeRow Employee
        {
            get { return _employee; }
            set
            {
                if (_employee != value)
                {
                    _employee = value;
                    // Same pattern as TimeType: the summary shown by the employee lookup field
                    // follows the row, and null follows null.
                    _employeeSummary = value == null ? null : new EmployeeSummary(_employee);

                    OnPropertyChanged(() => Employee);
                    OnPropertyChanged(() => EmployeeSummary);
                }
            }
        }

		private EmployeeSummary _employeeSummary;
		public EmployeeSummary EmployeeSummary
        {
            get { return _employeeSummary; }
        }

		private MobileResourceGroupRow _resourceGroup;
        public MobileResourceGroupRow ResourceGroup
        {
            get { return _resourceGroup; }
            set
            {
                if (_resourceGroup != value)
                {
                    _resourceGroup = value;
                    // The resource group lookup field is bound to this summary, so it is rebuilt
                    // each time the row changes.
                    _resourceGroupSummary = value == null ? null : new MobileResourceGroupSummary(_resourceGroup);

                    OnPropertyChanged(() => ResourceGroup);
                    OnPropertyChanged(() => ResourceGroupSummary);
                }
            }
        }
		private MobileResourceGroupSummary _resourceGroupSummary;
		public MobileResourceGroupSummary ResourceGroupSummary
        {
            get { return _resourceGroupSummary; }
        }

		/// <summary>
		/// The hours value shown in the hours field, kept apart from the row.
		/// InitializeTaskTimeReport seeds it from the row's Quantity, and the listeners copy it
		/// into the row's WorkHours and times.
		/// </summary>
		private double? _quantity;
		public double? Quantity
		{
			get { return _quantity; }
			set
			{
				if (_quantity != value)
				{
					_quantity = value;
					OnPropertyChanged(() => Quantity);
				}
			}
		}

		public Command EditTimeReportCommand { get; private set; }
		public Command DeleteTimeReportCommand { get; private set; }

		private readonly IDataHandler _data;
		private readonly IUpdateHandler _updateHandler;
		private readonly IUiController _uiController;
		private readonly IAppLookupService _lookupService;
		private readonly IAppPermissions _permissions;
		private readonly IUser _userInfo;
		private readonly IToastService _toastService;
		private readonly IAppNavigationService _navigation;
		private readonly IDialogService _dialogService;
		/// <summary>
		/// The form field references below are assigned in OnSetupForm and read later by
		/// UpdateFormState, UpdateFieldStates and OnValidateAsync.
		/// </summary>
		private LookupField _timeTypeLookup;
		private DoubleField _hoursField;
		/// <summary>
		/// True when the user has at least one time type role for the row's company and site. When
		/// false, UpdateFieldStates hides the time type lookup.
		/// </summary>
		private bool _hasTimeTypeUserRole;
		/// <summary>
		/// The work task from the last load. It can be null, and later state checks use
		/// null-conditional access on it.
		/// </summary>
		private WorkTask _wt;
		private Field _startTimeField;
		private Field _endTimeField;
		/// <summary>
		/// Set by the edit command and cleared on every load, so the Editing state lasts only until
		/// the next report is loaded.
		/// </summary>
		private bool _showEditTimeReport;
		private CommandField _editTimeReportField;
		private CommandField _deleteTimeReportField;

		public TimeReportFormData(IDataHandler data, IUpdateHandler updateHandler, IUiController uiController, IAppLookupService lookupService, IAppPermissions permissions, IUser userInfo, IToastService toast, IAppNavigationService navigation, IDialogService dialogService)
		{
			_data = data;
			_updateHandler = updateHandler;
			_uiController = uiController;
			_lookupService = lookupService;
			_permissions = permissions;
			_userInfo = userInfo;
			_navigation = navigation;
            _toastService = toast;
			_dialogService = dialogService;

			// Sets an initial title from the default State before any report is loaded.
			UpdateFormTitleText();
			this.EditTimeReportCommand = Command.FromAsyncMethod(() => OnEditTimeReportCommand());
			this.DeleteTimeReportCommand = Command.FromAsyncMethod(() => OnDeleteTimeReportCommand());

			// Must follow the command assignments, because OnSetupForm binds command fields to
			// EditTimeReportCommand and DeleteTimeReportCommand.
			SetupForm();
		}

		protected override Form OnSetupForm()
		{
			var form = _uiController.CreateFormBuilder(this, TimeReportFormName);

			// The raw time type id field is made a combo field and then hidden below. The lookup
			// field added at _timeTypeLookup takes its place in the layout.
			form.OverrideFieldType(form.Path(x => x.TaskClocking.TimeTypeId), typeof(ComboField));
			form.AddRowFields(x => x.TaskClocking);
			form.AddField(x => x.Quantity);
			form.AddRowReadOnlyFields(x => x.Employee);

			form.GetField(form.Path(x => x.TaskClocking.TimeTypeId)).IsVisible = false;

			var employeeField = form.GetField(form.Path(x => x.TaskClocking.EmployeeId));
			// The lookup shows EmployeeSummary but is tied to the underlying employee id field, so
			// picking goes through ShowEmployeeLookupAsync rather than direct typing.
			var employeeLookupField = form.AddLookupField(Resources.Employee, x => x.EmployeeSummary, _uiController, employeeField);
			employeeLookupField.Command = Command.FromAsyncMethod(() => ShowEmployeeLookupAsync());
			employeeLookupField.IsRequired = true;
			employeeLookupField.Editability = FieldEditability.InsertingOrUpdating;

			var timeTypeField = form.GetField(form.Path(x => x.TaskClocking.TimeTypeId));
			_timeTypeLookup = form.AddLookupField(Resources.TimeType, x => x.TimeTypeSummary, _uiController, timeTypeField);
			_timeTypeLookup.Command = Command.FromAsyncMethod(() => ShowTimeTypeLookupAsync());
			_timeTypeLookup.IsVisible = true;
			_timeTypeLookup.Editability = FieldEditability.InsertingOrUpdating;

			var resourceGroupField = form.GetField(form.Path(x => x.TaskClocking.ResourceGroupSeq));
			var resourceGroupLookupField = form.AddLookupField(Resources.ResourceGroups, x => x.ResourceGroupSummary, _uiController, resourceGroupField);
			resourceGroupLookupField.Command = Command.FromAsyncMethod(() => ShowResourceGroupLookupAsync());
			resourceGroupLookupField.IsRequired = false;
			resourceGroupLookupField.Editability = FieldEditability.InsertingOrUpdating;

			_startTimeField = form.GetField(form.Path(x => x.TaskClocking.StartTime));
			_startTimeField.Editability = FieldEditability.InsertingOrUpdating;
			_endTimeField = form.GetField(form.Path(x => x.TaskClocking.StopTime));
			_endTimeField.Editability = FieldEditability.InsertingOrUpdating;
			_hoursField = (DoubleField)form.GetField(form.Path(x => x.Quantity));
			_hoursField.Name = Resources.Hours;
			// Signed so a negative number of hours can be entered. QtyAmountChanged then places
			// the start time after the stop time.
			_hoursField.IsSigned = true;
			_hoursField.Editability = FieldEditability.InsertingOrUpdating;

			// Each listener is keyed by field path. The handlers below ignore events whose source
			// is not Observer.
			form.AddValueChangeListener(form.Path(x => x.TaskClocking.TimeTypeId), TimeTypeId_ValueChanged);
			form.AddValueChangeListener(form.Path(x => x.TaskClocking.ResourceSeq), ResourceSeq_ValueChanged);
			form.AddValueChangeListener(form.Path(x => x.Quantity), QtyAmountChanged);
			form.AddValueChangeListener(form.Path(x => x.TaskClocking.StartTime), TimesChanged);
			form.AddValueChangeListener(form.Path(x => x.TaskClocking.StopTime), TimesChanged);

			var taskSeqField = form.GetField(form.Path(x => x.TaskClocking.TaskSeq));
			var execInstSeqField = form.GetField(form.Path(x => x.TaskClocking.ExecutionInstanceSeq));
			taskSeqField.IsReadOnly = true;
			execInstSeqField.IsReadOnly = true;

			_editTimeReportField = form.AddCommandField<TimeReportFormData>("EditTimeReportCommand", Resources.Edit, this.EditTimeReportCommand);
			_deleteTimeReportField = form.AddCommandField<TimeReportFormData>("DeleteTimeReportCommand", Resources.Delete, this.DeleteTimeReportCommand);

			// Each inner array is one layout row, so task/execution-instance sequence and
			// start/stop time share rows. Fields not listed here are not laid out.
			var rowSetup = new List<string[]>
			{
				new []{employeeLookupField.Id},
				new []{taskSeqField.Id, execInstSeqField.Id},
				new []{_timeTypeLookup.Id},
				new []{resourceGroupLookupField.Id},
				new []{_startTimeField.Id, _endTimeField.Id},
				new []{_hoursField.Id},
			};
			// The edit and delete buttons are laid out only when this behaviour flag is set.
			// Whether they are visible is then governed by CanAddNew in UpdateFieldStates.
			if (Behaviours.ShowEditTimeReports)
			{
				rowSetup.Add(new []{_editTimeReportField.Id});
				rowSetup.Add(new[] { _deleteTimeReportField.Id });
			}
			form.SetLayout(rowSetup.ToArray());
			
			// Runs after the command fields exist, because UpdateFieldStates reads them. No row is
			// loaded yet, so the time type lookup starts hidden.
			UpdateFieldStates();

            return form.Form;
		}

		private async void ResourceSeq_ValueChanged(object sender, ValueChangedEventArgs e)
		{
			if (e.Source == ValueChangedSource.Observer)
			{
				await LoadResourceGroupAsync();
			}
		}

		/// <summary>
		/// Does nothing when an employee is not set, and clears the group when there is no row.
		/// Otherwise it fetches the employee's resource group for the current time type. The two
		/// boolean flags are passed as true,false while the execution instance is waiting at
		/// location or on route, and as false,true in every other state, including when _wt is
		/// null. The chosen group's ResourceParentSeq is written back to the row, or null when no
		/// group is found.
		/// </summary>
		private async Task LoadResourceGroupAsync()
		{
			if (TaskClocking == null)
			{
				ResourceGroup = null;
				return;
			}
			
			if (Employee!= null)
			{
				ResourceGroup = null;
                if (_wt?.JtExecutionInstance.Objstate == JtExecutionInstanceStates.Waitingatlocation ||
                    _wt?.JtExecutionInstance.Objstate == JtExecutionInstanceStates.Onroute)
                {
                    ResourceGroup = await this._data.GetResourceGroupAsync(Employee.EmpNo, TaskClocking?.TimeTypeId, Employee.Company, Employee.Contract,
                                     true, false);
                }
                else
                {
                    ResourceGroup = await this._data.GetResourceGroupAsync(Employee.EmpNo, TaskClocking?.TimeTypeId, Employee.Company, Employee.Contract,
                                     false, true);
                }

                TaskClocking.ResourceGroupSeq = ResourceGroup?.ResourceParentSeq;
			}
		}

		private void UpdateFormState()
		{
			// Only a new row with no pending edit request counts as adding.
			bool canAdd = TaskClocking != null && TaskClocking.IsNew() && !_showEditTimeReport;
			State = canAdd ? EditingControlState.Adding : EditingControlState.Viewing;

			// && binds tighter than ||, so this reads (_wt != null && (assigned, to plan or
			// reporting)) || !canAdd. Any existing row, or a null row, therefore enters the branch
			// below.
			bool isFormEditable = _wt!= null && (_wt.IsAssigned || _wt.IsToPlan || _wt.WorkState.IsIn(ExecutionInstanceWorkState.Reporting)) || !canAdd;
            // For an existing row, the Edit command (_showEditTimeReport) gives Editing with
            // Update, and otherwise Viewing with ReadOnly.
            if (isFormEditable)
            {
                if (_showEditTimeReport)
                {
                    State = EditingControlState.Editing;
                    Form.EditState = FieldEditState.Update;
                }
                else
                {
                    State = EditingControlState.Viewing;
                    Form.EditState = FieldEditState.ReadOnly;
                }
            }

			// With no row, the form is read-only and nothing can be edited, whatever the branch
			// above set.
			if (TaskClocking == null)
			{
				isFormEditable = false;
				State = EditingControlState.Adding;
				Form.EditState = FieldEditState.ReadOnly;
				_showEditTimeReport = false;
			}

			// A new row is always shown for insert. isFormEditable is cleared so CanAddNew ends
			// false and the edit and delete buttons stay hidden for it.
			if (canAdd)
			{
				Form.EditState = FieldEditState.Insert;
				_showEditTimeReport = false;
				isFormEditable = false;
			}

            // Example: an existing row whose execution instance has work started gives CanAddNew
            // true. The same row when completed gives false, and UpdateFieldStates then hides edit
            // and delete.
            CanAddNew = (isFormEditable && (((_wt?.JtExecutionInstance.Objstate == JtExecutionInstanceStates.Onroute) ||
                                                        (_wt?.JtExecutionInstance.Objstate == JtExecutionInstanceStates.Workstarted))
                                                    || (_wt?.JtExecutionInstance.Objstate == JtExecutionInstanceStates.Waitingatlocation)) ) ;
        }

		/// <summary>
		/// Edit and delete follow CanAddNew for both enabled state and visibility. The time type
		/// lookup shows only with a row and a time type role. The hours field is made required only
		/// on that path and is never set back to optional here.
		/// </summary>
		private void UpdateFieldStates()
		{
			EditTimeReportCommand.IsEnabled = CanAddNew;
			_editTimeReportField.IsVisible = CanAddNew;
			DeleteTimeReportCommand.IsEnabled = CanAddNew;
			_deleteTimeReportField.IsVisible = CanAddNew;

			if (TaskClocking == null || !_hasTimeTypeUserRole)
			{
				_timeTypeLookup.IsVisible = false;
				return;
			}
			_timeTypeLookup.IsVisible = true;
			_hoursField.IsRequired = true;
		}

		private void UpdateFormTitleText()
		{
			switch (State)
			{
				case EditingControlState.Adding:
					FormTitleText = Resources.TimeReportCreateTitle;
					break;
				case EditingControlState.Viewing:
					FormTitleText = Resources.SelectedTimeReport;
					break;
				case EditingControlState.Editing:
					FormTitleText = TaskClocking == null || TaskClocking.IsNew() ? Resources.TimeReportCreateTitle : Resources.TimeReportEditExistingTitle;
					break;
			}

            // A completed execution instance always shows the viewing title, whatever State
            // selected above.
            if (_wt != null)
            {
                if (_wt.JtExecutionInstance?.Objstate == JtExecutionInstanceStates.Completed)
                {
                    FormTitleText = Resources.SelectedTimeReport;
                }
            }
        }

		/// <summary>
		/// Fetches again only when the cached employee differs from the row's EmployeeId. A new
		/// employee invalidates the time type and resource group, so both are cleared on the row
		/// and in the summaries. The row's ResourceSeq is then looked up for that employee's
		/// company and site.
		/// </summary>
		private async Task LoadEmployeeAsync(string contract)
		{
			if (TaskClocking == null)
			{
				Employee = null;
				return;
			}

			if (Employee == null || Employee.EmpNo != TaskClocking.EmployeeId)
			{
				// Cleared first so the employee summary is empty while the fetch is pending, and
				// stays empty if the fetch returns null.
				Employee = null;
				Employee = await _data.GetEmployeeAsync(contract, TaskClocking?.EmployeeId);

				if (Employee != null)
				{
					TaskClocking.TimeTypeId = null;
					TimeType = null;

					TaskClocking.ResourceSeq = await _data.GetEmployeeResourceSeq(Employee?.EmpNo, Employee?.Company, Employee?.Contract);
					TaskClocking.ResourceGroupSeq = null;
					ResourceGroup = null;
				}
			}
		}

		private async void TimeTypeId_ValueChanged(object sender, ValueChangedEventArgs e)
		{
			if (e.Source == ValueChangedSource.Observer)
			{
				await LoadTimeTypeAsync();
			}
		}

		/// <summary>
		/// Fetches only when the cached time type's id differs from the row's TimeTypeId, looking
		/// it up by the row's company. The returned id is written back to the row only when it
		/// differs, which avoids a needless change on the row.
		/// </summary>
		private async Task LoadTimeTypeAsync()
		{
			if (TaskClocking == null)
			{
				TimeType = null;
				return;
			}

			if (TimeType == null || TimeType.TimeTypeId != TaskClocking.TimeTypeId)
			{
				TimeType = null;
				TimeType = await _data.GetTimeTypeAsync(TaskClocking.Company, TaskClocking.TimeTypeId);

				if (TimeType != null)
				{
					if (TaskClocking.TimeTypeId != TimeType.TimeTypeId)
					{
						TaskClocking.TimeTypeId = TimeType?.TimeTypeId;
					}
				}
			}
		}

		private void TimesChanged(object sender, ValueChangedEventArgs e)
		{
			if (e.Source == ValueChangedSource.Observer && TaskClocking != null)
			{
				if (TaskClocking.StartTime != null && TaskClocking.StopTime != null)
				{
					// Example: start 08:00 and stop 10:20 give 2.3333 hours after rounding to four
					// decimals. A stop before the start gives a negative value.
					var totalHours = (TaskClocking.StopTime.Value - TaskClocking.StartTime.Value).TotalHours;
					// Writes Quantity in code, not from the field, so the Quantity listener is
					// expected to see a non-Observer source and not move the times back.
					Quantity = Math.Round(totalHours, 4);

					// WorkHours takes the signed rounded value here, while QtyAmountChanged stores
					// its absolute value.
					TaskClocking.WorkHours = Quantity;
				}
			}
		}

		/// <summary>
		/// Rebuilds the times from the entered hours, keeping the stop time and working out the
		/// start time.
		/// </summary>
		private void QtyAmountChanged(object sender, ValueChangedEventArgs e)
		{
			if (e.Source == ValueChangedSource.Observer && TaskClocking != null)
			{
				// Any magnitude above float.Epsilon counts as non-zero, and a null Quantity counts
				// as zero.
				if (Math.Abs(Quantity ?? 0.0) > float.Epsilon)
				{
					// Example: Quantity 1.5 with no stop time sets stop to now and start to 90
					// minutes earlier. With stop at 12:00 and Quantity -2, start becomes 14:00 and
					// WorkHours becomes 2.
					if (TaskClocking.StopTime == null)
					{
						var stopTime = DateTime.Now;
						TaskClocking.StopTime = stopTime;
						TaskClocking.StartTime = stopTime.Subtract(TimeSpan.FromHours(Quantity ?? 0.0));
						TaskClocking.WorkHours = Math.Abs(Quantity ?? 0.0);
					}
					else
					{
						TaskClocking.StopTime = TaskClocking.StopTime;
						TaskClocking.StartTime = (TaskClocking.StopTime).Value.Subtract(TimeSpan.FromHours(Quantity ?? 0.0));
						TaskClocking.WorkHours = Math.Abs(Quantity ?? 0.0);
					}
				}
				else
				{
					// With zero hours the start time is always cleared. The stop time is kept only
					// when an existing row is being updated.
					if (TaskClocking.StopTime != null && this.Form.EditState == FieldEditState.Update)
					{
						TaskClocking.StopTime = TaskClocking.StopTime;
					}
					else
					{
						TaskClocking.StopTime = null;
					}
					TaskClocking.StartTime = null;
					UpdateFieldStates();
				}
			}
		}

		/// <summary>
		/// Choosing the same employee again changes nothing. Company and site are copied from the
		/// picked employee before loading, so LoadEmployeeAsync and the role check both use the new
		/// employee's company and site. The field states are refreshed afterwards because the role
		/// check can show or hide the time type lookup.
		/// </summary>
		private async Task ShowEmployeeLookupAsync()
		{
			if (TaskClocking != null)
			{
				var item = await _lookupService.LookupEmployee(TaskClocking.Company, TaskClocking.EmployeeId, false);
				if (!item.Canceled)
				{
					if (TaskClocking.EmployeeId != item.Item.EmpNo)
					{
						TaskClocking.EmployeeId = item.Item.EmpNo;
						TaskClocking.Company = item.Item.Company;
						TaskClocking.Site = item.Item.Contract;

						await LoadEmployeeAsync(item.Item.Contract);
						_hasTimeTypeUserRole = await HasTimeTypeUserRole(TaskClocking);
						UpdateFieldStates();
					}
				}
			}
		}
		/// <summary>
		/// Looks up time types for the row's company, site and employee. An accepted null item
		/// clears the time type. A picked item sets both id and summary directly, then reloads the
		/// resource group, since that depends on the time type.
		/// </summary>
		private async Task ShowTimeTypeLookupAsync()
		{
			if (TaskClocking != null)
			{
				var item = await _lookupService.LookupTimeType(TaskClocking.Company, TaskClocking.Site, TaskClocking.EmployeeId, TaskClocking.TimeTypeId, true);
				if (!item.Canceled)
				{
					if (item.Item == null)
					{
						TaskClocking.TimeTypeId = null;
						TimeType = null;
					}
					else
					{
						TaskClocking.TimeTypeId = item.Item.TimeTypeId;
						TimeType = item.Item;
						await LoadResourceGroupAsync();
					}
				}
			}
		}

		/// <summary>
		/// An accepted null item clears the group. Picking the group already on the row leaves it
		/// unchanged.
		/// </summary>
		private async Task ShowResourceGroupLookupAsync()
		{
			if (TaskClocking != null)
			{
				var item = await _lookupService.LookupResourceGroup(Employee?.EmpNo, TaskClocking?.TimeTypeId, Employee?.Company, Employee?.Contract, true);
				if (!item.Canceled)
				{
					if (item.Item == null)
					{
						TaskClocking.ResourceGroupSeq = null;
						ResourceGroup = null;
					}
					else if (TaskClocking.ResourceGroupSeq != item.Item.ResourceParentSeq)
					{
						TaskClocking.ResourceGroupSeq = item.Item.ResourceParentSeq;
						ResourceGroup = item.Item;
					}
				}
			}
		}

		/// <summary>
		/// Reloading goes through InitializeTaskTimeReport, which forgets pending changes, so
		/// unsaved edits are discarded. An existing row is read again by its ClockingSeq.
		/// </summary>
		public async Task ReloadAsync(WorkTask wt)
		{
			if (TaskClocking == null)
			{
				await LoadNewTaskTimeReportAsync(wt);
			}
			else
			{
				await LoadExistingTaskTimeReportAsync(wt, TaskClocking.ClockingSeq);
			}
		}

		public async Task LoadNewTaskTimeReportAsync(long mobileWorkOrderSeq)
		{
			var wt = await this._data.GetWorkTaskDetailsAsync(mobileWorkOrderSeq);
			await LoadNewTaskTimeReportAsync(wt);
		}

		/// <summary>
		/// A new report is prepared only when the task is working, assigned or planning. Any other
		/// state, or a null task, loads an empty form with no row and no time type role.
		/// </summary>
		public async Task LoadNewTaskTimeReportAsync(WorkTask wt)
		{
			_wt = wt;
            
			if (wt == null || !(wt.WorkState == ExecutionInstanceWorkState.Working || wt.IsAssigned))
			{
                if (wt == null || !(wt.WorkState == ExecutionInstanceWorkState.Planning))
                { 
				    _hasTimeTypeUserRole = false;
				    InitializeTaskTimeReport(null, null, null, null);
				    return;
                }
            }
			var newTaskTimeReport = new TaskTimeReport();

			// The data handler fills the default row and its related employee, time type and
			// resource group into the new report object.
			await _data.SetDefaultTaskClockingRowAsync(wt, newTaskTimeReport);
			bool hasTimeTypeUserRole = await HasTimeTypeUserRole(newTaskTimeReport.TaskClocking);
			_hasTimeTypeUserRole = hasTimeTypeUserRole;

			InitializeTaskTimeReport(newTaskTimeReport.TaskClocking, newTaskTimeReport.Employee, newTaskTimeReport.TimeType, newTaskTimeReport.ResourceGroup);
		}

		/// <summary>
		/// A null row, or a null or empty role list, gives false.
		/// </summary>
		private async Task<bool> HasTimeTypeUserRole(MobileTaskClockingRow taskClocking)
		{
			var userRoles = taskClocking == null ? null : await _data.GetTimeTypeRolesForUserAsync(taskClocking.Company, taskClocking.Site);
			return userRoles != null && userRoles.Any();
		}

		public async Task LoadExistingTaskTimeReportAsync(long mobileWorkOrderSeq, long clockingSeq)
		{
			var wt = await this._data.GetWorkTaskDetailsAsync(mobileWorkOrderSeq);
			await LoadExistingTaskTimeReportAsync(wt, clockingSeq);
		}

		/// <summary>
		/// Falls back to a new report when there is no task or the clocking is not found. For an
		/// existing report the time type is passed as null, so TimeTypeSummary starts empty.
		/// </summary>
		public async Task LoadExistingTaskTimeReportAsync(WorkTask wt, long clockingSeq)
		{
			_wt = wt;
			TaskTimeReport taskTimeReport = null;
			if (wt != null)
			{
				taskTimeReport = await _data.GetTaskClockingAsync(wt.ActiveWorkOrder.Company, wt.ActiveWorkOrder.Contract, clockingSeq, null);
			}

			if (taskTimeReport == null)
			{
				await LoadNewTaskTimeReportAsync(wt);
			}
			else
			{
				bool hasTimeTypeUserRole = await HasTimeTypeUserRole(taskTimeReport.TaskClocking);
				_hasTimeTypeUserRole = hasTimeTypeUserRole;

				InitializeTaskTimeReport(taskTimeReport.TaskClocking, taskTimeReport.Employee, null, taskTimeReport.ResourceGroup);
			}
		}

		private void InitializeTaskTimeReport(MobileTaskClockingRow taskClocking, MaintEmployeeRow employee, MobileTimeTypeRow timeType, MobileResourceGroupRow resourceGroupRow)
		{
			// Unsubscribes from the previous row first, so its changes can no longer flip this
			// form into Editing.
			if (TaskClocking != null)
			{
				TaskClocking.PropertyChanged -= TaskClocking_PropertyChanged;
			}

			// Pending changes, validation messages and HasChanges are reset before the new values
			// arrive.
			_updateHandler.ForgetChanges();
			Form.ClearValidation();
			HasChanges = false;

			Employee = employee;
			TimeType = timeType;
			TaskClocking = taskClocking;
			ResourceGroup = resourceGroupRow;
			Quantity = taskClocking?.Quantity;
			// An edit request ends once a report is loaded, before the state is worked out.
			_showEditTimeReport = false;
			UpdateFormState();
			UpdateFieldStates();

			// Attaching and subscribing come last, so setting up the form does not itself count as
			// a change on the new row.
			if (TaskClocking != null)
			{
				_updateHandler.Attach(TaskClocking);
				TaskClocking.PropertyChanged += TaskClocking_PropertyChanged;
			}
		}

		/// <summary>
		/// Any change on the row switches to Editing, marks the form changed, and disables edit and
		/// delete. Their visibility is left unchanged here.
		/// </summary>
		private void TaskClocking_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			State = EditingControlState.Editing;
			HasChanges = true;
			CanAddNew = false;

			EditTimeReportCommand.IsEnabled = CanAddNew;
			DeleteTimeReportCommand.IsEnabled = CanAddNew;
		}

		protected override async Task OnSaveChangesAsync()
		{
			// Captured before submitting, so the branch below uses the row's state from before the
			// save.
			bool isNew = TaskClocking.IsNew();
			if (TaskClocking != null)
			{
				_updateHandler.Attach(TaskClocking);
				await _updateHandler.SubmitChangesAsync();
			}

			if (ReloadOnSave)
			{
				if (Behaviours.StartFormAsNewOnSave && isNew)
				{
					// Both values are copied into locals because LoadNewTaskTimeReportAsync below
					// replaces TaskClocking before the toast action can run.
					var workOrderSeq = _wt.MobileWorkOrderSeq;
					var clockingSeq = TaskClocking.ClockingSeq;
					this._toastService.Show(string.Format(Resources.CreatedSuccessfully, Resources.TimeReport), () =>
					{
						this._navigation.NavigateToTimeReport(TimeReportNavParam.FromObject(workOrderSeq, clockingSeq));
					});
				}
				// On reload the form always starts a new report, whether the saved row was new or
				// existing.
				await LoadNewTaskTimeReportAsync(_wt);
			}
		}

		protected override async Task<bool> OnValidateAsync()
		{
			// The base result is kept, but validation messages are cleared and the required fields
			// are checked again on top of it.
			bool valid = await base.OnValidateAsync();
			bool isToPlan = _wt.IsToPlan;

			Form.ClearValidation();

			if (!Form.ValidateRequiredFields(false))
			{
				valid = false;
			}
			
			// For plan state we will not reports no matter what has been set as time out type.
			if (isToPlan)
			{
					Form.SetFieldInvalid(ObservableBase.Path(() => Quantity), Resources.YouCannotReportTypeForPlanState);
					Form.FocusOnField(Form.FindField(ObservableBase.Path(() => Quantity)));
					valid = false;
			}
			else
			{
				// Example: start 10:00 and stop 10:00 fail here, because equal times count as
				// invalid.
				if (TaskClocking.StartTime != null && TaskClocking.StopTime != null && TaskClocking.StartTime.Value >= TaskClocking.StopTime.Value)
				{
					Form.SetFieldInvalid(ObservableBase.Path(() => TaskClocking.StartTime), Resources.StartTimeEarlierThanEndTime);
					Form.FocusOnField(Form.FindField(ObservableBase.Path(()=>TaskClocking.StartTime)));
					valid = false;
				}

				// Each failing check moves the focus, so when several checks fail, the last one
				// decides the focused field.
				if (TaskClocking.StartTime != null && TaskClocking.StopTime != null && TaskClocking.StopTime.Value > DateTime.Now)
				{
					Form.SetFieldInvalid(ObservableBase.Path(() => TaskClocking.StopTime), Resources.StopTimeInFuture);
					Form.FocusOnField(Form.FindField(ObservableBase.Path(() => TaskClocking.StopTime)));
					valid = false;
				}
				// Zero is rejected only when the hours field has a value, so an empty hours field
				// passes this check.
				if (_hoursField.HasValue && Quantity == 0)
				{
					Form.SetFieldInvalid(ObservableBase.Path(() => Quantity), Resources.ValueCannotBeZero);
					Form.FocusOnField(Form.FindField(ObservableBase.Path(() => Quantity)));
					valid = false;
				}
			}

			return valid;
		}

		protected override async Task OnCancelChangesAsync()
		{
			await ReloadAsync(_wt);
		}

		/// <summary>
		/// Returns false for a null task. Otherwise it is true for working or reporting states, or
		/// an assigned or to-plan task.
		/// </summary>
		public static bool CanShowNew(WorkTask wt)
		{
			bool show = false;
			if (wt != null)
			{
				show = wt.WorkState == ExecutionInstanceWorkState.Working || wt.WorkState == ExecutionInstanceWorkState.Reporting || wt.IsAssigned || wt.IsToPlan;
			}
			return show;
		}

		/// <summary>
		/// Checks the role again, then asks UpdateFormState for edit mode, which gives Editing with
		/// Update for an existing row. UpdateFieldStates is not called here.
		/// </summary>
		private async Task OnEditTimeReportCommand()
		{
			this._hasTimeTypeUserRole = await this.HasTimeTypeUserRole(this.TaskClocking);
			this._showEditTimeReport = true;
			this.UpdateFormState();
		}

		private async Task OnDeleteTimeReportCommand()
		{
			// On confirmation the row is detached, queued for deletion and submitted, then the
			// form reloads. A declined confirmation cancels, which also reloads and discards
			// pending edits.
			if (await _dialogService.Confirm(Resources.Confirm, Resources.ConfirmDeleteTimeReport, Resources.OK, ConfirmationType.Destructive, false))
			{
				_updateHandler.Detach(TaskClocking);
				_updateHandler.DeleteOnSubmit(TaskClocking);
				await _updateHandler.SubmitChangesAsync();
				await this.ReloadAsync(this._wt);
			}
			else
			{
				await this.CancelChangesAsync();
			}
		}
	}
}
