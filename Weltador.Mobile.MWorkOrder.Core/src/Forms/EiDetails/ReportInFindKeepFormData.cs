/*
 * Asks, after an execution instance, whether to keep or return the work assignment, whether to
 * remove a pool task, whether to start return travel and how long the remaining work will take.
 * LoadExecutionInstanceAsync fetches the work task and hands it to LoadTask. LoadTask then checks
 * pool-keep status and whether the workflow allows return travel, and sets which fields are
 * visible. Switching keep or return clears the return-travel choice and works out visibility
 * again. Saving first sends all choices to the execution instance handler, then processes the work
 * assignment chain when required, and last stores the keep/return choice in settings.
 * LoadTaskAsync does nothing, so this form is loaded per execution instance only.
 */
using System;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Core.Surveys;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.UI.Fields;
using WelriVio.Utility;
using WelriVio.UI.Observables;
using WelriVio.UI.Forms;


namespace Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails
{
	public class ReportInFindKeepFormData : EiFormData
	{
		public const string FormName = "EIReportInFindKeep";

		private readonly IDataHandler _dataHandler;
		private readonly IUpdateHandler _updateHandler;
		private readonly IUiController _uiController;
		private readonly IExecutionInstanceHandler _executionInstanceHandler;
		private readonly ISettings _settings;

		/// <summary>
		/// Set in LoadTask from the workflow check for RETURN_TRAVEL_TIME_RECORDS; the
		/// return-travel field stays hidden while it is false.
		/// </summary>
		private bool _usesReturnTravel;

		private WorkTask _workTask;
		public WorkTask WorkTask
		{
			get { return _workTask; }
			private set
			{
				if (_workTask != value)
				{
					SetProperty(ref _workTask, value, nameof(WorkTask));
				}
			}
		}

		private BoolField _keepReturnField;
		private bool _keepReturn;
		/// <summary>
		/// True is labelled Return and false Keep, so true means the assignment is handed back.
		/// </summary>
		public bool KeepReturn
		{
			get { return _keepReturn; }
			private set
			{
				if (_keepReturn != value)
				{
					SetProperty(ref _keepReturn, value, nameof(KeepReturn));
				}
			}
		}

		private BoolField _removePoolKeepField;
		private bool _removePoolKeep;
		public bool RemovePoolKeep
		{
			get { return _removePoolKeep; }
			private set
			{
				if (_removePoolKeep != value)
				{
					SetProperty(ref _removePoolKeep, value, nameof(RemovePoolKeep));
				}
			}
		}

		/// <summary>
		/// Controls visibility of the remove-from-pool field; LoadTask sets it from the execution
		/// instance handler.
		/// </summary>
		private bool _isPoolKeep;
		public bool IsPoolKeep
		{
			get { return _isPoolKeep; }
			set
			{
				if (_isPoolKeep != value)
				{
					SetProperty(ref _isPoolKeep, value, nameof(IsPoolKeep));
				}
			}
		}

		private BoolField _startReturnTravelField;
		private bool _startReturnTravel;
		public bool StartReturnTravel
		{
			get { return _startReturnTravel; }
			set
			{
				if (_startReturnTravel != value)
				{
					SetProperty(ref _startReturnTravel, value, nameof(StartReturnTravel));
				}
			}
		}

		private DoubleField _timeToCompletionField;
		private double? _timeToCompletion;
		public double? TimeToCompletion
		{
			get { return _timeToCompletion; }
			set
			{
				if (_timeToCompletion != value)
				{
					SetProperty(ref _timeToCompletion, value, nameof(TimeToCompletion));
				}
			}
		}

		/// <summary>
		/// True only when the task has a visit chain, the instance is marked FollowOn and its state
		/// is Incompleted. It reads WorkTask without a null check, so WorkTask must be set.
		/// </summary>
		public bool ShowTimeToCompletion
		{
			get
			{
				return WorkTask.HasVisitChain && WorkTask.JtExecutionInstance.FollowOn.IsTrue() &&
				       WorkTask.JtExecutionInstance.Objstate == JtExecutionInstanceStates.Incompleted;
			}
		}

		public ReportInFindKeepFormData(IDataHandler dataHandler, IUpdateHandler updateHandler, IUiController uiController,
			IExecutionInstanceHandler executionInstanceHandler, ISettings settings)
		{
			_dataHandler = dataHandler;
			_updateHandler = updateHandler;
			_uiController = uiController;
			_executionInstanceHandler = executionInstanceHandler;
			_settings = settings;

			// ReSharper disable once DoNotCallOverridableMethodsInConstructor
			SetupForm();
		}

