/*
 * Shows one outgoing transport task line and lets the user enter a quantity to move out, then
 * executes that move. LoadOutgoingTransportTaskAsync fetches the line and its inventory part.
 * InitializeOutgoingTransportTask then drops pending changes, binds the row and recomputes edit
 * state and field visibility. Later edits to the quantity or the row set State to Editing and
 * HasChanges to true. Executing or saving checks the quantity against the row's quantity, passes
 * it to the stock-move handler and clears the form; cancelling reloads the same line. The
 * constructor runs SetupForm before any load, because the state updates use the field references
 * captured there.
 */
using System;
using System.Threading.Tasks;
using System.Linq.Expressions;
using Weltador.Mobile.MWorkOrder.Data;
using Properties = Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Localisation;
using Weltador.Mobile.MWorkOrder.Core.Utility;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Observables;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.InventoryDetails
{
   public class OutgoingStockDetailFormData : FormData
   {
      #region Fields

      private const string OutgoingStockFormName = "OutgoingStockDetail";
      private const string OutgoingQuantityFieldName = "OutgoingQuantityField";

      private string _formTitleText = Properties.Resources.OutgoingStockDetails;

      private EditingControlState _state;
      private OutgoingTransportTaskLineRow _outgoingStock;
      private double? _outgoingQuantity;
      private bool _isExecuteEnabled;

      private readonly IDataHandler _data;
      private readonly IUpdateHandler _updateHandler;
      private readonly IUiController _uiController;
      private readonly IStockMoveHandler _stockmoveHandler;

      private Field _lotBatchNoField;
      private Field _serialNoField;
      private DoubleField _outgoingStockQuantityField;

      /// <summary>
      /// Set by LoadOutgoingTransportTask when the row's serial number is neither empty nor "*"; it
      /// only drives the serial number field's visibility.
      /// </summary>
      private bool _isSerialData;

      #endregion

      #region Properties

      public string FormTitleText
      {
         get { return _formTitleText; }
         set
         {
            if(_formTitleText != value)
            {
               _formTitleText = value;
               OnPropertyChanged(() => FormTitleText);
            }
         }
      }

      public EditingControlState State
      {
         get { return _state; }
         set
         {
            if(_state != value)
            {
               _state = value;
               OnPropertyChanged(() => State);
            }
         }
      }

      public OutgoingTransportTaskLineRow OutgoingStock
      {
         get { return _outgoingStock; }
         private set
         {
            if(_outgoingStock != value)
            {
               _outgoingStock = value;
               OnPropertyChanged(() => OutgoingStock);
            }
         }
      }

      public double? OutgoingQuantity
      {
         get { return _outgoingQuantity; }
         set
         {
            if(_outgoingQuantity != value)
            {
               _outgoingQuantity = value;
               OnPropertyChanged(() => OutgoingQuantity);
               // Execute is enabled for any value, including zero or negative ones; ValidateLocal
               // rejects those when the command runs.
               IsExecuteEnabled = _outgoingQuantity.HasValue;
            }
         }
      }

      public bool IsExecuteEnabled
      {
         get { return _isExecuteEnabled; }
         set
         {
            if(_isExecuteEnabled != value)
            {
               _isExecuteEnabled = value;
               OnPropertyChanged(() => IsExecuteEnabled);
            }
         }
      }
      /// <summary>
      /// Only LoadOutgoingTransportTaskAsync assigns this, so a direct LoadOutgoingTransportTask
      /// call keeps the previous part.
      /// </summary>
      private InventoryPartRow InventoryPart { get; set; }
      public Command ExecuteCurrentStockCommand { get; private set; }

      #endregion

      #region Constructors

      public OutgoingStockDetailFormData(IDataHandler data, IUpdateHandler updateHandler, IUiController uiController, IStockMoveHandler stockmoveHandler)
      {
         _data = data;
         _updateHandler = updateHandler;
         _uiController = uiController;
         _stockmoveHandler = stockmoveHandler;

         ExecuteCurrentStockCommand = Command.FromAsyncMethod(ExecuteStockCommand);

         // SetupForm fills the field references. The form then starts read-only until a row that
         // is not new is loaded.
         SetupForm();

         Form.EditState = FieldEditState.ReadOnly;
      }

      #endregion

      #region FormData Implementation

      protected override Form OnSetupForm()
      {
         var builder = _uiController.CreateFormBuilder<OutgoingStockDetailFormData>(this, OutgoingStockFormName);

         builder.AddRowFields(x => x.OutgoingStock);
         builder.AddField(x => x.OutgoingQuantity);

         _lotBatchNoField = builder.GetField(builder.Path(x => x.OutgoingStock.LotBatchNo));
         _serialNoField = builder.GetField(builder.Path(x => x.OutgoingStock.SerialNo));

         // The cast relies on OutgoingQuantity being a double?, which makes the builder create a
         // DoubleField for it.
         _outgoingStockQuantityField = (DoubleField)builder.GetField(builder.Path(x => x.OutgoingQuantity));
         _outgoingStockQuantityField.Name = Properties.Resources.Quantity;
         _outgoingStockQuantityField.IsReadOnly = false;
         _outgoingStockQuantityField.IsRequired = true;

         // Quantity changes go through OutgoingQuantity_ValueChanged, which can mark the form as
         // changed.
         builder.AddValueChangeListener(builder.Path(x => x.OutgoingQuantity), OutgoingQuantity_ValueChanged);

         builder.SetLayout(new[]
                          {
                            new[] { builder.Path(x => x.OutgoingStock.PartNo) },
                            new[] { builder.Path(x => x.OutgoingStock.Description) },
                            new[] { builder.Path(x => x.OutgoingStock.FromLocationNo) },
                            new[] { builder.Path(x => x.OutgoingStock.ToLocationNo) },
                            new[] { _outgoingStockQuantityField.Id },
                            new[] { _lotBatchNoField.Id },
                            new[] { _serialNoField.Id }
                          });

         return builder.Form;
      }

      private void OutgoingQuantity_ValueChanged(object sender, ValueChangedEventArgs e)
      {
         // Only changes reported with the Observer source call DataHasChanged; every other source
         // is ignored.
         if(e.Source == ValueChangedSource.Observer)
         {
            DataHasChanged();
         }
      }

      #endregion

      #region Private methods and overrides

      private void UpdateFormEditState()
      {
         // A null row counts as new, so an empty form is in the Adding state and read-only; an
         // existing row gets Viewing with Update edit state.
         bool isNew = (OutgoingStock == null) || OutgoingStock.IsNew();
         State = isNew ? EditingControlState.Adding : EditingControlState.Viewing;

         if(isNew)
            Form.EditState = FieldEditState.ReadOnly;
         else
            Form.EditState = FieldEditState.Update;
      }

      private void UpdateFieldStates()
      {
         // The lot/batch field is hidden when the value is null, empty or "*".
         _lotBatchNoField.IsVisible = !(OutgoingStock?.LotBatchNo == "*") && !String.IsNullOrEmpty(OutgoingStock?.LotBatchNo );
         _outgoingStockQuantityField.IsVisible = true ;
         _serialNoField.IsVisible = _isSerialData;
         ExecuteCurrentStockCommand.IsEnabled = _outgoingQuantity.HasValue;
         // && binds tighter than ||, so the field is read-only when neither a part nor a part
         // number is known, or when the part is serial tracked (SerialTracking or
         // EngSerialTracking close to 1). Example: InventoryPart null and PartNo "P1" gives false
         // on both sides, so the field is editable.
         var isReserveQtyFieldReadonly = InventoryPart == null && string.IsNullOrEmpty(OutgoingStock?.PartNo) ||
                                         InventoryPart != null && ((InventoryPart.SerialTracking.HasValueCloseToNumber(1) || InventoryPart.EngSerialTracking.HasValueCloseToNumber(1)));
         
         _outgoingStockQuantityField.IsReadOnly = isReserveQtyFieldReadonly;
         
         // This overrides the visibility set above. It reads the edit state that
         // UpdateFormEditState has just set.
         if(Form.EditState == FieldEditState.ReadOnly)
         {
            _outgoingStockQuantityField.IsVisible = false;
         }
      }

      public async Task LoadOutgoingTransportTaskAsync(long lineNo, long transportTaskId)
      {
         // The task is fetched first because its FromContract and PartNo are the keys for the
         // inventory part lookup.
         var task = await _data.GetOutgoingTransportTaskAsync(lineNo, transportTaskId);
         InventoryPart = await _data.GetInventoryPartAsync(task.FromContract, task.PartNo);
         LoadOutgoingTransportTask(task);
      }

      public void LoadOutgoingTransportTask(OutgoingTransportTaskLineRow inventory)
      {
         if(inventory == null)
         {
            _isSerialData = false;
            InitializeOutgoingTransportTask(null);
            return;
         }

         var serialNo = inventory?.SerialNo;
         // "*" is treated the same as having no serial number.
         _isSerialData = !(serialNo == "*") && !String.IsNullOrEmpty(serialNo);
         InitializeOutgoingTransportTask(inventory);
      }

      private void InitializeOutgoingTransportTask(OutgoingTransportTaskLineRow outgoingStock)
      {
         // The handler is detached from the old row so its later changes no longer mark this form
         // as changed.
         if(OutgoingStock != null)
         {
            OutgoingStock.PropertyChanged -= IncomingStock_PropertyChanged;
         }

         // Pending changes, validation messages and HasChanges are reset so the new row starts
         // clean.
         _updateHandler.ForgetChanges();
         Form.ClearValidation();
         HasChanges = false;

         OutgoingStock = outgoingStock;

         if(OutgoingStock!= null)
         {
            // HandlingUnitId is forced to 0 before the row is attached and subscribed, so this
            // write does not mark the form as changed.
            OutgoingStock.HandlingUnitId = 0;
         }

         // Going through the property also updates IsExecuteEnabled.
         OutgoingQuantity = outgoingStock?.Quantity;

         // The edit state must be set first, because UpdateFieldStates reads Form.EditState.
         UpdateFormEditState();
         UpdateFieldStates();

         if(OutgoingStock != null)
         {
            _updateHandler.Attach(OutgoingStock);
            OutgoingStock.PropertyChanged += IncomingStock_PropertyChanged;
         }
      }

      private void IncomingStock_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
      {
         DataHasChanged();
      }

      private void DataHasChanged()
      {
         State = EditingControlState.Editing;
         HasChanges = true;
      }

      public async Task<bool> ExecuteStockCommand()
      {
         // Saving runs only if validation passes; otherwise the result is false and the handler is
         // not called.
         return ValidateLocal() && await SaveChangesLocalAsync();
      }

      private async Task<bool> SaveChangesLocalAsync()
      {
         bool saveResult = false;

         // Without a quantity or a row, no move is sent and the result stays false.
         if(OutgoingQuantity.HasValue && OutgoingStock != null)
         {
            var checkedDouble = OutgoingQuantity.GetValueOrDefault();
            saveResult = await _stockmoveHandler.UpdateOutgoingTaskStockQuantityViaExecuteAsync(OutgoingStock, checkedDouble);
         }
         // The form is cleared after every save attempt, whether it succeeded or not.
         LoadOutgoingTransportTask(null);
         return saveResult;
      }

      private bool ValidateLocal()
      {
         bool validationResult = true;

         Form.ClearValidation();
         // A failed required-field check doesn't stop here, so the quantity messages below can
         // also show.
         if(!Form.ValidateRequiredFields())
         {
            validationResult = false;
         }

         if(OutgoingQuantity.HasValue)
         {
            Double val = OutgoingQuantity.Value;
            // Example: the row quantity is 5. Entering 6 fails here, entering 0 fails the next
            // check, and 3 passes.
            if(val > OutgoingStock.Quantity.Value)
            {
               Form.SetFieldInvalid(_outgoingStockQuantityField, Properties.Resources.OutgoingQtyCannotBeGreaterThanAvailableQuantity);
               Form.FocusOnField(_outgoingStockQuantityField);
               validationResult = false;
            }
            else if(val <= 0)
            {
               // Validate new value from user
               Form.SetFieldInvalid(_outgoingStockQuantityField, Properties.Resources.ValueNeedsToBeGreaterThanZero);
               Form.FocusOnField(_outgoingStockQuantityField);
               validationResult = false;
            }
         }
         else
         {
            // A missing quantity always fails validation.
            validationResult = false;
         }

         return validationResult;
      }

      protected override Task OnSaveChangesAsync()
      {
         // Saving uses the same path as the execute command; the bool result is returned as a
         // plain Task.
         return ExecuteStockCommand();
      }

      protected override async Task OnCancelChangesAsync()
      {
         // The keys are read before Clear sets OutgoingStock to null, then used to reload the same
         // line.
         long transportTaskId = OutgoingStock.TransportTaskId;
         long lineNo = OutgoingStock.LineNo;

         Clear();

         await LoadOutgoingTransportTaskAsync(lineNo, transportTaskId);
      }
      #endregion

      public void Clear()
      {
         // Setting the quantity to null also disables Execute.
         OutgoingQuantity = null;
         OutgoingStock = null;
      }
   }
}
