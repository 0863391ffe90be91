/*
 * Builds, drives and checks a form for allocating a new execution instance to a task. The
 * constructor builds the form first, because UpdateFieldStates and the listeners use the Field
 * references that OnSetupForm stores. It then creates the execution-instance row, fills in
 * defaults and subscribes to the row's changes. From then on, the State picker and every change to
 * the row decide which fields are shown and required. OnValidate checks the allocated hours window
 * and the work dates before any save. This class does not save the data itself.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework.Profiles;
using WelriVio.Framework.UI;

using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Observables;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.NewWork
{
	public class EiAllocationFormData : NewWoFormData
	{
		private const string ExecutionInstanceAllocationFormName = "NewEIAllocation";
        private IUiController _uiController;
	    private IDataHandler _dataHandler;

        public JtExecutionInstanceRow JtExecutionInstance
		{
			get { return _jtExecutionInstance; }
			private set
			{
				// Compares by reference, so PropertyChanged is raised only when a different row
				// object is assigned.
				if (_jtExecutionInstance != value)
				{
					_jtExecutionInstance = value;
					OnPropertyChanged(() => JtExecutionInstance);
				}
			}
		}

	    public JtTaskRow JtTask
	    {
	        get { return _jtTask; }
            set
            {
                if (_jtTask != value)
                    SetProperty(ref _jtTask, value, "JtTask"); 
                
                // The TaskSeq copy runs on every non-null assignment, even when the same task is
                // set again, so the row always points at the current task.
                if (_jtTask != null)
                {
                    JtExecutionInstance.TaskSeq = _jtTask.TaskSeq;
                }
            }
	    }

	    public JtExecutionInstanceStates? State
	    {
	        get { return _state; }
	        set
            {
                // SetProperty, given the literal name "State", raises the change notification; an
                // unchanged value raises nothing.
                if(_state != value)
                    SetProperty(ref _state, value, "State");
            }
	    }

	    public MobileKeepReturn? KeepReturn
	    {
	        get { return _keepReturn; }
            set
            {
                if (_keepReturn != value)
                    SetProperty(ref _keepReturn, value, "KeepReturn");
            }
	    }

	    public EiAllocationFormData(IRoamingProfile roamingProfile, IUiController uiController, IDataHandler dataHandler, NewWorkNavParam.NewWorkType newWorkType)
			: base(ExecutionInstanceAllocationFormName, roamingProfile, Resources.NewWorkAssignment)
		{
            _uiController = uiController;
            _dataHandler = dataHandler;
            _newWorkType = newWorkType;            

            SetupForm();
			
            // The row is created after the form is built; the form reaches it through the
            // JtExecutionInstance property path.
            JtExecutionInstance = new JtExecutionInstanceRow();
			SetDefaults();
			// Subscribing only after SetDefaults keeps the default values from setting HasChanges,
			// since the handler marks the form dirty on any row change.
			JtExecutionInstance.PropertyChanged += JtExecutionInstance_PropertyChanged;
            // Called directly because setting State in SetDefaults does not go through the row's
            // PropertyChanged handler.
            UpdateFieldStates();
		}

		private void SetDefaults()
		{            
            State = JtExecutionInstanceStates.Assigned;
            // The record's Objstate and the State picker both start as Assigned; State
            // is a separate property here, so the two are not kept in step by this class.
            JtExecutionInstance.Objstate = JtExecutionInstanceStates.Assigned;

            // Captured once, so WorkStart and AssignmentStart come from the same instant.
            _presentTime = DateTime.Now;
		    JtExecutionInstance.WorkStart = _presentTime;

            // AssignmentStart is set one second earlier, so the default values pass OnValidate's
            // strict AssignmentStart > WorkStart check. For example, with now at 10:00:00,
            // WorkStart is 10:00:00 and AssignmentStart is 09:59:59. Once WorkStart is edited, the
            // listener on it makes the two equal, and that still passes.
            JtExecutionInstance.AssignmentStart = _presentTime.AddSeconds(-1);
		}

        private void UpdateFieldStates()
        {            
            // For plain new work the State picker is hidden and not required, and State keeps its
            // Assigned default. Keep/Return therefore only appears when the picker is shown and
            // set to Completed.
            var newWork = _newWorkType == NewWorkNavParam.NewWorkType.NewWork;

            _stateField.IsVisible = !newWork;
            _stateField.Editability = FieldEditability.InsertingOrUpdating;
            _stateField.IsRequired = _stateField.IsVisible;

            _keepReturnField.IsVisible = _stateField.IsVisible && State == JtExecutionInstanceStates.Completed;
            _keepReturnField.IsRequired = _keepReturnField.IsVisible;

            // For example, Workstarted shows WorkStart (optional), the Report In header and
            // TimeToCompletion. Completed instead shows WorkStart, WorkFinish (both required), the
            // header, class code, performed action and performed work.
            var vis = State == JtExecutionInstanceStates.Workstarted || State == JtExecutionInstanceStates.Completed;

            _workStart.IsVisible = vis;
            _workStart.IsRequired = State == JtExecutionInstanceStates.Completed;

            _workFinish.IsVisible = State == JtExecutionInstanceStates.Completed;
            _workFinish.IsRequired = State == JtExecutionInstanceStates.Completed;
            _reportInHeader.IsVisible = vis;

            _timeToCompletion.IsVisible = State == JtExecutionInstanceStates.Workstarted;

            _classCode.IsVisible = State == JtExecutionInstanceStates.Completed;
            _performedActionId.IsVisible = State == JtExecutionInstanceStates.Completed;
            _performedWork.IsVisible = State == JtExecutionInstanceStates.Completed;
        }

        /// <summary>
        /// Builds the form through the UI controller's form builder. It also stores the Field
        /// references that the rest of the class reads and writes.
        /// </summary>
        protected override Form OnSetupForm()
        {
            var fb = _uiController.CreateFormBuilder<EiAllocationFormData>(this, ExecutionInstanceAllocationFormName);

            // Type overrides are applied before AddRowFields. The later `as ComboField` casts of
            // PerformedActionId and ErrorClass rely on those fields being combos, and would give
            // null otherwise.
            fb.OverrideFieldType(fb.Path(x => x.JtExecutionInstance.Objstate), typeof(ComboField));
            fb.OverrideFieldType(fb.Path(x => x.JtTask.PerformedActionId), typeof(ComboField));
            fb.OverrideFieldType(fb.Path(x => x.JtTask.ErrorClass), typeof(ComboField));

            fb.Form.EditState = FieldEditState.Insert;

            fb.AddRowFields(x => x.JtExecutionInstance);
            fb.AddRowFields(x => x.JtTask, false);

            fb.AddField(x => x.KeepReturn);

            _reportInHeader = fb.AddHeaderField(_reportInHeaderId, Resources.ReportIn);

            _allocatedHours = fb.GetField(fb.Path(x => x.JtExecutionInstance.AllocatedHours));
            _allocatedStart = fb.GetField(fb.Path(x => x.JtExecutionInstance.AllocatedStart));
            _allocatedFinish = fb.GetField(fb.Path(x => x.JtExecutionInstance.AllocatedFinish));

            _workStart = fb.GetField(fb.Path(x => x.JtExecutionInstance.WorkStart));

            _workFinish = fb.GetField(fb.Path(x => x.JtExecutionInstance.WorkFinish));

            _assignmentStart = fb.GetField(fb.Path(x => x.JtExecutionInstance.AssignmentStart));
            // The assignment dates cannot be edited by hand. The two listeners below copy
            // WorkStart and WorkFinish into them whenever those change.
            _assignmentStart.IsReadOnly = true;
            _assignmentFinish = fb.GetField(fb.Path(x => x.JtExecutionInstance.AssignmentFinish));
            _assignmentFinish.IsReadOnly = true;
            fb.AddValueChangeListener(_workStart.Id, (sender, e) => { _jtExecutionInstance.AssignmentStart = _jtExecutionInstance.WorkStart; });
            fb.AddValueChangeListener(_workFinish.Id, (sender, e) => { _jtExecutionInstance.AssignmentFinish = _jtExecutionInstance.WorkFinish; });

            _timeToCompletion = fb.GetField(fb.Path(x => x.JtExecutionInstance.TimeToCompletion));

            // State is a property of this class rather than a row column. Its label is copied from
            // the row's State field further down.
            _stateField = fb.AddField(x => x.State) as ComboField;
            _keepReturnField = fb.GetField(fb.Path(x => x.KeepReturn)) as ComboField;
            _performedWork = fb.GetField(fb.Path(x => x.JtTask.PerformedWork));
            _performedActionId = fb.GetField(fb.Path(x => x.JtTask.PerformedActionId)) as ComboField;
            _classCode = fb.GetField(fb.Path(x => x.JtTask.ErrorClass)) as ComboField;

            // Both allocated dates share one listener that copies the window into the task's
            // planned dates.
            fb.AddValueChangeListener(_allocatedStart.Id, AllocatedDateChanged);
            fb.AddValueChangeListener(_allocatedFinish.Id, AllocatedDateChanged);    
                   
            _allocatedStart.IsRequired = true;
            _allocatedFinish.IsRequired = true;

            fb.AddValueChangeListener(_stateField.Id, StateChanged);

            _stateField.Name = fb.GetField(fb.Path(x => x.JtExecutionInstance.State)).Name;
            // The "New" label selects the Assigned state, which matches the default set in
            // SetDefaults.
            _stateField.ItemsSource = new ObservableCollection<SelectableItem<JtExecutionInstanceStates>>
            {
                new SelectableItem<JtExecutionInstanceStates>(Resources.New, JtExecutionInstanceStates.Assigned),
                new SelectableItem<JtExecutionInstanceStates>(Resources.WorkStarted, JtExecutionInstanceStates.Workstarted),
                new SelectableItem<JtExecutionInstanceStates>(Resources.Completed, JtExecutionInstanceStates.Completed),
            };

            _keepReturnField.ItemsSource = new ObservableCollection<SelectableItem<MobileKeepReturn>>
            {
                new SelectableItem<MobileKeepReturn>(Resources.Keep, MobileKeepReturn.Keep),
                new SelectableItem<MobileKeepReturn>(Resources.Return, MobileKeepReturn.Return)
            } ;

            // One field per row, in this top-to-bottom order; the header id is the same string
            // used to create it.
            fb.SetLayout(new[]
            {
                new[]{_stateField.Id},
                new[]{_keepReturnField.Id},
                new[]{fb.Path(x => x.JtExecutionInstance.AllocatedStart)},
                new[]{fb.Path(x => x.JtExecutionInstance.AllocatedFinish)},
                new[]{fb.Path(x => x.JtExecutionInstance.AllocatedHours)},
                new[]{fb.Path(x => x.JtExecutionInstance.TimeToCompletion)},
                new[]{_reportInHeader.Id},
                new[]{_classCode.Id},
                new[]{_performedActionId.Id},
                new[]{fb.Path(x => x.JtTask.PerformedWork)},
                new[]{_workStart.Id},
                new[]{_workFinish.Id},
            });

            return fb.Form;
        }

        private void StateChanged(object sender, ValueChangedEventArgs e)
        {
            // Visibility is refreshed before the split flag, and both read the newly chosen State.
            UpdateFieldStates();
            UpdateSplitConfiguration();
        }

        public void UpdateSplitConfiguration()
        {
            // Does nothing when no task has been set.
            if (JtTask != null)
            {
                // Only the Assigned state allows the task to be split across multiple visits.
                if(State == JtExecutionInstanceStates.Assigned)
                    JtTask.AllowMultipleVisits = FndBoolean.True;
                else
                    JtTask.AllowMultipleVisits = FndBoolean.False;
            }
        }

        private void AllocatedDateChanged(object sender, ValueChangedEventArgs e)
        {
            // Only a task that is still new gets its planned start and finish overwritten; an
            // existing task keeps its planned dates.
            if (JtTask.IsNew())
            {
                JtTask.PlannedStart = JtExecutionInstance.AllocatedStart;
                JtTask.PlannedFinish = JtExecutionInstance.AllocatedFinish;
            }
        }

        
        /// <summary>
        /// Fills the two combos from the data handler. It must run after the form is built, since
        /// it writes to the ComboField references stored in OnSetupForm.
        /// </summary>
        public async Task UpdateSelectableItems()
	    {
	        var eiSelectableData = await _dataHandler.GetErrorClassesAndPerformedActionsDataAsync();

	        _performedActionId.ItemsSource = eiSelectableData.PerformedActions;
	        _classCode.ItemsSource = eiSelectableData.ErrorClasses;
	    }

        protected override bool OnValidate()
        {
            // Clears earlier marks so that only the problems from this run are shown.
            Form.ClearValidation();

            bool isOk = Form.ValidateRequiredFields();

            // The allocated window is checked only when hours were entered. With a null
            // AllocatedStart, the lifted comparisons and subtraction give false or null, so those
            // checks pass.
            if (JtExecutionInstance.AllocatedHours != null)
            {
                if (JtExecutionInstance.AllocatedFinish < JtExecutionInstance.AllocatedStart)
                {
                    Form.SetFieldInvalid(_allocatedFinish,
                        string.Format(Resources.MustBeGreaterThan, _allocatedFinish.Name,
                            _allocatedStart.Name));
                    Form.FocusOnField(_allocatedFinish);
                    isOk = false;
                }

                if (JtExecutionInstance.AllocatedFinish == null)
                {
                    Form.SetFieldInvalid(_allocatedHours, Resources.AllocatedHoursMustBeLessThanStartEndDuration);
                    Form.FocusOnField(_allocatedHours);
                    isOk = false;
                }
                else
                {
                    // Example: start 08:00 and finish 12:00 give 4 hours. Allocated hours of 5
                    // fail here, while 4 hours or fewer pass.
                    TimeSpan? allocatedDuration = JtExecutionInstance.AllocatedFinish - JtExecutionInstance.AllocatedStart;
                    if (allocatedDuration < TimeSpan.FromHours(Convert.ToDouble(JtExecutionInstance.AllocatedHours)))
                    {
                        Form.SetFieldInvalid(_allocatedHours, Resources.AllocatedHoursMustBeLessThanStartEndDuration);
                        Form.FocusOnField(_allocatedHours);
                        isOk = false;
                    }
                }

                if (JtExecutionInstance.AllocatedHours == 0)
                {
                    Form.SetFieldInvalid(_allocatedHours, Resources.AllocatedHoursMustBeGreaterThanZero);
                    Form.FocusOnField(_allocatedHours);
                    isOk = false;
                }
            }

            // Work dates matter only once work has started or is complete. Two of the checks below
            // return at once and skip the later checks.
            if (State == JtExecutionInstanceStates.Completed || State == JtExecutionInstanceStates.Workstarted)
            {
                if (JtExecutionInstance.AssignmentStart > JtExecutionInstance.WorkStart)
                {
                    ValidateFormFieldCannotBeBeFore(ObservableBase.Path(() => JtExecutionInstance.AssignmentStart),
                        ObservableBase.Path(() => JtExecutionInstance.WorkStart));
                    return false;
                }
                if (JtExecutionInstance.WorkFinish < JtExecutionInstance.WorkStart)
                {
                    ValidateFormFieldCannotBeBeFore(ObservableBase.Path(() => JtExecutionInstance.WorkStart),
                        ObservableBase.Path(() => JtExecutionInstance.WorkFinish));
                    isOk = false;
                }
                // Compared against local DateTime.Now, so any finish later than the moment of
                // validation is rejected.
                if (JtExecutionInstance.WorkFinish != null && JtExecutionInstance.WorkFinish > DateTime.Now)
                {
                    string errorMessage = String.Format(Resources.X_isDateCannotBeFuture, _workFinish.Name);
                    Form.SetFieldInvalid(_workFinish, errorMessage);
                    Form.FocusOnField(_workFinish);
                    return false;
                }
            }

            return isOk;
        }

        /// <summary>
        /// Marks and focuses the end field, with a message saying it cannot be before the start
        /// field. At the AssignmentStart check this means WorkStart is the field that gets flagged.
        /// </summary>
        private void ValidateFormFieldCannotBeBeFore(string startFieldId, string endFieldId)
        {
            string errorMessage = string.Format(Resources.CannotBeBefore, Form.FindField(endFieldId).Name, Form.FindField(startFieldId).Name);
            Form.SetFieldInvalid(endFieldId, errorMessage);
            Form.FocusOnField(Form.FindField(endFieldId));
        }

        protected override Task OnSaveChangesAsync()
        {
            // Saving through this form data is not supported; any call throws.
            throw new InvalidOperationException();
        }

        private void JtExecutionInstance_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any change to the row marks the form dirty and re-evaluates which fields are visible
            // and required.
            HasChanges = true;
            UpdateFieldStates();
        }

		/// <summary>
		/// The same id is used to create the Report In header and to place it in the layout.
		/// </summary>
		private string _reportInHeaderId = "ReportInHeaderId";

        private readonly NewWorkNavParam.NewWorkType _newWorkType;

        private Field _allocatedHours;
	    private Field _allocatedStart;
	    private Field _allocatedFinish;

        private Field _timeToCompletion;

        private HeaderField _reportInHeader;
        private Field _workFinish;
        private Field _workStart;
        private Field _assignmentStart;
        private Field _assignmentFinish;

        private ComboField _stateField;
        private ComboField _keepReturnField;
        private ComboField _performedActionId;
        private ComboField _classCode;
        private Field _performedWork;

        /// <summary>
        /// Set only in SetDefaults, so it holds the form's creation time.
        /// </summary>
        private DateTime _presentTime;

	    private JtExecutionInstanceRow _jtExecutionInstance;

	    private JtTaskRow _jtTask;
        private JtExecutionInstanceStates? _state;

        private MobileKeepReturn? _keepReturn;
	}

}