		protected override Form OnSetupForm()
		{
			var builder = _uiController.CreateFormBuilder(this, FormName);

			builder.Form.IsDesignerAllowed = false;

			_keepReturnField =
				(BoolField)builder.AddField(x => x.KeepReturn);
			_keepReturnField.Name = Resources.KeepOrReturnWorkAssignment;
			_keepReturnField.Label = Resources.KeepOrReturnWorkAssignment;
			_keepReturnField.TrueLabel = Resources.Return;
			_keepReturnField.FalseLabel = Resources.Keep;

			_removePoolKeepField =
				(BoolField)builder.AddField(x => x.RemovePoolKeep);
			_removePoolKeepField.Name = Resources.RemoveTaskFromPool;
			_removePoolKeepField.Label = Resources.RemoveTaskFromPool;
			_removePoolKeepField.TrueLabel = Resources.Remove;
			_removePoolKeepField.FalseLabel = Resources.Keep;
			// At setup IsPoolKeep is still false, so the field starts hidden until
			// UpdateFieldStates runs after a load.
			_removePoolKeepField.IsVisible = IsPoolKeep;

			_startReturnTravelField =
				(BoolField)builder.AddField(x => x.StartReturnTravel);
			_startReturnTravelField.Label = Resources.StartReturnTravel;
			_startReturnTravelField.Name = Resources.StartReturnTravel;

			_timeToCompletionField = (DoubleField)builder.AddField(x => x.TimeToCompletion);
			_timeToCompletionField.Label = "Please estimate time required for remaining work";

			builder.SetLayout(new[]
			{
				new[] { _keepReturnField.Id },
				new[] { _removePoolKeepField.Id },
				new[] { _startReturnTravelField.Id },
				new[] { _timeToCompletionField.Id }
			});

			// Switching keep or return resets StartReturnTravel. For example, picking Return and
			// ticking return travel, then switching to Keep, leaves StartReturnTravel false and
			// the field hidden, so the earlier tick is not saved.
			builder.AddValueChangeListener(_keepReturnField.Id, (s, e) =>
			{
				StartReturnTravel = false;
				UpdateFieldStates();
			});

			return builder.Form;
		}

		/// <summary>
		/// Works out all four field visibilities from the loaded task. The first three lines read
		/// WorkTask and its execution instance directly, so callers need WorkTask set, as LoadTask
		/// ensures.
		/// </summary>
		private void UpdateFieldStates()
		{
			_keepReturnField.IsVisible = WorkTask.JtExecutionInstance.Objstate != JtExecutionInstanceStates.Cancelled;
			_removePoolKeepField.IsVisible = IsPoolKeep;
			_timeToCompletionField.IsVisible = ShowTimeToCompletion;

			_startReturnTravelField.Name = Resources.StartReturnTravel;

			if (WorkTask != null && WorkTask.JtExecutionInstance != null)
			{
				// Return travel is offered only when the workflow allows it, the instance is not
				// in Cancelled and the user chose return (field value true means return).
				_startReturnTravelField.IsVisible =
					WorkTask.JtExecutionInstance.Objstate != JtExecutionInstanceStates.Cancelled &&
					_usesReturnTravel && (bool)_keepReturnField.Value;
			}
			else
			{
				// The field value is unboxed to bool, so return travel is shown only when the
				// workflow allows it and Return is selected.
				_startReturnTravelField.IsVisible = _usesReturnTravel && (bool)_keepReturnField.Value;
			}
		}

		/// <summary>
		/// The mobile work order is updated with the choices before any chain processing. The
		/// keep/return choice is written to settings last.
		/// </summary>
		protected override async Task OnSaveChangesAsync()
		{
			await _executionInstanceHandler.ChangeMobileWorkOrderOnReturn(WorkTask, KeepReturn, RemovePoolKeep, StartReturnTravel);

			// && binds tighter than ||, so this reads: ShowTimeToCompletion, or (Cancelled and a
			// visit chain). TimeToCompletion may still be null here.
			if (ShowTimeToCompletion || WorkTask.JtExecutionInstance.Objstate == JtExecutionInstanceStates.Cancelled && WorkTask.HasVisitChain)
			{
				await _executionInstanceHandler.ProcessWorkAssignmentChain(WorkTask, TimeToCompletion);
			}

			// Stores the last keep/return choice under the key "KeepReturn".
			_settings.Set("KeepReturn", KeepReturn);
		}

		public override Task LoadTaskAsync(long mobileWorkOrderSeq, long taskSeq)
		{
			// Returns an already completed task; this form loads data only through
			// LoadExecutionInstanceAsync.
			return Task.FromResult(0);
		}

		public override async Task LoadExecutionInstanceAsync(long mobileWorkOrderSeq, bool? isFormEditable = null)
		{
			await LoadTask(await _dataHandler.GetWorkTaskDetailsAsync(mobileWorkOrderSeq));
		}

		public override void Clear()
		{
			// Only WorkTask is reset; the choice properties keep their values.
			WorkTask = null;
		}

		public async Task LoadTask(WorkTask workTask)
		{
			WorkTask = workTask;
			// Both IsPoolKeep and _usesReturnTravel must be known before UpdateFieldStates,
			// because visibility is derived from them.
			IsPoolKeep = await _executionInstanceHandler.IsFromPoolKeepTask(WorkTask);
			_usesReturnTravel = await _dataHandler.IsActionAllowedByWorkflow(WorkTask, "RETURN_TRAVEL_TIME_RECORDS");

			UpdateFieldStates();

			// Unlike a read-only form, this one counts as changed straight after loading, so its
			// current choices are treated as pending changes.
			HasChanges = true;
		}
	}
}
