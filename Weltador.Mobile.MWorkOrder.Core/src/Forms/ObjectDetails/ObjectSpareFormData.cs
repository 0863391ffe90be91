/*
 * Shows one equipment spare-part record as a read-only form. The constructor stores the data
 * handler and UI controller and then calls SetupForm. OnSetupForm uses the controller's builder to
 * create the form, add fields for the ObjectSpare row and lay them out. LoadData fetches a record
 * by contract and part number and assigns it to ObjectSpare, whose setter raises a
 * property-changed notification.
 */
using System;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Framework.UI;
using WelriVio.UI.Fields;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.ObjectDetails
{
    /// <summary>
    /// Form data for Object Spares Form 
    /// </summary>
    public class ObjectSpareFormData : WelriVio.UI.Forms.FormData
    {
        private const string FormName = "ObjectSpares";

        private EquipmentObjectSpareRow _objectSpare;
        public EquipmentObjectSpareRow ObjectSpare
        {
            get { return _objectSpare; }
            set
            {
                // The reference comparison skips both the assignment and the notification when the
                // same row is assigned again, so no redundant change event fires.
                if (_objectSpare != value)
                {
                    _objectSpare = value;
                    OnPropertyChanged(() => ObjectSpare);
                }
            }
        }

        private readonly IDataHandler _dataHandler;
        private readonly IUiController _uiController;

        public ObjectSpareFormData(IDataHandler dataHandler, IUiController uiController)
        {
            _dataHandler = dataHandler;
            _uiController = uiController;
            SetupForm();
        }

        /// <summary>
        /// Called when the form is being set up.
        /// </summary>
        protected override WelriVio.UI.Forms.Form OnSetupForm()
        {
            var builder = _uiController.CreateFormBuilder<ObjectSpareFormData>(this, FormName);
            // The whole form is marked read-only, so the spare row's fields are displayed but
            // cannot be edited.
            builder.Form.EditState = FieldEditState.ReadOnly;

            builder.AddRowFields(x => x.ObjectSpare);
            // Each inner array is one layout row holding a single field, so the fields stack
            // vertically in the listed order.
            builder.SetLayout(new[]
            {
                new[] { builder.Path(x => x.ObjectSpare.SpareContract) },
                new[] { builder.Path(x => x.ObjectSpare.SpareId) },
                new[] { builder.Path(x => x.ObjectSpare.PartDescription) },
                new[] { builder.Path(x => x.ObjectSpare.Qty) },
                new[] { builder.Path(x => x.ObjectSpare.ConditionCode) },
                new[] { builder.Path(x => x.ObjectSpare.ConditionCodeDesc) },
                new[] { builder.Path(x => x.ObjectSpare.PartOwnership) },
                new[] { builder.Path(x => x.ObjectSpare.Owner) },
                new[] { builder.Path(x => x.ObjectSpare.OwnerName) },
                new[] { builder.Path(x => x.ObjectSpare.DrawingNo) },
                new[] { builder.Path(x => x.ObjectSpare.DrawingPos) },
                new[] { builder.Path(x => x.ObjectSpare.InventoryFlag) },
                new[] { builder.Path(x => x.ObjectSpare.Note) },
                new[] { builder.Path(x => x.ObjectSpare.DimQuality) },
                new[] { builder.Path(x => x.ObjectSpare.TypeDesignation) }
            });

            return builder.Form;
        }

        public async Task LoadData(string contract, string partNo)
        {
            // The awaited row goes through the ObjectSpare setter, which raises the change
            // notification only when it differs from the current row.
            ObjectSpare = await _dataHandler.GetObjectSparePartAsync(contract, partNo);
        }
    }
}
