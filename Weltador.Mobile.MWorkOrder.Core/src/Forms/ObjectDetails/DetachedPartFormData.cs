/*
 * Defines a detail form that shows the inventory part of a detached-part summary as read-only
 * fields. The constructor stores the services and then calls SetupForm. The OnSetupForm override
 * builds the form from a builder tied to this object, adding read-only fields for the
 * InventoryPart row. Load replaces the displayed summary through the DetachedPart property, which
 * raises a change notification.
 */
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Framework.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.ObjectDetails
{
    public class DetachedPartFormData : FormData
    {
        #region Fields

        private const string FormName = "DetachedPart";
        private DetachedPartSummary _detachedPartSummary;
        private readonly IDataHandler _dataHandler;
        private readonly IUiController _uiController;
        #endregion

        #region Properties
        public DetachedPartSummary DetachedPart
        {
            get { return _detachedPartSummary; }
            set
            {
                // This is an inequality check, not a value comparison, so assigning the current
                // summary again raises no property-changed notification.
                if (_detachedPartSummary != value)
                {
                    _detachedPartSummary = value;
                    OnPropertyChanged(() => DetachedPart);
                }
            }
        }
        #endregion

        #region Constructor
        public DetachedPartFormData(IDataHandler dataHandler, IUiController uiController)
        {
            // Both fields are assigned before SetupForm is called, so that setup code reaching
            // OnSetupForm finds the UI controller already set.
            _dataHandler = dataHandler;
            _uiController = uiController;
            SetupForm();
        }
        #endregion

        #region IFormData
        protected override global::WelriVio.UI.Forms.Form OnSetupForm()
        {
            // The builder is created for this instance under the fixed "DetachedPart" name, and
            // the field paths below start at this object's DetachedPart property.
            var formBuilder = _uiController.CreateFormBuilder<DetachedPartFormData>(this, FormName);
            formBuilder.Form.EditState = FieldEditState.Update;

            // Add fields

            formBuilder.AddRowReadOnlyFields<InventoryPartRow>(x => x.DetachedPart.InventoryPart, true, null);

            // Set the layout

            formBuilder.SetLayout(
                            new[]
                                {
                                    new[] { formBuilder.Path((DetachedPartFormData x) => x.DetachedPart.InventoryPart.PartNo) },
                                    new[] { formBuilder.Path((DetachedPartFormData x) => x.DetachedPart.InventoryPart.PartDesc) },
                                    new[] { formBuilder.Path((DetachedPartFormData x) => x.DetachedPart.InventoryPart.Contract) },
                                    new[] { formBuilder.Path((DetachedPartFormData x) => x.DetachedPart.InventoryPart.ItemClassId) },
                                    new[] { formBuilder.Path((DetachedPartFormData x) => x.DetachedPart.InventoryPart.Company) },
                                    new[] { formBuilder.Path((DetachedPartFormData x) => x.DetachedPart.InventoryPart.UnitMeasure) },
                                    new[] { formBuilder.Path((DetachedPartFormData x) => x.DetachedPart.InventoryPart.CatalogNo) },
                                    new[] { formBuilder.Path((DetachedPartFormData x) => x.DetachedPart.InventoryPart.CatalogMeas) }
                                })
                            ;

            // The builder's form is returned with a layout that gives each of the eight inventory
            // part fields its own row, in the listed order.
            return formBuilder.Form;
        }
        #endregion

        public void Load(DetachedPartSummary summary)
        {
            // Goes through the property setter rather than the field, so any bound view is
            // notified when a different summary is loaded.
            DetachedPart = summary;
        }
    }
}
