/*
 * Backs the engineer signature dialog for a work order's execution instance. It loads the work
 * task, checks whether the ENGINEER_SIGNATURE workflow step is mandatory, and picks or creates the
 * ExecutedBy signature row that the signature image is written to. InitializeData swaps the task
 * and signature rows, resets the update handler and change state, and rewires PropertyChanged
 * handlers so that edits set HasChanges and revalidate. Saving attaches a fresh signature row,
 * submits all pending changes through the update handler, then reloads. WorkTask must be loaded
 * before saving or cancelling, and GetMobSignedBy needs WoSignatureRow to be set.
 */
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails
{
	public class EngineerSignatureFormData : EiFormData, Interfaces.ISignatureFormData
	{
		private const string FormName = "EIMySignatureDialog";
		/// <summary>
		/// Set on each load from the workflow check; while it is false, a missing signature never
		/// fails validation.
		/// </summary>
		private bool _workflowStepMandatory;

		private JtTaskRow _taskRow = null;
		public JtTaskRow TaskRow
		{
			get
			{
				return _taskRow;
			}
			set
			{
				if (_taskRow != value)
				{
					_taskRow = value;
					OnPropertyChanged(() => TaskRow);
				}
			}
		}

		private WorkTask _workTask = null;
		public WorkTask WorkTask
		{
			get
			{
				return _workTask;
			}
			set
			{
				SetProperty(ref _workTask, value, nameof(WorkTask));
			}
		}

		private string _mobileSignedBy = null;
		public string MobileSignedBy
		{
			get
			{
				return _mobileSignedBy;
			}
			set
			{
				if (_mobileSignedBy != value)
				{
					_mobileSignedBy = value;
					OnPropertyChanged(() => MobileSignedBy);
				}
			}
		}

		private MobileTaskSignatureRow _woSignatureRow = null;
		public MobileTaskSignatureRow WoSignatureRow
		{
			get
			{
				return _woSignatureRow;
			}
			set
			{
				if (_woSignatureRow != value)
				{
					_woSignatureRow = value;
					OnPropertyChanged(() => WoSignatureRow);
				}
			}
		}

		private readonly IDataHandler _data;
		private readonly IUpdateHandler _updateHandler;
		private readonly IUiController _uiController;
		private readonly IUser _userInfo;
		private Field _signatureField;

		/// <summary>
		/// Reads and writes the image bytes directly on WoSignatureRow; with no row, get returns
		/// null and set is ignored.
		/// </summary>
		public byte[] SignatureImage
		{
			get
			{
				if(_woSignatureRow == null)
				{
					return null;
				}
				else
				{
					return _woSignatureRow.MobSignature;
				}
			}
			set
			{
				if(_woSignatureRow != null)
				{
					_woSignatureRow.MobSignature = value;
				}
			}
		}

		public EngineerSignatureFormData(IDataHandler data, IUpdateHandler updateHandler, IUiController uiController, IUser userInfo)
		{
			_data = data;
			_uiController = uiController;
			_updateHandler = updateHandler;
			_userInfo = userInfo;

			SetupForm();
		}

		protected override Form OnSetupForm()
		{
			var builder = _uiController.CreateFormBuilder<EngineerSignatureFormData>(this, FormName);

			builder.AddRowReadOnlyFields(x => x.WorkTask.JtExecutionInstance);

			builder.AddRowFields(x => x.TaskRow);
			builder.AddRowFields(x => x.WoSignatureRow);
			// Validation errors for a missing signature are attached to this field, which is the
			// execution instance's WorkStart field.
			_signatureField = builder.GetField(builder.Path(x => x.WorkTask.JtExecutionInstance.WorkStart));
			builder.SetLayout(new[] {
				new[] { builder.Path(x => x.WorkTask.JtExecutionInstance.WorkStart), builder.Path(x => x.WorkTask.JtExecutionInstance.WorkFinish) }
			});

			return builder.Form;
		}

		public override void Clear()
		{
			InitializeData();
		}

		/// <summary>
		/// Task-level loading does nothing here and returns an already completed task; only the
		/// execution instance path loads data.
		/// </summary>
		public override Task LoadTaskAsync(long mobileWorkOrderSeq, long taskSeq)
		{
			return Task.FromResult(0);
		}

		public override async Task LoadExecutionInstanceAsync(long mobileWorkOrderSeq, bool? isFormEditable = null)
		{
			// Reset first so that a previous work order's mandatory setting cannot carry over if
			// loading stops early.
			_workflowStepMandatory = false;
			WorkTask = await _data.GetWorkTaskDetailsAsync(mobileWorkOrderSeq);
			if (WorkTask == null)
			{
				InitializeData();
			}
			else if (WorkTask.HasExecutionInstance)
			{
				// Only reached for a task with an execution instance; otherwise the rows from the
				// previous load stay in place.
				_workflowStepMandatory = await _data.IsWorkflowActionMandatory(WorkTask, "ENGINEER_SIGNATURE");

				// An already held row wins, so a reload after saving keeps the current one; next
				// comes the stored ExecutedBy row, and last an unsaved row keyed by execution
				// instance and task.
				MobileTaskSignatureRow signature = WoSignatureRow ?? await _data.GetMobileTaskSignatureRow(WorkTask.JtExecutionInstance.ExecutionInstanceSeq, WorkTask.JtTask.TaskSeq, MobileTaskSignatureType.ExecutedBy, null) ?? new MobileTaskSignatureRow
				{
					ExecutionInstanceSeq = WorkTask.JtExecutionInstance.ExecutionInstanceSeq,
					TaskSeq = WorkTask.JtTask.TaskSeq,
				};
				InitializeData(signature, WorkTask.JtTask);

				this.MobileSignedBy = this.GetMobSignedBy();
			}
		}

		private void InitializeData(MobileTaskSignatureRow woSignatureRow = null, JtTaskRow taskRow = null)
		{
			// Handlers come off the old rows before they are replaced, so later edits to those
			// rows no longer mark this form as changed.
			if (this.TaskRow != null)
			{
				this.TaskRow.PropertyChanged -= TaskRow_PropertyChanged;
			}

			if (this.WoSignatureRow != null)
			{
				this.WoSignatureRow.PropertyChanged -= WoSignatureRow_PropertyChanged;
			}

			// Pending changes are dropped before the new rows are attached, so a reload or Clear
			// discards unsaved edits.
			_updateHandler.ForgetChanges();

			Form.ClearValidation();
			HasChanges = false;
			this.TaskRow = taskRow;
			this.WoSignatureRow = woSignatureRow;
			this.SignatureImage = WoSignatureRow?.MobSignature;

			if (this.TaskRow != null)
			{
				// Only the task row is attached for submission; the signature is saved through the
				// new row built in CreateSignatureRowAsync.
				_updateHandler.Attach(this.TaskRow);
				this.TaskRow.PropertyChanged += TaskRow_PropertyChanged;
			}

			if (this.WoSignatureRow != null)
			{
				this.WoSignatureRow.PropertyChanged += WoSignatureRow_PropertyChanged;
			}
		}

		private void TaskRow_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			HasChanges = true;
		}

		private void WoSignatureRow_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			HasChanges = true;
			// Revalidates on every signature edit, so the missing-signature error appears or
			// clears at once.
			OnValidate();
		}

		protected override bool OnValidate()
		{
			// Short-circuits: when the base check fails, ValidateAll and its field errors are
			// skipped.
			return base.OnValidate() && ValidateAll();
		}

		private bool ValidateAll()
		{
			bool allValid = true;

			Form.ClearValidation();
			if (!Form.ValidateRequiredFields())
			{
				allValid = false;
			}

			if (SignatureRequired())
			{
				Form.SetFieldInvalid(_signatureField, Resources.EngineerSignatureIsRequired);
				allValid = false;
			}

			return allValid;
		}

		private bool SignatureRequired()
		{
			if(_workflowStepMandatory)
			{
				// Example: with the step mandatory, a null MobSignature returns true, and any byte
				// array, even an empty one, returns false.
				return WoSignatureRow?.MobSignature == null;
			}
			return false;
		}

		protected override async Task OnSaveChangesAsync()
		{
			// The new row must be attached before SubmitChangesAsync so it is sent with the task
			// row changes; the reload afterwards resets the tracking.
			await CreateSignatureRowAsync();

			await _updateHandler.SubmitChangesAsync();

			await LoadExecutionInstanceAsync(WorkTask.MobileWorkOrderSeq);
		}

		private async Task CreateSignatureRowAsync()
		{
			// Each save adds a row with the next line number rather than updating the loaded row;
			// WoSignatureRow must be non-null here.
			var signature = new MobileTaskSignatureRow
			{
				MobSignatureLineNo = await _data.GetNextTaskSignatureLineNo(WorkTask.JtExecutionInstance.ExecutionInstanceSeq, WorkTask.TaskSeq, MobileTaskSignatureType.ExecutedBy),
				ExecutionInstanceSeq = WorkTask.JtExecutionInstance.ExecutionInstanceSeq,
				TaskSeq = WorkTask.TaskSeq,
				MobSignedBy = GetMobSignedBy(),
				MobSignatureType = MobileTaskSignatureType.ExecutedBy,
				MobSignature = WoSignatureRow.MobSignature,
				RegTime = System.DateTime.Now,
				ActualSignee = _userInfo.UserId,
			};

			_updateHandler.Attach(signature);
		}

		private string GetMobSignedBy()
		{
			// Falls back to the user's PersonId, or to UserId when PersonId is empty; for example,
			// a blank MobSignedBy and a blank PersonId give UserId.
			if (string.IsNullOrEmpty(WoSignatureRow.MobSignedBy))
			{
				return string.IsNullOrEmpty(_userInfo.PersonId) ? _userInfo.UserId : _userInfo.PersonId;
			}

			return WoSignatureRow.MobSignedBy;
		}

		protected override Task OnCancelChangesAsync()
		{
			// Reloading resets the update handler and the rows, which discards unsaved edits.
			return LoadExecutionInstanceAsync(WorkTask.MobileWorkOrder.MobileWorkOrderSeq);
		}
	}
}
