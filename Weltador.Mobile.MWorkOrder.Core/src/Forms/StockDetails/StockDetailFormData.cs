/*
 * Builds a read-only form that shows an inventory part's details, its quantity, and its serial
 * tracking, lot/batch and condition code flags, then fills the form from a stock lookup. The
 * constructor calls SetupForm. LoadDataAsync fetches a Stock record and hands its parts to
 * Initialize, which sets the bound properties and then re-evaluates whether the quantity field is
 * shown. UpdateFieldStates reads _quantityField, which is assigned in OnSetupForm, so the form
 * must be set up before it runs. Numeric flags on the part row are turned into booleans by the
 * nested converter.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Framework.Metadata.Attributes;
using WelriVio.Framework.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Observables;
using Weltador.Mobile.MWorkOrder.Data.Models;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.StockDetails
{
   [Client]
   public class StockDetailFormData : FormData
   {
      #region Constants

      /// <summary>
      /// Passed to CreateFormBuilder as the form's name.
      /// </summary>
      private const string FormName = "StockDetail";

      private const string StockHeaderFieldId = "StockHeader";
      private const string InfoHeaderFieldId = "InfoHeader";
      private const string BelongsToHeaderFieldId = "BelongsToHeader";
      #endregion Constants

      private MobileMaterialLocationRow _mobileMaterialLocation;
      private InventoryPartRow _mobileSyncPart;
      /// <summary>
      /// Starts at 0, so the quantity field is hidden until data with a non-zero quantity is
      /// loaded.
      /// </summary>
      private double? _quantity = 0;
      private bool _serialTracking;

      private readonly IDataHandler _dataHandler;
      private readonly IUiController _uiController;

      private Field _lotBatchField;
      private Field _serialTrackField;
      private Field _conditionCodeField;
      /// <summary>
      /// Kept from setup so UpdateFieldStates can change its visibility after each load.
      /// </summary>
      private Field _quantityField;
      /// <summary>
      /// Holds the latest lookup result and is replaced on every LoadDataAsync call, including with
      /// null.
      /// </summary>
      private Stock _stockData;

      public MobileMaterialLocationRow MobileMaterialLocation
      {
         get { return _mobileMaterialLocation; }
         set
         {
            // Setting the same value again raises no PropertyChanged, so a reload with an
            // unchanged row does not notify the bound fields.
            if (_mobileMaterialLocation != value)
            {
               _mobileMaterialLocation = value;
               OnPropertyChanged(() => MobileMaterialLocation);
            }
         }
      }

      public InventoryPartRow MobileSyncPart
      {
         get { return _mobileSyncPart; }
         set
         {
            if (_mobileSyncPart != value)
            {
               _mobileSyncPart = value;
               OnPropertyChanged(() => MobileSyncPart);
            }
         }
      }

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

      /// <summary>
      /// Held on this object rather than on the part row, so it is added as its own field in
      /// OnSetupForm.
      /// </summary>
      public bool SerialTracking
      {
         get { return _serialTracking; }
         set
         {
            if (_serialTracking != value) 
            {
               _serialTracking = value;
               OnPropertyChanged(() => SerialTracking);
            }
         }
      }

      public StockDetailFormData(IDataHandler dataHandler, IUiController uiController)
      {
         _dataHandler = dataHandler;
         _uiController = uiController;
         SetupForm();
      }

      protected override Form OnSetupForm()
      {
         var builder = _uiController.CreateFormBuilder(this, FormName);

         // Lot/batch and condition code are numeric on the part row and are shown as booleans
         // through BooleanStateConverter.
         builder.OverrideFieldType(builder.Path(x => x.MobileSyncPart.LotBatchTracking), typeof(BoolField));
         builder.OverrideFieldType(builder.Path(x => x.SerialTracking), typeof(BoolField));
         builder.OverrideFieldType(builder.Path(x => x.MobileSyncPart.ConditionCodeUsage), typeof(BoolField));
         
         // Adds the part row's fields as read-only. The lot/batch and condition code fields are
         // fetched from these below rather than added a second time.
         builder.AddRowReadOnlyFields(x => x.MobileSyncPart);

         // Quantity is a form-level property rather than a part row member, so it gets its own
         // localised name and is never editable.
         _quantityField = builder.AddField(x => x.Quantity);
         _quantityField.Name = Localisation.Properties.Resources.Quantity;
         _quantityField.Editability = FieldEditability.Never;
         
         _lotBatchField = builder.GetField(builder.Path(x => x.MobileSyncPart.LotBatchTracking));
         _lotBatchField.IsRequired = true;
         _lotBatchField.Converter = new BooleanStateConverter();
                                  
         _serialTrackField = builder.AddField(x => x.SerialTracking);
         _serialTrackField.Name = Localisation.Properties.Resources.SerialTracking;
         _serialTrackField.IsRequired = true;
         _serialTrackField.IsReadOnly = true;
         
         _conditionCodeField = builder.GetField(builder.Path(x => x.MobileSyncPart.ConditionCodeUsage));
         _conditionCodeField.IsRequired = true;
         _conditionCodeField.Converter = new BooleanStateConverter();

         // Each inner array is one layout row, so these fields appear one per line in this order.
         builder.SetLayout(new[] {
            new[] { builder.Path(x => x.MobileSyncPart.PartNo) },
            new[] { builder.Path(x => x.MobileSyncPart.PartDesc) },
            new[] { _quantityField.Id },
            new[] { builder.Path(x => x.MobileSyncPart.UnitMeasure) },
            new[] { builder.Path(x => x.MobileSyncPart.LotBatchTracking) },
            new[] { builder.Path(x => x.SerialTracking) },
            new[] { builder.Path(x => x.MobileSyncPart.ConditionCodeUsage) }
         });
         // Run once here so the quantity field's visibility matches the starting value before any
         // data is loaded.
         UpdateFieldStates();
         return builder.Form;
      }

      /// <summary>
      /// Shows the quantity only when it is non-zero; null counts as 0 and is hidden.
      /// </summary>
      private void UpdateFieldStates() { _quantityField.IsVisible = Math.Abs(Quantity.GetValueOrDefault(0)) > float.Epsilon; }

      public async Task LoadDataAsync(string contract, string partNo)
      {
         // The handler may return null, which the branch below handles.
         _stockData = await _dataHandler.GetStockActionDetailsAsync(contract, partNo);
         if (_stockData != null)
         {
            // For example, a quantity of 3 shows the quantity field, while 0 or null hides it.
            Initialize(_stockData.MobileSyncPart, _stockData.MobileMaterialLocation, _stockData.Quantity, _stockData.SerialTracking);
         }
         else
         {
            // No stock found clears every value, which also hides the quantity field.
            Initialize(null, null, null, false);
         }
      }

      /// <summary>
      /// All four properties are set before UpdateFieldStates, so visibility is decided from the
      /// new Quantity and not the previous one.
      /// </summary>
      private void Initialize(InventoryPartRow part, MobileMaterialLocationRow location, double? quantity, bool serialTracking)
      {
         MobileSyncPart = part;
         MobileMaterialLocation = location;
         Quantity = quantity;
         SerialTracking = serialTracking;
         UpdateFieldStates();
      }

      class BooleanStateConverter : IBindValueConverter
      {
         /// <summary>
         /// Any non-zero number gives true; null or 0 gives false.
         /// </summary>
         public object Convert(object value, Type targetType, object parameter, string language)
         {
            // The value must be null or a boxed double, because unboxing any other numeric type to
            // double? throws.
            double? newValue = ((double?)value);
            // Example: 0 gives false and 1 gives true. float.Epsilon is the smallest positive
            // float, so almost any non-zero value counts as set.
            if (newValue != null && Math.Abs(newValue.Value) > float.Epsilon)
            {
               return true;
            }
            return false;
         }

         public object ConvertBack(object value, Type targetType, object parameter, string language)
         {
            // Only an explicit false maps to 0; null or any other value maps to 1.
            return (value as bool?) == false ? 0d : 1d;
         }
      }
   }
}
