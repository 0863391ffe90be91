/*
 * Drives the customer signature form for one work task's execution instance.
 * LoadExecutionInstanceAsync fetches the work task and checks whether the workflow makes the
 * customer signature mandatory. It then reuses the stored customer signature row or builds a new
 * one that carries the task contact. InitializeData resets pending changes, validation and
 * HasChanges before it assigns the bound properties, and moves the PropertyChanged subscription
 * from the old signature row to the new one. Saving attaches a fresh signature row, submits it and
 * reloads, while cancelling only reloads. Validation flags the signer field when the step is
 * mandatory and no signature image is present.
 */
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Observables;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.ComponentModel;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails
{
   public class CustomerSignatureFormData : EiFormData, Interfaces.ISignatureFormData
   {
      private const string FormName = "EICustomerSignature";
      /// <summary>
      /// Reset to false at the start of every load and set only for a task with an execution
      /// instance, so SignatureRequired never demands a signature for any other task.
      /// </summary>
      private bool _workflowStepMandatory;
      private readonly IDataHandler _data;
      private readonly IUpdateHandler _updateHandler;
      private readonly IUiController _uiController;
      private readonly IUser _userInfo;
      /// <summary>
      /// Kept after setup so ValidateAll can mark it invalid and so its Id can head the layout.
      /// </summary>
      private Field _signatureField;

      private WorkTask _workTask;
      public WorkTask WorkTask
      {
         get { return _workTask; }
         set
         {
            SetProperty(ref _workTask, value);
         }
      }

      private JtTaskRow _taskRow;
      public JtTaskRow TaskRow
      {
         get { return _taskRow; }
         set
         {
            // The reference comparison means assigning the same row again raises no change
            // notification.
            if (_taskRow != value)
            {
               _taskRow = value;
               OnPropertyChanged(() => TaskRow);
            }
         }
      }

      private MobileTaskSignatureRow _woSignatureRow;
      public MobileTaskSignatureRow WoSignatureRow
      {
         get { return _woSignatureRow; }
         set
         {
            if (_woSignatureRow != value)
            {
               _woSignatureRow = value;
               OnPropertyChanged(() => WoSignatureRow);
            }
         }
      }

      private string _mobileSignedBy;
      public string MobileSignedBy
      {
         get { return _mobileSignedBy; }
         set
         {
            if (_mobileSignedBy != value)
            {
               _mobileSignedBy = value;
               OnPropertyChanged(() => MobileSignedBy);
            }
         }
      }

      private string _workTypeDescription;
      public string WorkTypeDescription
      {
         get { return _workTypeDescription; }
         set
         {
            if (_workTypeDescription != value)
            {
               _workTypeDescription = value;
               OnPropertyChanged(() => WorkTypeDescription);
            }
         }
      }

      private string _performedActionDescription;
      public string PerformedActionDescription
      {
         get { return _performedActionDescription; }
         set
         {
            if (_performedActionDescription != value)
            {
               _performedActionDescription = value;
               OnPropertyChanged(() => PerformedActionDescription);
            }
         }
      }

      /// <summary>
      /// Has no backing field of its own: reads and writes go through WoSignatureRow.MobSignature,
      /// so while no row is loaded the getter returns null and the setter drops the value.
      /// </summary>
      public byte[] SignatureImage
      {
         get { return WoSignatureRow?.MobSignature; }
         set
         {
            if (WoSignatureRow != null)
            {
               WoSignatureRow.MobSignature = value;
            }
         }
      }

      public CustomerSignatureFormData(IDataHandler data, IUpdateHandler updateHandler, IUiController uiController, IUser userInfo)
      {
         _data = data;
         _userInfo = userInfo;
         _updateHandler = updateHandler;
         _uiController = uiController;
         SetupForm();
      }

      protected override Form OnSetupForm()
      {
         var formBuilder = _uiController.CreateFormBuilder<CustomerSignatureFormData>(this, FormName);

         // The task row and execution instance fields are read-only, while the signature row
         // fields are added editable.
         formBuilder.AddRowReadOnlyFields<JtTaskRow>(x => x.TaskRow);
         formBuilder.AddRowFields<MobileTaskSignatureRow>(x => x.WoSignatureRow);
         formBuilder.AddRowReadOnlyFields<JtExecutionInstanceRow>(x => x.WorkTask.JtExecutionInstance);

         formBuilder.AddField(x => x.MobileSignedBy);
         // The field is looked up by its path right after being added, then given the localised
         // label.
         _signatureField = formBuilder.GetField(formBuilder.Path(x => x.MobileSignedBy));
         _signatureField.Name = Resources.SignedBy;

         formBuilder.AddField(x => x.TaskRow.FailingComponent);
         formBuilder.AddField(x => x.TaskRow.ErrorCauseLong);

         var workTypeField = formBuilder.AddField(x => x.WorkTypeDescription);
         workTypeField.IsReadOnly = true;
         workTypeField.Name = Resources.WorkType;

         var performedActField = formBuilder.AddField(x => x.PerformedActionDescription);
         performedActField.IsReadOnly = true;
         performedActField.Name = Resources.PerformedAction;

         formBuilder.SetFieldEditability(_signatureField.Id, FieldEditability.InsertingOrUpdating | FieldEditability.InsertingOrUpdating);

         // Only edits made through the signer field come through here; changes on the signature
         // row itself reach HasChanges through WoSignatureRow_PropertyChanged.
         formBuilder.AddValueChangeListener(formBuilder.Path(x => x.MobileSignedBy), MobileSignedBy_ValueChanged);

         // Each inner array is one layout row, so work start and work finish share a row.
         formBuilder.SetLayout(new[]
         {
            new[] { _signatureField.Id },
            new[] { formBuilder.Path(x => x.WorkTask.JtExecutionInstance.WorkStart), formBuilder.Path(x => x.WorkTask.JtExecutionInstance.WorkFinish) },
            new[] { formBuilder.Path(x => x.TaskRow.Description) },
            new[] { workTypeField.Id },
            new[] { formBuilder.Path(x => x.TaskRow.PerformedWork) },
            new[] { performedActField.Id },
            new[] { formBuilder.Path(x => x.TaskRow.ActionTaken) },
         });
         return formBuilder.Form;
      }

      private void MobileSignedBy_ValueChanged(object sender, ValueChangedEventArgs e)
      {
         HasChanges = true;
      }

      public override void Clear()
      {
         // Passing nulls empties every bound property, drops the row subscription and resets
         // HasChanges.
         InitializeData(null,null,null,null);
      }

      /// <summary>
      /// Completes at once without loading anything; this form fills itself only through
      /// LoadExecutionInstanceAsync.
      /// </summary>
      public override Task LoadTaskAsync(long mobileWorkOrderSeq, long taskSeq)
      {
         return Task.FromResult(0);
      }

      public override async Task LoadExecutionInstanceAsync(long mobileWorkOrderSeq, bool? isFormEditable = null)
      {
         _workflowStepMandatory = false;
         WorkTask = await _data.GetWorkTaskDetailsAsync(mobileWorkOrderSeq);

         // When the task exists but has no execution instance, InitializeData is not called, and
         // the properties keep whatever the previous load set.
         if (WorkTask == null)
         {
            InitializeData(null, null, null, null);
         }
         else if (WorkTask.HasExecutionInstance)
         {
            _workflowStepMandatory = await _data.IsWorkflowActionMandatory(WorkTask, "CUSTOMER_SIGNATURE");
            var woSignatureRow = await _data.GetMobileTaskSignatureRow(WorkTask.JtExecutionInstance.ExecutionInstanceSeq,
               WorkTask.JtTask.TaskSeq, MobileTaskSignatureType.Customer, null);
            // With no stored customer signature, an unsaved row is built with the task contact as
            // signer; it is not attached here, and saving attaches a separate new row.
            if (woSignatureRow == null)
            {
               var contactRow = await _data.GetExecutionInstanceContactAsync(WorkTask.MobileWorkOrderSeq);
               woSignatureRow = new MobileTaskSignatureRow()
               {
                  ExecutionInstanceSeq = WorkTask.JtExecutionInstance.ExecutionInstanceSeq,
                  TaskSeq = WorkTask.JtTask.TaskSeq,
                  MobSignedBy = WorkTask.JtTask.Contact
               };
            }
            var workTypeRow = await _data.GetWorkTypeAsync(WorkTask.JtTask.WorkTypeId);
            var maintenancePerfActionRow = await _data.GetMaintenancePerfActionAsync(WorkTask.JtTask.PerformedActionId);
            InitializeData(woSignatureRow, WorkTask.JtTask, workTypeRow, maintenancePerfActionRow);
         }
      }

      private void InitializeData(MobileTaskSignatureRow woSignatureRow, JtTaskRow taskRow, WorkTypeRow workTypeRow,
                                  MaintenancePerfActionRow maintenancePerfActionRow)
      {
         // Unsubscribing before the row is replaced stops edits to a row no longer shown from
         // marking the form dirty, and keeps repeated loads from stacking handlers.
         if (WoSignatureRow != null)
         {
            WoSignatureRow.PropertyChanged -= WoSignatureRow_PropertyChanged;
         }

         _updateHandler.ForgetChanges();
         Form.ClearValidation();
         HasChanges = false;

         WorkTypeDescription = workTypeRow?.Description;
         PerformedActionDescription = maintenancePerfActionRow?.Description;
         TaskRow = taskRow;
         WoSignatureRow = woSignatureRow;
         SignatureImage = WoSignatureRow?.MobSignature;
         // The row's signer wins unless it is null or empty. For example, a row with an empty
         // MobSignedBy on a task whose Contact is set shows that contact.
         MobileSignedBy = string.IsNullOrEmpty(woSignatureRow?.MobSignedBy) ? TaskRow?.Contact : woSignatureRow.MobSignedBy;

         // Subscribing only after the assignments above means they do not trigger
         // WoSignatureRow_PropertyChanged themselves.
         if (WoSignatureRow != null)
         {
            WoSignatureRow.PropertyChanged += WoSignatureRow_PropertyChanged;
         }
      }

      private void ActiveWorkOrder_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         HasChanges = true;
      }

      private void WoSignatureRow_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         // Any change on the row, such as a captured image, marks the form dirty and reruns
         // validation, so the required-signature message clears once an image is set.
         HasChanges = true;
         OnValidate();
      }

      protected override bool OnValidate()
      {
         // With && the custom checks run only when the base validation passes.
         return base.OnValidate() && ValidateAll();
      }

      private bool ValidateAll()
      {
         var valid = true;
         // Clearing first stops messages from an earlier run from lingering.
         Form.ClearValidation();

         // Both checks run even when the first fails, so both kinds of message can show together.
         if (!Form.ValidateRequiredFields())
         {
            valid = false;
         }

         if (SignatureRequired())
         {
            Form.SetFieldInvalid(_signatureField, new[] { Resources.CustomerSignatureIsRequired });
            valid = false;
         }

         return valid;
      }

      private bool SignatureRequired()
      {
         if (_workflowStepMandatory)
         {
            // Only presence is tested, so any non-null array counts as signed, even an empty one.
            return WoSignatureRow?.MobSignature == null;
         }

         return false;
      }

      protected override async Task OnSaveChangesAsync()
      {
         // The row must be attached before SubmitChangesAsync to be included. The reload then
         // resets HasChanges and picks up the stored row.
         await CreateSignatureRowAsync();
         await _updateHandler.SubmitChangesAsync();
         await LoadExecutionInstanceAsync(WorkTask.MobileWorkOrder.MobileWorkOrderSeq);
      }

      private async Task CreateSignatureRowAsync()
      {
         // Every save builds and attaches a new row instead of updating the loaded one. Its line
         // number comes from GetNextTaskSignatureLineNo, the signer falls back to the loaded row's
         // name when MobileSignedBy is empty, and the image is taken from the loaded row.
         MobileTaskSignatureRow woSignatureRow = new MobileTaskSignatureRow()
         {
            MobSignatureLineNo = await _data.GetNextTaskSignatureLineNo(WorkTask.JtExecutionInstance.ExecutionInstanceSeq, WorkTask.TaskSeq, MobileTaskSignatureType.Customer),
            ExecutionInstanceSeq = WorkTask.JtExecutionInstance.ExecutionInstanceSeq,
            TaskSeq = WorkTask.TaskSeq,
            MobSignedBy = string.IsNullOrEmpty(MobileSignedBy) ? WoSignatureRow?.MobSignedBy : MobileSignedBy,
            MobSignatureType = MobileTaskSignatureType.Customer,
            MobSignature = WoSignatureRow.MobSignature,
            RegTime = DateTime.Now,
            // The user the signature is taken by, which the lookup on reload matches.
            ActualSignee = _userInfo.UserId,
         };
         _updateHandler.Attach(woSignatureRow);
      }

      protected override Task OnCancelChangesAsync()
      {
         // Reloading runs InitializeData, whose ForgetChanges call discards any pending edits.
         return LoadExecutionInstanceAsync(WorkTask.MobileWorkOrder.MobileWorkOrderSeq);
      }
   }
}
