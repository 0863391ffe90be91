/*
 * Shows one numeric technical-specification row: its value, unit, limits and info, of which only
 * the value can be edited. LoadDataAsync fetches the row, and InitializeData swaps it in,
 * registers it with the update handler and subscribes to its property changes. Those changes set
 * HasChanges and publish TechnicalDataAttributeChangedEvent. Save submits the tracked changes and
 * Cancel discards them; both then reload the row with the same spec number and attribute.
 */
using System;
using System.Threading.Tasks;
using Prism.Events;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Events.Events;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.ObjectDetails
{
    public class TechnicalNumericFormData : FormData
    {
        private const string FormName = "TechnicalDataNumeric";
        private string _description = string.Empty;
        private TechnicalSpecNumericRow _techSpec;
        private readonly IDataHandler _dataHandler;
        private readonly IUiController _uiController;
        private readonly IUpdateHandler _updateHandler;
        private readonly IEventAggregator _eventAggregator;
        private Field _descriptionField;
        private Field _unitsField;
        private Field _valueField;

        /// <summary>
        /// Replace this only through InitializeData, which keeps update tracking and the
        /// PropertyChanged subscription paired with the current row.
        /// </summary>
        public TechnicalSpecNumericRow TechSpec
        {
            get { return _techSpec; }
            set { SetProperty(ref _techSpec, value, "TechSpec"); }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    SetProperty(ref _description, value, "Description");
                }
            }
        }

        public TechnicalNumericFormData(IEventAggregator eventAggregator, IDataHandler dataHandler, IUpdateHandler updateHandler, IUiController uiController)
        {
            _dataHandler = dataHandler;
            _uiController = uiController;
            _updateHandler = updateHandler;
            _eventAggregator = eventAggregator;

            SetupForm();
        }

        protected override Form OnSetupForm()
        {
            var builder = _uiController.CreateFormBuilder<TechnicalNumericFormData>(this, FormName);

            builder.AddField(x => x.Description);
            // Adds the row's own fields, so the TechSpec paths below resolve to fields.
            builder.AddRowFields(x => x.TechSpec, true);

            _descriptionField = builder.GetField(builder.Path((TechnicalNumericFormData x) => x.Description));
            _descriptionField.IsReadOnly = true;

            _unitsField = builder.GetField(builder.Path((TechnicalNumericFormData x) => x.TechSpec.TechnicalUnit));
            _unitsField.IsReadOnly = true;

            _valueField = builder.GetField(builder.Path((TechnicalNumericFormData x) => x.TechSpec.ValueNo));
            // ValueNo follows the form edit state, which LoadDataAsync sets.
            builder.SetFieldEditability(builder.Path((TechnicalNumericFormData x) => x.TechSpec.ValueNo), FieldEditability.InsertingOrUpdating);
            // Limits and info are display-only; Never keeps them locked even after the form
            // switches to Update.
            builder.SetFieldEditability(builder.Path((TechnicalNumericFormData x) => x.TechSpec.LowerLimit), FieldEditability.Never);
            builder.SetFieldEditability(builder.Path((TechnicalNumericFormData x) => x.TechSpec.UpperLimit), FieldEditability.Never);

            builder.SetFieldEditability(builder.Path((TechnicalNumericFormData x) => x.TechSpec.Info), FieldEditability.Never);

            builder.SetLayout(new[]
                {
                    new[] { builder.Path((TechnicalNumericFormData x) => x.Description) },
                    new[] { builder.Path((TechnicalNumericFormData x) => x.TechSpec.ValueNo) },
                    new[] { builder.Path((TechnicalNumericFormData x) => x.TechSpec.TechnicalUnit) },
                    new[] { builder.Path((TechnicalNumericFormData x) => x.TechSpec.LowerLimit) },
                    new[] { builder.Path((TechnicalNumericFormData x) => x.TechSpec.UpperLimit) },
                    new[] { builder.Path((TechnicalNumericFormData x) => x.TechSpec.Info) }
                });

            // Stays read-only until LoadDataAsync is called with approved set to true.
            builder.Form.EditState = FieldEditState.ReadOnly;

            return builder.Form;
        }

        /// <summary>
        /// Approved is not passed on, so the current edit state is kept across reloads.
        /// </summary>
        public async Task ReloadAsync()
        {
            if (TechSpec == null)
            {
                Clear();
                return;
            }
            
            await LoadDataAsync(this.TechSpec.TechnicalSpecNo, this.TechSpec.Attribute);
        }

        /// <summary>
        /// Synchronous, because InitializeData here fetches nothing.
        /// </summary>
        public void Clear()
        {
            InitializeData(null);
        }

        /// <summary>
        /// Example: LoadDataAsync(12, "LENGTH", true) fetches that row, binds it, then sets Update.
        /// ValueNo is editable while inserting or updating, so it can then be changed.
        /// </summary>
        public async Task LoadDataAsync(double specNo, string attribute, bool approved = false)
        {
            InitializeData(await _dataHandler.GetTechnicalDataNumericAsync(specNo, attribute));

            if (approved)
            {
                Form.EditState = FieldEditState.Update;
            }
        }

        /// <summary>
        /// The old row is unsubscribed first, so its changes stop marking this form. Tracked
        /// changes, validation messages and HasChanges are then dropped before the new row is
        /// bound. With null, the form is left empty and untracked.
        /// </summary>
        private void InitializeData(TechnicalSpecNumericRow techSpec)
        {
            if (TechSpec != null)
            {
                TechSpec.PropertyChanged -= Data_PropertyChanged;
            }

            _updateHandler.ForgetChanges();
            Form.ClearValidation();
            HasChanges = false;
            TechSpec = techSpec;

            if (TechSpec != null)
            {
                _updateHandler.Attach(TechSpec);
                TechSpec.PropertyChanged += Data_PropertyChanged;
            }
        }

        /// <summary>
        /// Runs for each property change on the current row, so every ValueNo edit sets HasChanges
        /// and publishes the event again.
        /// </summary>
        private void Data_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Keep track of form changes to enable Save and Cancel
            HasChanges = true;

            TechnicalDataAttributeChangedEvent techAttributeChangedEvent = _eventAggregator.GetEvent<TechnicalDataAttributeChangedEvent>();
            techAttributeChangedEvent.Publish(new TechnicalDataAttributeChangedEventArgs());
        }

        /// <summary>
        /// ValueNo is nullable and is checked separately from the required-field pass. An empty
        /// value fails validation, puts a message on the value field and moves focus there.
        /// </summary>
        protected override bool OnValidate()
        {
            Form.ClearValidation();
            bool valid = true;

            if (!Form.ValidateRequiredFields(false))
            {
                valid = false;
            }

            if (!TechSpec.ValueNo.HasValue)
            {
                Form.SetFieldInvalid(_valueField, String.Format(Resources.FieldIsRequired, _valueField.Name));
                Form.FocusOnField(_valueField);
                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Reloading after submit refreshes the stored values and clears HasChanges and tracking.
        /// </summary>
        protected override async Task OnSaveChangesAsync()
        {
            await _updateHandler.SubmitChangesAsync();

            await ReloadAsync();
        }

        protected override async Task OnCancelChangesAsync()
        {
            await ReloadAsync();
        }
    }
}
