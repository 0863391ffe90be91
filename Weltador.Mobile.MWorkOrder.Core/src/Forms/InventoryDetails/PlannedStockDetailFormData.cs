/*
 * Shows a planned incoming transport task line as a read-only form. Every row field is read-only,
 * and the serial number field is set to never be editable. LoadDataAsync fetches the row by
 * transport task id, line number and waivDevRejNo, then Initialize binds it and recomputes whether
 * the serial number field is visible. Clear binds null in the same way.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data;
using Properties = Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Localisation;
using WelriVio.Framework.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.InventoryDetails
{
   public class PlannedStockDetailFormData : FormData
   {
      #region Private fields

      private const string FormName = "PlannedIncommingStockDetail";
      private const string SerialNoFieldId = "SerialNoFieldId";
      
      private string _formTitleText = Properties.Resources.PlannedIncommingStock;
      private PlannedIncomingTransportTaskLineRow _plannedIncomingTransportTaskLine;

      private readonly IDataHandler _dataHandler;
      private readonly IUiController _uiController;
      /// <summary>
      /// Kept from OnSetupForm so UpdateFieldStates can toggle its visibility.
      /// </summary>
      private Field _serialNoField;
      #endregion

      #region Public Properties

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

      public PlannedIncomingTransportTaskLineRow PlannedIncomingTransportTaskLine
      {
         get { return _plannedIncomingTransportTaskLine; }
         set
         {
            if(_plannedIncomingTransportTaskLine != value)
            {
               _plannedIncomingTransportTaskLine = value;
               OnPropertyChanged(() => PlannedIncomingTransportTaskLine);
            }
         }
      }
      #endregion

      #region Constructors

      public PlannedStockDetailFormData(IDataHandler dataHandler, IUiController uiController)
      {
         _dataHandler = dataHandler;
         _uiController = uiController;
         SetupForm();
      }
      #endregion

      #region FormData Implementation

      protected override Form OnSetupForm()
      {
         var builder = _uiController.CreateFormBuilder<PlannedStockDetailFormData>(this, FormName);

         // Every row property becomes a read-only field.
         builder.AddRowReadOnlyFields(x => x.PlannedIncomingTransportTaskLine);
         // The serial number is added separately to keep a reference to it; its Name is set to the
         // constant, and it is never editable.
         _serialNoField = builder.AddField(x => x.PlannedIncomingTransportTaskLine.SerialNo);
         _serialNoField.Name = SerialNoFieldId;
         _serialNoField.Editability = FieldEditability.Never;

         builder.SetLayout(new[]
                          {
                            new[] { builder.Path(x => x.PlannedIncomingTransportTaskLine.PartNo) },
                            new[] { builder.Path(x => x.PlannedIncomingTransportTaskLine.Description) },
                            new[] { builder.Path(x => x.PlannedIncomingTransportTaskLine.Description) },
                            new[] { builder.Path(x => x.PlannedIncomingTransportTaskLine.FromLocationNo) },
                            new[] { builder.Path(x => x.PlannedIncomingTransportTaskLine.ToLocationNo) },
                            new[] { builder.Path(x => x.PlannedIncomingTransportTaskLine.Quantity) },
                            new[] { builder.Path(x => x.PlannedIncomingTransportTaskLine.LotBatchNo) },
                            new[] { _serialNoField.Id }
                          }) ;
         // At setup no row is loaded yet, so the serial number field starts hidden.
         UpdateFieldStates();
         return builder.Form;
      }

      #endregion

      #region Private methods and overrides
      private void UpdateFieldStates()
      {
         var serialNo = PlannedIncomingTransportTaskLine?.SerialNo;
         // Hidden when the value is null, empty or "*"; a value such as "SN1" makes it visible.
         _serialNoField.IsVisible = !String.IsNullOrEmpty(serialNo) && serialNo != "*";
      }
      
      public async Task LoadDataAsync(long transportTaskId, long lineNo, string waivDevRejNo)
      {
         PlannedIncomingTransportTaskLineRow planrow = await _dataHandler.GetPlannedIncomingTransportTaskLineAsync(transportTaskId,
                                                                                                            lineNo,waivDevRejNo);
         // Both branches pass planrow along, so a missing row empties the form.
         if(planrow == null)
         {
            Initialize(null);
         }
         else
         {
            Initialize(planrow);
         }
      }

      private void Initialize(PlannedIncomingTransportTaskLineRow plannedIncomingTransportTaskLine)
      {
         // The setter raises a change only for a different reference, but visibility is recomputed
         // on every call.
         PlannedIncomingTransportTaskLine = plannedIncomingTransportTaskLine;
         UpdateFieldStates();
      }
      #endregion

      public void Clear()
      {
         // Clearing is the same as initializing with no row, which also hides the serial number
         // field.
         Initialize(null);
      }
   }
}
