/*
 * Backs a form that shows the reported and actual equipment objects of a job task row and edits
 * its actual object and fault analysis: item class, fault type, symptom, cause, failing component
 * and function. OnSetupForm binds fields to JtTask columns, keeps the key columns non-editable,
 * and lets lookup commands write picked rows into both a summary property and the matching JtTask
 * column, clearing or filling dependent columns. LoadTaskAsync and LoadExecutionInstanceAsync
 * fetch the task object and its related rows, then InitializeData swaps the bound row, resets
 * change tracking and recomputes required, editable and visible states. Any row property change
 * sets HasChanges. Saving may ask for confirmation, submits through the update handler and then
 * reloads the execution instance.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Core.Utility;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Services;
using Weltador.Mobile.MWorkOrder.Data.NavParams;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails
{
   /// <summary>
   /// Relies on EiFormData for SetupForm, Form, Title, HasChanges, OnPropertyChanged and
   /// ValidateAsync, and overrides its setup, load, save, cancel and validation hooks.
   /// </summary>
   public class ObjectFormData : EiFormData
   {
      #region Data State
      //Form Id
      public const string FormName = "EIObject";

      //Additional field Ids
      private const string ActualObjectHeaderFieldId = "ActualObjectHeader";
      /// <summary>
      /// Both header ids are placed in the layout by OnSetupForm.
      /// </summary>
      private const string ReportedObjectHeaderFieldId = "ReportedObjectHeader";
      #endregion

      #region Data
      private JtTaskRow _jtTask;
      /// <summary>
      /// The bound task row. The setter only swaps the reference and notifies; hooking
      /// PropertyChanged and attaching to the update handler happen in InitializeData.
      /// </summary>
      public JtTaskRow JtTask
      {
         get
         {
            return _jtTask;
         }
         set
         {
            if (_jtTask != value)
            {
               _jtTask = value;
               OnPropertyChanged(() => JtTask);
            }
         }
      }

      private ItemClassRow _itemClass;
      /// <summary>
      /// Rebuilds ItemClassSummary on each change, which the item class lookup field displays; null
      /// clears the summary. Both notifications are raised, so the summary and the row stay in
      /// step.
      /// </summary>
      public ItemClassRow ItemClass
      {
         get
         {
            return _itemClass;
         }
         set
         {
            if (_itemClass != value)
            {
               _itemClass = value;
               ItemClassSummary = _itemClass == null ? null : new ItemClassSummary(_itemClass);

               OnPropertyChanged(() => ItemClass);
               OnPropertyChanged(() => ItemClassSummary);
            }
         }
      }
      private FaultTypeRow _faultType;
      /// <summary>
      /// Same pattern as ItemClass: FaultTypeSummary follows the row and is shown by the fault type
      /// lookup field.
      /// </summary>
      public FaultTypeRow FaultType
      {
         get
         {
            return _faultType;
         }
         set
         {
            if (_faultType != value)
            {
               _faultType = value;
               FaultTypeSummary = _faultType == null ? null : new FaultTypeSummary(_faultType);

               OnPropertyChanged(() => FaultType);
               OnPropertyChanged(() => FaultTypeSummary);
            }
         }
      }

      /// <summary>
      /// Task error Symptom
      /// </summary>
      private SymptomRow _symptom;
      /// <summary>
      /// Same pattern: SymptomSummary follows the row and is shown by the symptom lookup field.
      /// </summary>
      public SymptomRow Symptom
      {
         get
         {
            return _symptom;
         }
         set
         {
            if (_symptom != value)
            {
               _symptom = value;
               SymptomSummary = _symptom == null ? null : new SymptomSummary(_symptom);

               OnPropertyChanged(() => Symptom);
               OnPropertyChanged(() => SymptomSummary);
            }
         }
      }

      /// <summary>
      /// Task error Cause
      /// </summary>
      private CauseRow _cause;
      /// <summary>
      /// Same pattern: CauseSummary follows the row and is shown by the cause lookup field.
      /// </summary>
      public CauseRow Cause
      {
         get
         {
            return _cause;
         }
         set
         {
            if (_cause != value)
            {
               _cause = value;
               CauseSummary = _cause == null ? null : new CauseSummary(_cause);
               OnPropertyChanged(() => Cause);
               OnPropertyChanged(() => CauseSummary);
            }
         }
      }

      /// <summary>
      /// Functional Grouping
      /// </summary>
      private ItemClassFunctionRow _itemClassFunction;
      /// <summary>
      /// Has no summary; callers copy FunctionDesc into FunctionDescription and the function field
      /// themselves.
      /// </summary>
      public ItemClassFunctionRow ItemClassFunction
      {
         get { return _itemClassFunction; }
         set
         {
            if (_itemClassFunction != value)
            {
               _itemClassFunction = value;

               OnPropertyChanged(() => ItemClassFunction);
            }
         }
      }
      #endregion

      #region Calculated Data
      private EquipmentObjectRow _reportedObject;
      /// <summary>
      /// ReportedObjSummary has no setter, so the backing field is written here and its change is
      /// announced together with the row.
      /// </summary>
      public EquipmentObjectRow ReportedObject
      {
         get
         {
            return _reportedObject;
         }
         set
         {
            if (_reportedObject != value)
            {
               _reportedObject = value;
               _reportedObjSummary = value == null ? null : new ObjectSummary(_reportedObject);

               OnPropertyChanged(() => ReportedObject);
               OnPropertyChanged(() => ReportedObjSummary);
            }
         }
      }
      private ObjectSummary _reportedObjSummary;
      public ObjectSummary ReportedObjSummary
      {
         get { return _reportedObjSummary; }
      }

      private EquipmentObjectRow _actualObject;
      /// <summary>
      /// ActualObjSummary is what the actual object lookup field shows. This setter is the only
      /// place it is rebuilt.
      /// </summary>
      public EquipmentObjectRow ActualObject
      {
         get
         {
            return _actualObject;
         }
         set
         {
            if (_actualObject != value)
            {
               _actualObject = value;
               _actualObjSummary = value == null ? null : new ObjectSummary(_actualObject);

               OnPropertyChanged(() => ActualObject);
               OnPropertyChanged(() => ActualObjSummary);
            }
         }
      }
      private ObjectSummary _actualObjSummary;
      public ObjectSummary ActualObjSummary
      {
         get { return _actualObjSummary; }
      }

      /// <summary>
      /// The four summary properties are set only by their row setters, which also raise their
      /// change notifications.
      /// </summary>
      public ItemClassSummary ItemClassSummary
      {
         get;
         private set;
      }

      public FaultTypeSummary FaultTypeSummary
      {
         get;
         private set;
      }

      public SymptomSummary SymptomSummary
      {
         get;
         private set;
      }

      public CauseSummary CauseSummary
      {
         get;
         private set;
      }

      private bool _canChangeObject;
      /// <summary>
      /// Taken from the loaded task object in InitializeData; false when nothing is loaded.
      /// </summary>
      public bool CanChangeObject
      {
         get { return _canChangeObject; }
         set
         {
            if (_canChangeObject != value)
            {
               _canChangeObject = value;
               OnPropertyChanged(() => CanChangeObject);
            }
         }
      }

      private string _functionDescription;
      /// <summary>
      /// Bound to the read-only function field. Callers also write that field's value directly so
      /// the display updates at once.
      /// </summary>
      public string FunctionDescription
      {
         get
         {
            return _functionDescription;
         }
         set
         {
            if (value != _functionDescription)
            {
               _functionDescription = value;
               OnPropertyChanged(() => FunctionDescription);
            }
         }
      }

      /// <summary>
      /// Caption of Actual Object Details command button
      /// </summary>
      public string ViewActualObjDetails { get; } = Resources.ViewObjectDetails;

      /// <summary>
      /// Caption of Reported Object Details command button
      /// </summary>
      public string ViewReportedObjDetails { get; } = Resources.ViewObjectDetails;
      #endregion

      #region Services
      /// <summary>
      /// Injected once in the constructor and never replaced.
      /// </summary>
      private readonly IDataHandler _dataHandler;
      private readonly IUiController _uiController;
      private readonly IUpdateHandler _updateHandler;

      private readonly IAppLookupService _lookupService;
      private readonly IAppNavigationService _appNavigationService;
      private readonly IAppPermissions _permissions;
      private readonly IDialogService _dialogService;
      private readonly IUser _userInfo;
      #endregion

      #region Fields
      /// <summary>
      /// References kept from OnSetupForm so lookups, loads and validation can set values, required
      /// flags and visibility later.
      /// </summary>
      private Field _actualObjConnRowkeyField;
      private LookupField _actualObjLookupField;
      private Field _itemClassIdField;
      private LookupField _itemClassLookupField;
      private Field _errorTypeField;
      private LookupField _taskErrorTypeLookupField;
      private Field _errorSymptomField;
      private LookupField _errorSymptomLookupField;
      private Field _errCauseField;
      private LookupField _errCauseLookupField;
      private Field _itemClassFunctionField;
      private Field _failingComponentField;
      private CommandField _cmdActualObjDetails;
      private CommandField _cmdReportedObjDetails;
      /// <summary>
      /// Set only by user-sourced changes of the actual object rowkey. It is cleared in
      /// InitializeData and read on save to decide whether to ask for confirmation.
      /// </summary>
      private bool _actualObjConnRowkeyValueChanged;
      #endregion

      #region State
      /// <summary>
      /// Overwritten by each site access check just before it is read, so it only reflects the
      /// latest check.
      /// </summary>
      private bool _hasAccessToContract;
      /// <summary>
      /// Set only in LoadExecutionInstanceAsync and read by UpdateWorkflowMandatoryFields.
      /// </summary>
      private bool _workflowStepMandatory;
      /// <summary>
      /// Starting edit state for UpdateFormEditState. LoadTaskAsync forces it to false.
      /// </summary>
      private bool _editableForm;
      /// <summary>
      /// Null after LoadTaskAsync or when no execution instance was found. The lookup commands then
      /// return at once, and the form is made read-only.
      /// </summary>
      private WorkTask _wt;
      #endregion

      /// <summary>
      /// Stores every service before SetupForm runs, because building the form uses _uiController
      /// and creates commands bound to methods that use the other services.
      /// </summary>
      public ObjectFormData(IDataHandler dataHandler, IUiController uiController, IUpdateHandler updateHandler, IAppLookupService lookupService, IUser userInfo, IAppNavigationService appNavigationService, IAppPermissions permissions, IDialogService dialogService)
      {
         _dataHandler = dataHandler;
         _uiController = uiController;
         _updateHandler = updateHandler;
         _lookupService = lookupService;
         _permissions = permissions;
         _dialogService = dialogService;
         _appNavigationService = appNavigationService;
         _userInfo = userInfo;
         Title = Resources.Object;
         SetupForm();
      }

      /// <summary>
      /// Builds the fields once. Each JtTask key column gets a never-editable field, and a lookup
      /// field shows the summary and writes that key through its command.
      /// </summary>
      protected override Form OnSetupForm()
      {
         var form = _uiController.CreateFormBuilder<ObjectFormData>(this, FormName);

         // Adds fields for the task row's columns. The rowkey, cause and failing component fields
         // are fetched from these later with GetField.
         form.AddRowFields(x => x.JtTask);

         form.AddRowReadOnlyFields(x => x.ReportedObject);

         var actualObjHeader = form.AddHeaderField(ActualObjectHeaderFieldId, Resources.ActualObject);

         var reportedObjHeader = form.AddHeaderField(ReportedObjectHeaderFieldId, Resources.ReportedObject);

         // The field type is overridden before AddField so the caption property becomes a command
         // button; the cast on the next line depends on this.
         form.OverrideFieldType(form.Path(x => x.ViewActualObjDetails), typeof(CommandField));
         _cmdActualObjDetails = (CommandField)form.AddField(x => x.ViewActualObjDetails);
         _cmdActualObjDetails.Name = Resources.ViewObjectDetails;
         _cmdActualObjDetails.Command = Command.FromAsyncMethod(OnViewActualObjDetailsCommandAsync);

         //Reported object details
         form.OverrideFieldType(form.Path(x => x.ViewReportedObjDetails), typeof(CommandField));
         _cmdReportedObjDetails = (CommandField)form.AddField(x => x.ViewReportedObjDetails);
         _cmdReportedObjDetails.Name = Resources.ViewObjectDetails;
         _cmdReportedObjDetails.Command = Command.FromAsyncMethod(OnViewReportedObjDetailsCommandAsync);

         // The rowkey column itself is never editable. Its value changes only through
         // ActualMchCodeLookupAsync, and the lookup field uses it as its backing field.
         _actualObjConnRowkeyField = form.GetField(form.Path(x => x.JtTask.ActualObjConnRowkey));
         _actualObjConnRowkeyField.Editability = FieldEditability.Never;

         _actualObjLookupField = form.AddLookupField(Resources.Object, x => x.ActualObjSummary, _uiController, null);

         // The lookup copies the required flag the column field already carries, so required-field
         // validation covers what the user sees.
         _actualObjLookupField.IsRequired = _actualObjConnRowkeyField.IsRequired;
         _actualObjLookupField.BackingField = _actualObjConnRowkeyField;
         _actualObjLookupField.Command = Command.FromAsyncMethod(ActualMchCodeLookupAsync);
         // Every rowkey change reaches this listener, which records only the user-sourced ones.
         form.AddValueChangeListener(form.Path(x => x.JtTask.ActualObjConnRowkey), ActualObjConnRowkey_ValueChanged);

         _itemClassIdField = form.AddField(x => x.JtTask.ItemClassId);
         _itemClassIdField.Editability = FieldEditability.Never;

         _itemClassLookupField = form.AddLookupField(Resources.ItemClass, x => x.ItemClassSummary, _uiController, _itemClassIdField);
         _itemClassLookupField.Command = Command.FromAsyncMethod(ShowItemClassLookupAsync);

         _errorTypeField = form.AddField(x => x.JtTask.ErrorType);
         _errorTypeField.Editability = FieldEditability.Never;

         _taskErrorTypeLookupField = form.AddLookupField(Resources.FaultType, x => x.FaultTypeSummary, _uiController, _errorTypeField);
         _taskErrorTypeLookupField.Command = Command.FromAsyncMethod(ShowErrTypeLookupAsync);

         _errorSymptomField = form.AddField(x => x.JtTask.ErrorSymptom);
         _errorSymptomField.Editability = FieldEditability.Never;
         _errorSymptomLookupField = form.AddLookupField(Resources.Symptom, x => x.SymptomSummary, _uiController, _errorSymptomField);
         _errorSymptomLookupField.Command = Command.FromAsyncMethod(ShowErrorSymptomLookupAsync);

         // ErrorCause is taken from the fields added for the row instead of being added again.
         _errCauseField = form.GetField(form.Path(x => x.JtTask.ErrorCause));
         _errCauseField.Editability = FieldEditability.Never;

         _errCauseLookupField = form.AddLookupField(Resources.Cause, x => x.CauseSummary, _uiController, _errCauseField);
         _errCauseLookupField.IsRequired = _errCauseField.IsRequired;
         _errCauseLookupField.Command = Command.FromAsyncMethod(ShowErrorCauseLookupAsync);

         // The failing component is shown but never typed in; only the cause lookup and
         // InitializeData write it.
         _failingComponentField = form.GetField(form.Path(x => x.JtTask.FailingComponent));
         _failingComponentField.IsReadOnly = true;
         _failingComponentField.IsVisible = true;

         _itemClassFunctionField = form.AddField(x => x.FunctionDescription);
         _itemClassFunctionField.Label = Resources.Function;
         _itemClassFunctionField.IsReadOnly = true;
         _itemClassFunctionField.IsVisible = true;

         // Marks the four key paths never editable on the form as well, so only their lookups can
         // change them.
         form.SetFieldEditability(form.Path(x => x.JtTask.ItemClassId), FieldEditability.Never);
         form.SetFieldEditability(form.Path(x => x.JtTask.ErrorSymptom), FieldEditability.Never);
         form.SetFieldEditability(form.Path(x => x.JtTask.ErrorType), FieldEditability.Never);
         form.SetFieldEditability(form.Path(x => x.JtTask.ErrorCause), FieldEditability.Never);

         // Each inner array is one layout row. The reported object's code and name share one row,
         // and the reported section comes before the actual one.
         form.SetLayout(new[] {
            new[] { reportedObjHeader.Id },
            new[] { form.Path(x => x.ReportedObject.MchCode), form.Path(x => x.ReportedObject.MchName) },
            new[] { _cmdReportedObjDetails.Id },
            new[] { actualObjHeader.Id },
            new[] { _actualObjLookupField.Id },
            new[] { _cmdActualObjDetails.Id },
            new[] { _itemClassLookupField.Id },
            new[] { _taskErrorTypeLookupField.Id },
            new[] { _errorSymptomLookupField.Id },
            new[] { _errCauseLookupField.Id },
            new[] { _failingComponentField.Id },
            new[] { _itemClassFunctionField.Id }
         });

         // At this point no row is loaded, so the details command is hidden and the actual object
         // lookup is editable until a load runs UpdateFieldStates again.
         UpdateFieldStates();
         return form.Form;
      }

      /// <summary>
      /// Opens the item class picker. When the choice changes, it writes the class to the row and
      /// the field and then prunes dependent fault data.
      /// </summary>
      private async Task ShowItemClassLookupAsync()
      {
         if (_wt == null)
            return;

         LookupResult<ItemClassRow> result = await _lookupService.LookupItemClass(JtTask?.ItemClassId, true);

         if (!result.Canceled)
         {
            // The old id is read before any write so OnItemClassIdChanged can compare it with the
            // new one.
            var oldItemClassId = JtTask?.ItemClassId;

            var newItemClass = result.Item;
            ItemClass = newItemClass;
            var newItemClassId = newItemClass?.ItemClassId;

            JtTask.ItemClassId = newItemClass?.ItemClassId;

            // The field value is set as well as the row column so the backing field shows the new
            // id straight away.
            _itemClassIdField.Value = newItemClass?.ItemClassId;

            await OnItemClassIdChanged(oldItemClassId, newItemClassId);
         }
      }

      /// <summary>
      /// Does nothing when the id is unchanged. Otherwise it clears type, symptom, cause (short and
      /// long), function and failing component when the class was cleared, or when the data handler
      /// says the new class has no error type children matching the current type, symptom, cause
      /// and function. For example, changing from class A to B keeps everything if B still fits
      /// them.
      /// </summary>
      private async Task OnItemClassIdChanged(string oldItemClassId, string newItemClassId)
      {
         if (oldItemClassId != newItemClassId)
         {
            if ((newItemClassId == null) || !(await _dataHandler.ItemClassHasErrorTypeChildren(newItemClassId, JtTask?.ErrorType, JtTask?.ErrorSymptom, JtTask?.ErrorCause, JtTask?.ItemClassFunction)))
            {
               JtTask.ErrorType = null;
               FaultType = null;
               JtTask.ErrorSymptom = null;
               Symptom = null;
               JtTask.ErrorCauseLong = null;
               JtTask.ErrorCause = null;
               Cause = null;
               JtTask.ItemClassFunction = null;
               FunctionDescription = null;
               JtTask.FailingComponent = null;
            }
         }
      }

      /// <summary>
      /// Opens the fault type picker, filtered by the task's current class, type, symptom and
      /// cause. It then sets the type and the function derived from it.
      /// </summary>
      private async Task ShowErrTypeLookupAsync()
      {
         if (_wt == null)
            return;

         LookupResult<FaultTypeRow> result = await _lookupService.LookupFaultType(JtTask.ItemClassId, JtTask.ErrorType, JtTask.ErrorSymptom, JtTask.ErrorCause, true);

         if (!result.Canceled)
         {
            FaultTypeRow faultType = result.Item;
            FaultType = faultType;

            // Read before JtTask.ErrorType is written below, so this still holds the previous
            // type.
            string oldErrorType = JtTask?.ErrorType;
            string newErrorType = faultType?.ErrType;

            // The function comes from the picked fault type's FunctionId. A cleared pick passes
            // null and leaves the description empty.
            ItemClassFunctionRow itemClassFunctionRow = await _dataHandler.GetItemClassFunctionAsync(JtTask?.ItemClassId, faultType?.FunctionId);
            ItemClassFunction = itemClassFunctionRow;
            FunctionDescription = ItemClassFunction?.FunctionDesc;
            _itemClassFunctionField.Value = ItemClassFunction?.FunctionDesc;
            JtTask.ItemClassFunction = faultType?.FunctionId;
            JtTask.ErrorType = faultType?.ErrType;
            _errorTypeField.Value = faultType?.ErrType;
            // Dependents are cleared only when the type becomes null; switching from one type to
            // another keeps symptom and cause.
            OnErrorTypeChanged(oldErrorType, newErrorType);
         }
      }

      /// <summary>
      /// Example: "X" to null clears cause, symptom, function and failing component; "X" to "Y", or
      /// null to null, changes nothing.
      /// </summary>
      private void OnErrorTypeChanged(string oldErrorType, string newErrorType)
      {
         if (oldErrorType != newErrorType && newErrorType == null)
         {
            JtTask.ErrorCause = null;
            Cause = null;
            JtTask.ErrorCauseLong = null;
            _errCauseField.Value = null;
            JtTask.ErrorSymptom = null;
            Symptom = null;
            _errorSymptomField.Value = null;
            JtTask.ItemClassFunction = null;
            FunctionDescription = null;
            JtTask.FailingComponent = null;
         }
      }

      /// <summary>
      /// Opens the symptom picker. If the task has no type yet, it filters by the current cause's
      /// type.
      /// </summary>
      private async Task ShowErrorSymptomLookupAsync()
      {
         if (_wt == null)
            return;

         string errorType = JtTask?.ErrorType;
         if (string.IsNullOrEmpty(errorType))
            errorType = Cause?.ErrType;

         LookupResult<SymptomRow> result = await _lookupService.LookupErrorSymptom(JtTask.ItemClassId, errorType, JtTask.ErrorSymptom, JtTask.ItemClassFunction);
         if (!result.Canceled)
         {
            var symptom = result.Item;
            Symptom = symptom;
            // The function column always follows the picked symptom, including null.
            JtTask.ItemClassFunction = symptom?.FunctionId;
            // The description is reloaded only when the symptom belongs to the task's current
            // class and carries a function. It is cleared only when symptom, cause and type are
            // all empty; otherwise it is left as it was.
            if ((symptom?.ItemClassId != null) && (JtTask?.ItemClassId == symptom.ItemClassId) && (symptom?.FunctionId != null))
            {
               ItemClassFunctionRow icFuncRow = await _dataHandler.GetItemClassFunctionAsync(symptom.ItemClassId, symptom.FunctionId);
               ItemClassFunction = icFuncRow;
               FunctionDescription = ItemClassFunction?.FunctionDesc;
               _itemClassFunctionField.Value = ItemClassFunction?.FunctionDesc;
            }
            else if ((symptom == null) && (JtTask?.ErrorCause == null) && (JtTask?.ErrorType == null))
            {
               FunctionDescription = null;
               _itemClassFunctionField.Value = null;
            }

            if (symptom != null)
            {
               // Called before JtTask.ErrorType is overwritten, because UpdateFaultTypeSummary
               // compares against the old type.
               await UpdateFaultTypeSummary(JtTask, symptom?.ErrType, symptom?.ItemClassId);
               JtTask.ErrorType = symptom?.ErrType;
            }
            else if ((symptom == null) && (JtTask?.ErrorCause == null))
            {
               // Clearing the symptom clears the fault type only when no cause still supplies one.
               FaultType = null;
               JtTask.ErrorType = null;
            }
            JtTask.ErrorSymptom = symptom?.ErrSymptom;
            _errorSymptomField.Value = symptom?.ErrSymptom;
         }
      }

      /// <summary>
      /// Fetches a fault type row only when the new type differs from the row's current one, with
      /// no function filter. For example, current "E1" and new "E2" fetches; "E1" and "E1" keeps
      /// the existing FaultType.
      /// </summary>
      private async Task UpdateFaultTypeSummary(JtTaskRow jtTask, string newErrorType, string itemClassId)
      {
         if (jtTask?.ErrorType != newErrorType)
         {
            FaultType = await _dataHandler.GetFaultType(itemClassId, newErrorType, null);
         }
      }

      /// <summary>
      /// Opens the cause picker. It mirrors the symptom lookup, with the fallback type taken from
      /// the symptom, and also fills the failing component and long cause text.
      /// </summary>
      private async Task ShowErrorCauseLookupAsync()
      {
         if (_wt == null)
            return;

         string errorType = JtTask?.ErrorType;
         if (string.IsNullOrEmpty(errorType))
            errorType = Symptom?.ErrType;

         LookupResult<CauseRow> result = await _lookupService.LookupErrorCause(JtTask.ItemClassId, errorType, JtTask.ErrorCause, JtTask.ItemClassFunction);
         if (!result.Canceled)
         {
            var cause = result.Item;
            Cause = cause;
            JtTask.FailingComponent = cause?.FailingComponent;
            _failingComponentField.Value = cause?.FailingComponent;
            JtTask.ItemClassFunction = cause?.FunctionId;
            // Same rule as for symptoms: the function description is refreshed only for a cause in
            // the task's current class that has a function.
            if ((cause?.ItemClassId != null) && (JtTask?.ItemClassId == cause.ItemClassId) && (cause?.FunctionId != null))
            {
               ItemClassFunctionRow icFuncRow = await _dataHandler.GetItemClassFunctionAsync(cause.ItemClassId, cause.FunctionId);
               ItemClassFunction = icFuncRow;
               FunctionDescription = ItemClassFunction?.FunctionDesc;
               _itemClassFunctionField.Value = ItemClassFunction?.FunctionDesc;
            }
            else if ((cause == null) && (JtTask?.ErrorSymptom == null) && (JtTask?.ErrorType == null))
            {
               FunctionDescription = null;
               _itemClassFunctionField.Value = null;
            }

            if (cause != null)
            {
               await UpdateFaultTypeSummary(JtTask, cause?.ErrType, cause?.ItemClassId);
               JtTask.ErrorType = cause?.ErrType;
            }
            else if ((cause == null) && (JtTask?.ErrorSymptom == null))
            {
               // A cleared cause removes the fault type only when no symptom remains to supply
               // one.
               FaultType = null;
               JtTask.ErrorType = null;
            }
            JtTask.ErrorCauseLong = cause?.CauseDescription;
            JtTask.ErrorCause = cause?.ErrCause;
            _errCauseField.Value = cause?.ErrCause;
         }
      }

      /// <summary>
      /// Starts from _editableForm, then forces read-only when there is no work task, it is on
      /// hold, or it is not to-plan and its execution state is Completed, Incompleted or Cancelled.
      /// A null state is read as the enum default.
      /// </summary>
      private void UpdateFormEditState()
      {
         Form.EditState = _editableForm ? FieldEditState.Update : FieldEditState.ReadOnly;

         if ((_wt == null) ||
             _wt.IsOnHold ||
             (!_wt.IsToPlan &&
              _wt.JtExecutionInstance.Objstate.GetValueOrDefault().IsIn(JtExecutionInstanceStates.Completed, JtExecutionInstanceStates.Incompleted, JtExecutionInstanceStates.Cancelled)))
         {
            Form.EditState = FieldEditState.ReadOnly;
         }
      }

      private void UpdateFieldStates()
      {
         // The details button needs a loaded actual object and the Objects feature; site access is
         // checked only when it is clicked.
         _cmdActualObjDetails.IsVisible = ActualObject != null && _permissions.CanUseAppFeature(AppFeatureType.Objects);

         // The object lookup stays editable only when the connection targets "EquipmentObject" or
         // has no target yet.
         if ((JtTask?.ActualObjConnLuName == "EquipmentObject") || (JtTask?.ActualObjConnLuName == null))
         {
            _actualObjLookupField.IsReadOnly = false;
         }
         else
         {
            _actualObjLookupField.IsReadOnly = true;
         }
      }

      /// <summary>
      /// Checks site access at click time and navigates to the object by its contract and MchCode
      /// only if the object, the feature and the access are all present.
      /// </summary>
      private async Task OnViewActualObjDetailsCommandAsync()
      {
         _hasAccessToContract = await _dataHandler.UserHasAccessToObjectSiteAsync(JtTask.ActualObjectSite);

         if ((ActualObject != null) && _permissions.CanUseAppFeature(AppFeatureType.Objects) && _hasAccessToContract)
         {
            _appNavigationService.NavigateToObjectDetail(ObjectNavParam.FromObject(ActualObject.Contract, ActualObject.MchCode));
         }
      }

      /// <summary>
      /// Same checks as the actual object command, using the reported object's site.
      /// </summary>
      private async Task OnViewReportedObjDetailsCommandAsync()
      {
         _hasAccessToContract = await _dataHandler.UserHasAccessToObjectSiteAsync(JtTask.ReportedObjectSite);

         if ((ReportedObject != null) && _permissions.CanUseAppFeature(AppFeatureType.Objects) && _hasAccessToContract)
         {
            _appNavigationService.NavigateToObjectDetail(ObjectNavParam.FromObject(ReportedObject.Contract, ReportedObject.MchCode));
         }
      }

      /// <summary>
      /// Only changes whose source is Source set the flag; changes raised from other sources leave
      /// it as it is.
      /// </summary>
      private void ActualObjConnRowkey_ValueChanged(object sender, WelriVio.UI.Observables.ValueChangedEventArgs e)
      {
         if (e.Source == WelriVio.UI.Observables.ValueChangedSource.Source)
         {
            _actualObjConnRowkeyValueChanged = true;
         }
      }

      /// <summary>
      /// Lets the user pick a new actual object. Site access is checked first, and a null task or
      /// denied access stops before the picker opens.
      /// </summary>
      private async Task ActualMchCodeLookupAsync()
      {
         bool hasAccess = await _dataHandler.UserHasAccessToObjectSiteAsync(JtTask?.ActualObjectSite);

         _hasAccessToContract = hasAccess;

         if ((JtTask == null) || !_hasAccessToContract)
            return;

         LookupResult<Tuple<EquipmentObjectRow, string, ItemClassSource>> result = await _lookupService.LookupObjectMchCodeNewWorkOrder(ActualObject?.Contract, ActualObject?.MchCode,
                                                                                           JtTask.CustomerNo, null, _userInfo, false);
         // A known object replaces ActualObject and writes its row key. An unknown entry writes
         // only the raw UnknownItem value, so ActualObject keeps its earlier row. Cancel changes
         // nothing.
         if (!result.Canceled && !result.IsUnknown)
         {
            var equipObj = result.Item.Item1;

            // The picked object replaces any existing actual object, so its summary and site
            // follow the new row.
            ActualObject = equipObj;

            _actualObjConnRowkeyField.Value = equipObj.ObjectRowKey;
         }
         else if (!result.Canceled && result.IsUnknown)
         {
            _actualObjConnRowkeyField.Value = result.UnknownItem;
         }
      }

      /// <summary>
      /// Resets to the empty state through the same path a failed load uses.
      /// </summary>
      public override void Clear()
      {
         InitializeData(null, null, null, null, null, null, null);
      }

      /// <summary>
      /// Loads a task without its work task. _wt stays null and _editableForm is false, so the form
      /// is read-only and the lookups do nothing.
      /// </summary>
      public override async Task LoadTaskAsync(long mobileWorkOrderSeq, long taskSeq)
      {
         _wt = null;
         TaskObject taskObj = await _dataHandler.GetTaskObjectAsync(mobileWorkOrderSeq, taskSeq);
         if (taskObj == null)
         {
            InitializeData(null, null, null, null, null, null, null);
         }
         else
         {
            _editableForm = false;

            var jtTask = taskObj?.TaskData?.JtTask;
            // The selectable data only drives the required flags in UpdateWorkflowMandatoryFields.
            EiSelectableData selectableData = await _dataHandler.GetFaultAnalysisDataAsync(jtTask?.ItemClassId, jtTask?.ErrorSymptom, jtTask?.ErrorType);

            ItemClassRow itemClassRow = await _dataHandler.GetItemClassAsync(jtTask?.ItemClassId);
            ItemClassFunctionRow itemClassFunction = await _dataHandler.GetItemClassFunctionAsync(jtTask?.ItemClassId, jtTask?.ItemClassFunction);
            FaultTypeRow faultType = await _dataHandler.GetFaultType(jtTask?.ItemClassId, jtTask?.ErrorType, jtTask?.ItemClassFunction);
            CauseRow causes = await _dataHandler.GetCauseDetailAsync(jtTask?.ItemClassId, jtTask?.ErrorCause, jtTask?.ErrorType, jtTask?.ItemClassFunction, jtTask?.FailingComponent);
            SymptomRow symptomRow = await _dataHandler.GetErrSymptomAsync(jtTask?.ItemClassId, jtTask?.ErrorType, jtTask?.ErrorSymptom, jtTask?.ItemClassFunction);

            InitializeData(taskObj, selectableData, causes, itemClassRow, itemClassFunction, faultType, symptomRow);
         }
      }

      /// <summary>
      /// An explicit isFormEditable overrides the workflow's edit permission check.
      /// </summary>
      public override async Task LoadExecutionInstanceAsync(long mobileWorkOrderSeq, bool? isFormEditable = null)
      {
         TaskObject taskObj = await _dataHandler.GetExecutionInstanceObjectAsync(mobileWorkOrderSeq);
         _wt = taskObj?.WorkTask;

         if (taskObj == null)
         {
            InitializeData(null, null, null, null, null, null, null);
         }
         else
         {
            var workTask = taskObj.WorkTask;
            _editableForm = isFormEditable ?? await _dataHandler.IsActionAllowedByWorkflow(workTask, "EDIT_WORK_ASSIGNMENT");

            _workflowStepMandatory = await _dataHandler.IsWorkflowActionMandatory(workTask, "REPORT_IN_WORK_ORDER");

            JtTaskRow jtTask = workTask?.JtTask;

            var hasAccess = await _dataHandler.UserHasAccessToObjectSiteAsync(jtTask.ActualObjectSite);

            _hasAccessToContract = hasAccess;

            // Without access to the actual object's site, the key is blanked on the loaded row
            // before InitializeData hooks it.
            if (!_hasAccessToContract)
               taskObj.WorkTask.JtTask.ActualObjConnRowkey = null;

            EiSelectableData selectableData = await _dataHandler.GetFaultAnalysisDataAsync(jtTask?.ItemClassId, jtTask?.ErrorSymptom, jtTask?.ErrorType);

            ItemClassRow itemClassRow = await _dataHandler.GetItemClassAsync(jtTask?.ItemClassId);
            ItemClassFunctionRow itemClassFunction = await _dataHandler.GetItemClassFunctionAsync(jtTask?.ItemClassId, jtTask?.ItemClassFunction);
            FaultTypeRow faultType = await _dataHandler.GetFaultType(jtTask?.ItemClassId, jtTask?.ErrorType, jtTask?.ItemClassFunction);
            CauseRow causes = await _dataHandler.GetCauseDetailAsync(jtTask?.ItemClassId, jtTask?.ErrorCause, jtTask?.ErrorType, jtTask?.ItemClassFunction, jtTask?.FailingComponent);
            SymptomRow symptomRow = await _dataHandler.GetErrSymptomAsync(jtTask?.ItemClassId, jtTask?.ErrorType, jtTask?.ErrorSymptom, jtTask?.ItemClassFunction);

            InitializeData(taskObj, selectableData, causes, itemClassRow, itemClassFunction, faultType, symptomRow);
         }
      }

      /// <summary>
      /// Order matters: unhook the old row, drop pending changes and validation, assign the new
      /// rows, recompute states, and only then attach and hook the new row. That way the
      /// assignments themselves never set HasChanges.
      /// </summary>
      private void InitializeData(TaskObject taskObject, EiSelectableData selectableData, CauseRow causeRow, ItemClassRow itemClassRow, 
                                  ItemClassFunctionRow itemClassFunctionRow, FaultTypeRow faultType, SymptomRow symptomRow)
      {
         //unhook from row
         if (JtTask != null)
         {
            JtTask.PropertyChanged -= JtTask_PropertyChanged;
         }

         _updateHandler.ForgetChanges();
         Form.ClearValidation();
         HasChanges = false;
         _actualObjConnRowkeyValueChanged = false;
         // The task data's row is preferred; the work task's row is used only when there is no
         // task data.
         JtTask = taskObject?.TaskData != null ? taskObject?.TaskData.JtTask : taskObject?.WorkTask?.JtTask;
         ActualObject = taskObject?.ActualObject;
         ReportedObject = taskObject?.ReportedObject;
         CanChangeObject = taskObject != null ? taskObject.CanChangeObject : false;
         ItemClass = itemClassRow;
         FaultType = faultType;
         Cause = causeRow;
         ItemClassFunction = itemClassFunctionRow;
         Symptom = symptomRow;
         // The failing component display comes from the loaded cause row, not from the task
         // column.
         _failingComponentField.Value = causeRow?.FailingComponent;
         FunctionDescription = itemClassFunctionRow?.FunctionDesc;

         // Required flags, edit state and field states are recomputed after every row is assigned,
         // because they read those rows.
         UpdateWorkflowMandatoryFields(selectableData);
         UpdateFormEditState();
         UpdateFieldStates();

         if (JtTask != null)
         {
            _updateHandler.Attach(JtTask);
            JtTask.PropertyChanged += JtTask_PropertyChanged;
         }
      }

      /// <summary>
      /// Any column change on the bound row marks the form as changed.
      /// </summary>
      private void JtTask_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
      {
         HasChanges = true;
      }

      /// <summary>
      /// Does nothing without a row. Otherwise it may ask for confirmation, submits the tracked
      /// changes, and reloads so InitializeData resets all flags.
      /// </summary>
      protected override async Task OnSaveChangesAsync()
      {
         if (JtTask == null)
            return;

         // Confirmation is asked only when the task has a contract id and the user changed the
         // actual object key. Declining returns without saving and keeps the edits.
         if ((JtTask.ContractId != null) && _actualObjConnRowkeyValueChanged)
         {
            string msg = string.Format(Resources.ChangingObject, _actualObjConnRowkeyField.Name);

            bool yes = await _dialogService.Confirm(null, msg, Resources.Yes);

            if (!yes)
               return;
         }

         await _updateHandler.SubmitChangesAsync();
         await LoadExecutionInstanceAsync(_wt.MobileWorkOrder.MobileWorkOrderSeq);
      }

      /// <summary>
      /// Runs required-field checks first, then demands an actual object. If a work task is loaded
      /// and its active work order has HasConnectedCo with a key set, the object's MchCode must
      /// match the work order's.
      /// </summary>
      protected override bool OnValidate()
      {
         Form.ClearValidation();

         var valid = true;

         if (!Form.ValidateRequiredFields())
         {
            valid = false;
         }

         if (ActualObject == null)
         {
            // The error is set on both the lookup and its backing key field, and focus moves to
            // the lookup.
            Form.SetFieldInvalid(_actualObjLookupField, Resources.ObjectNotExist);
            Form.FocusOnField(_actualObjLookupField);
            Form.SetFieldInvalid(_actualObjConnRowkeyField, Resources.ObjectNotExist);
            valid = false;
         }
         else if (_wt != null && _wt.ActiveWorkOrder.HasConnectedCo == true && !string.IsNullOrEmpty(JtTask.ActualObjConnRowkey) && _wt.ActiveWorkOrder.MchCode != ActualObject.MchCode)
         {
            Form.SetFieldInvalid(_actualObjLookupField, Resources.YouCannotChangeTheObject);
            Form.FocusOnField(_actualObjLookupField);
            valid = false;
         }

         return valid;
      }

      /// <summary>
      /// Reloading rebuilds everything through InitializeData, which forgets the pending changes.
      /// </summary>
      protected override async Task OnCancelChangesAsync()
      {
         await LoadExecutionInstanceAsync(_wt.MobileWorkOrder.MobileWorkOrderSeq);
      }

      /// <summary>
      /// With a mandatory workflow step, class, type and cause are each required only if the
      /// selectable data has at least one entry with a non-null Value; null data makes none
      /// required. Without the step, none are required.
      /// </summary>
      private void UpdateWorkflowMandatoryFields(EiSelectableData selectableData)
      {
         if (_workflowStepMandatory)
         {
            _itemClassLookupField.IsRequired = selectableData?.ErrorClasses.Any(x => x.Value != null) ?? false;
            _taskErrorTypeLookupField.IsRequired = selectableData?.Types.Any(x => x.Value != null) ?? false;
            _errCauseLookupField.IsRequired = selectableData?.Causes.Any(x => x.Value != null) ?? false;
         }
         else
         {
            _itemClassLookupField.IsRequired = false;
            _taskErrorTypeLookupField.IsRequired = false;
            _errCauseLookupField.IsRequired = false;
         }
      }

      /// <summary>
      /// Delegates to the base class's validation, which reaches OnValidate.
      /// </summary>
      public async override Task<bool> ValidateForm()
      {
         return await ValidateAsync();
      }
   }
}
