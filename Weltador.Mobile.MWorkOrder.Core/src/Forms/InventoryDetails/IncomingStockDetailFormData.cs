/*
 * Receives one in-transit stock line. A load fills IncomingStock, sets the quantity to the full
 * amount in transit, and switches the form between read-only (no line) and update mode. Validation
 * keeps the entered quantity above zero and no larger than the quantity in transit. Saving passes
 * the line and quantity to the stock-move handler and then clears the form, and cancelling reloads
 * the same line.
 */
using System;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.InventoryDetails
{
   /// <summary>
   /// Screen for one stock line in transit. The technician enters the quantity received, it is
   /// checked against the quantity in transit, and the stock is received at the client.
   /// </summary>
   public class IncomingStockDetailFormData : FormData
   {
      #region Fields

      private const string IncomingStockFormName = "IncomingStockDetail";

      private EditingControlState _state;
      private InventoryInTransitRow _incomingStock;
      /// <summary>
      /// Kept apart from the row so the row's quantity in transit stays as loaded for the check in
      /// OnValidate.
      /// </summary>
      private double? _incomingQuantity;

      private readonly IDataHandler _data;
      private readonly IUiController _uiController;
      private readonly IStockMoveHandler _stockmoveHandler;

      private Field _lotBatchNoField;
      private Field _serialNoField;
      private DoubleField _incomingQuantityField;

      #endregion

      #region Properties

      /// <summary>
      /// Adding when no line is loaded and Viewing when one is; only LoadInventoryInTransit sets
      /// it.
      /// </summary>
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

      public InventoryInTransitRow IncomingStock
      {
         get { return _incomingStock; }
         private set
         {
            if(_incomingStock != value)
            {
               _incomingStock = value;
               OnPropertyChanged(() => IncomingStock);
            }
         }
      }

      public double? IncomingQuantity
      {
         get { return _incomingQuantity; }
         set
         {
            if(_incomingQuantity != value)
            {
               _incomingQuantity = value;
               OnPropertyChanged(() => IncomingQuantity);
               HasChanges = true;
            }
         }
      }

      #endregion

      #region Constructors

      public IncomingStockDetailFormData(IDataHandler data, IUiController uiController, IStockMoveHandler stockmoveHandler)
      {
         _data = data;
         _uiController = uiController;
         _stockmoveHandler = stockmoveHandler;

         SetupForm();
         // The form stays read-only until a line is loaded, since no IncomingStock exists yet.
         Form.EditState = FieldEditState.ReadOnly;
      }

      #endregion

      #region FormData Implementation

      protected override Form OnSetupForm()
      {
         var builder = _uiController.CreateFormBuilder<IncomingStockDetailFormData>(this, IncomingStockFormName);

         // Every column of the row is added as read-only, so only the quantity can be edited.
         builder.AddRowReadOnlyFields(x => x.IncomingStock);
         builder.AddField(x => x.IncomingQuantity);

         _lotBatchNoField = builder.GetField(builder.Path(x => x.IncomingStock.LotBatchNo));
         _serialNoField = builder.GetField(builder.Path(x => x.IncomingStock.SerialNo));

         // The cast expects the builder to make a DoubleField for the nullable double property;
         // any other field type throws here.
         _incomingQuantityField = (DoubleField)builder.GetField(builder.Path(x => x.IncomingQuantity));
         _incomingQuantityField.Name = Resources.Quantity;
         _incomingQuantityField.IsRequired = true;

         builder.SetLayout(new[]
                          {
                            new[] { builder.Path(x => x.IncomingStock.PartNo) },
                            new[] { builder.Path(x => x.IncomingStock.PartDescription) },
                            new[] { builder.Path(x => x.IncomingStock.Source) },
                            new[] { builder.Path(x => x.IncomingStock.LocationNo) },
                            new[] { builder.Path(x => x.IncomingStock.QtyInTransit) },
                            new[] { _incomingQuantityField.Id },
                            new[] { _lotBatchNoField.Id },
                            new[] { _serialNoField.Id }
                          });

         return builder.Form;
      }

      #endregion

      #region Loading

      public async Task LoadInventoryInTransitAsync(long activitySeq, string configurationId, string contract, string engChgLevel, string locationNo, string lotBatchNo, string partNo, string serialNo, string waivDevRejNo)
      {
         // The key columns pick the line; a null result loads the empty, read-only form.
         LoadInventoryInTransit(await _data.GetInventoryInTransitAsync(activitySeq, configurationId, contract, engChgLevel, locationNo, lotBatchNo, partNo, serialNo, waivDevRejNo));
      }

      public void LoadInventoryInTransit(InventoryInTransitRow incomingStock)
      {
         // Old validation marks are dropped before the new line shows.
         Form.ClearValidation();

         IncomingStock = incomingStock;
         // The quantity defaults to all that is in transit.
         IncomingQuantity = incomingStock?.QtyInTransit;
         // Clears the flag that the quantity setter just raised, so a freshly loaded line does not
         // count as changed.
         HasChanges = false;

         bool isNew = incomingStock == null;
         State = isNew ? EditingControlState.Adding : EditingControlState.Viewing;
         // With no line the form is read-only. With a line the form is in update mode, but the row
         // fields stay read-only and only the quantity can change.
         Form.EditState = isNew ? FieldEditState.ReadOnly : FieldEditState.Update;

         // A lot/batch or serial number of "*" counts as none, so the field is hidden.
         _lotBatchNoField.IsVisible = !String.IsNullOrEmpty(incomingStock?.LotBatchNo) && incomingStock.LotBatchNo != "*";
         _serialNoField.IsVisible = !String.IsNullOrEmpty(incomingStock?.SerialNo) && incomingStock.SerialNo != "*";
         _incomingQuantityField.IsVisible = !isNew;
      }

      public override void Clear()
      {
         // Clearing means loading no line: a read-only form, a hidden quantity field and no
         // changes.
         LoadInventoryInTransit(null);
      }

      #endregion

      #region Saving

      protected override bool OnValidate()
      {
         // No line, failing base checks (such as the required quantity) or no quantity all fail
         // without a message of their own here.
         if(IncomingStock == null || !base.OnValidate() || !IncomingQuantity.HasValue)
         {
            return false;
         }

         // A missing in-transit quantity counts as 0, so any positive entry then fails. Example:
         // with 5 in transit, 6 fails with the field name and 5 in the message, while 5 passes.
         if(IncomingQuantity.Value > IncomingStock.QtyInTransit.GetValueOrDefault())
         {
            Form.SetFieldInvalid(_incomingQuantityField, String.Format(Resources.CannotBeGreaterThan, _incomingQuantityField.Name, IncomingStock.QtyInTransit.GetValueOrDefault()));
            Form.FocusOnField(_incomingQuantityField);
            return false;
         }

         // Zero and negatives fail. This check comes after the upper bound, so with nothing in
         // transit a positive entry gets the greater-than message first.
         if(IncomingQuantity.Value <= 0)
         {
            Form.SetFieldInvalid(_incomingQuantityField, Resources.ValueNeedsToBeGreaterThanZero);
            Form.FocusOnField(_incomingQuantityField);
            return false;
         }

         return true;
      }

      protected override async Task OnSaveChangesAsync()
      {
         // Clear runs only after the handler finishes; if the handler throws, the line and
         // quantity stay on screen.
         await _stockmoveHandler.UpdateIncomingStockQuantityLevelInClientAsync(IncomingStock, IncomingQuantity);
         Clear();
      }

      protected override Task OnCancelChangesAsync()
      {
         // Reloading the same row resets the quantity to the full amount in transit and clears the
         // changed flag.
         LoadInventoryInTransit(IncomingStock);
         return Task.CompletedTask;
      }

      #endregion
   }
}
