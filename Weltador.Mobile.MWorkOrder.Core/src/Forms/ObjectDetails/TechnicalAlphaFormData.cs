/*
 * Shows one alphanumeric technical-specification row for editing, using either a dropdown of
 * allowed values or a free-text box. OnSetupForm builds the fields once. LoadDataAsync fetches a
 * row through the data handler, and InitializeData swaps it in, registers it with the update
 * handler and fills whichever value field UpdateSelectableValues shows. Edits in either value
 * field are copied into Row.ValueText, and row property changes set HasChanges and publish
 * TechnicalDataAttributeChangedEvent. Save submits the tracked changes and Cancel discards them;
 * both then reload the same spec number and attribute.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Prism.Events;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Observables;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Events.Events;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.ObjectDetails
{
    public class TechnicalAlphaFormData : FormData
    {
        private const string FormName = "TechnicalDataAlpha";
        private string _description = string.Empty;
        private TechnicalSpecAlphanumRow _row;
        private string _manualValueText;
        private string _valueText;

        private readonly IDataHandler _dataHandler;
        private readonly IUiController _uiController;
        private readonly IUpdateHandler _updateHandler;
        private readonly IEventAggregator _eventAggregator;
        private Field _descriptionField;
        private TextField _manualValueTextField;
        private TextField _infoField;
        private ComboField _comboValueText;

        #region Public Properties

        /// <summary>
        /// Replace this only through InitializeData, which keeps update tracking and the
        /// PropertyChanged subscription paired with the current row.
        /// </summary>
        public TechnicalSpecAlphanumRow Row
        {
            get { return _row; }
            set
            {
                if (_row != value)
                {
                    SetProperty(ref _row, value, "Row");
                }
            }
        }

        /// <summary>
        /// Free-text value used when the attribute has no predefined values; its change listener
        /// copies it into Row.ValueText.
        /// </summary>
        public string ManualValueText
        {
            get { return _manualValueText; }
            set
            {
                if (_manualValueText != value)
                {
                    SetProperty(ref _manualValueText, value, "ManualValueText");
                }
            }
        }

        public string ValueText
        {
            get { return _valueText; }
            set
            {
                if (_valueText != value)
                {
                    SetProperty(ref _valueText, value, "ValueText");
                }
            }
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
        #endregion Public Properties

        public TechnicalAlphaFormData(IEventAggregator eventAggregator, IDataHandler dataHandler, IUpdateHandler updateHandler, IUiController uiController)
        {
            _dataHandler = dataHandler;
            _uiController = uiController;
            _updateHandler = updateHandler;
            _eventAggregator = eventAggregator;

            SetupForm();
        }

        protected override Form OnSetupForm()
        {
            var builder = _uiController.CreateFormBuilder<TechnicalAlphaFormData>(this, FormName);

            // The override must come before AddField for ValueText, because the cast to ComboField
            // below relies on the builder creating a combo for that path.
            builder.OverrideFieldType(builder.Path<String>(x => x.ValueText), typeof(ComboField));

            builder.AddField(x => x.Description);
            builder.AddField(x => x.ManualValueText);

            builder.AddRowFields(x => x.Row);

            _comboValueText = (ComboField)builder.AddField(x => x.ValueText);
            _comboValueText.Name = Resources.Value;

            _descriptionField = builder.GetField(builder.Path((TechnicalAlphaFormData x) => x.Description));
            _descriptionField.IsReadOnly = true;

            _manualValueTextField = builder.GetField(builder.Path((TechnicalAlphaFormData x) => x.ManualValueText)) as TextField;
            _manualValueTextField.Name = Resources.TextValue;
            _manualValueTextField.MaxLength = 19;

            _infoField = builder.GetField(builder.Path((TechnicalAlphaFormData x) => x.Row.Info)) as TextField;
            _infoField.MaxLength = 19;
            builder.SetFieldEditability(builder.Path((TechnicalAlphaFormData x) => x.Row.Info), FieldEditability.Never);

            // One field per row. Both value fields have a slot, but UpdateSelectableValues hides
            // one of them.
            builder.SetLayout(new[]
               {
                    new[] { builder.Path((TechnicalAlphaFormData x) => x.Description) },
                    new[] { builder.Path((TechnicalAlphaFormData x) => x.ManualValueText) },
                    new[] { builder.Path((TechnicalAlphaFormData x) => x.ValueText) },
                    new[] { builder.Path((TechnicalAlphaFormData x) => x.Row.Info) }
               });

            // The form opens read-only; only LoadDataAsync with approved set to true switches it
            // to Update.
            builder.Form.EditState = FieldEditState.ReadOnly;

            builder.AddValueChangeListener(builder.Path((TechnicalAlphaFormData x) => x.ValueText), ComboValueTextChanged_ValueChanged);
            builder.AddValueChangeListener(builder.Path((TechnicalAlphaFormData x) => x.ManualValueText), ManualValueChanged_ValueChanged);

            return builder.Form;
        }

        /// <summary>
        /// Only changes whose source is Observer are copied to the row; other sources leave
        /// Row.ValueText untouched.
        /// </summary>
        private void ManualValueChanged_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            if (e.Source == ValueChangedSource.Observer)
            {
                Row.ValueText = ManualValueText;
            }
        }

        /// <summary>
        /// A null selection is ignored, so clearing the dropdown keeps the row's previous
        /// ValueText.
        /// </summary>
        private void ComboValueTextChanged_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            if (e.Source == ValueChangedSource.Observer && ValueText != null)
            {
                Row.ValueText = this.ValueText;
            }
        }

        /// <summary>
        /// Reloads by the current row's spec number and attribute, or clears the form when there is
        /// no row. Approved is not passed, so the edit state is kept as it is.
        /// </summary>
        public async Task ReloadAsync()
        {
            if (Row == null)
            {
                await Clear();
                return;
            }

            await LoadDataAsync(Row.TechnicalSpecNo, Row.Attribute);
        }

        public async Task Clear()
        {
            await InitializeData(null);
        }
        /// <summary>
        /// Example: LoadDataAsync(12, "COLOR", true) fetches that row, binds it through
        /// InitializeData, and only then sets the form to Update.
        /// </summary>
        public async Task LoadDataAsync(double specNo, string attribute, bool approved = false)
        {
            TechnicalSpecAlphanumRow techSpec = await _dataHandler.GetTechnicalDataAlphaAsync(specNo, attribute);
            await InitializeData(techSpec);

            if (approved)
            {
                Form.EditState = FieldEditState.Update;
            }
        }

        /// <summary>
        /// The old row is unsubscribed first, so its later changes no longer mark this form. Row
        /// must be assigned before UpdateSelectableValues, which reads it. The new row is attached
        /// and subscribed only afterwards, so any row change made while filling the fields does not
        /// set HasChanges. With null, only the reset happens.
        /// </summary>
        private async Task InitializeData(TechnicalSpecAlphanumRow techSpec)
        {
            if (Row != null)
            {
                Row.PropertyChanged -= Data_PropertyChanged;
            }

            _updateHandler.ForgetChanges();
            Form.ClearValidation();
            HasChanges = false;
            Row = techSpec;

            await UpdateSelectableValues();

            if (Row != null)
            {
                _updateHandler.Attach(Row);
                Row.PropertyChanged += Data_PropertyChanged;
            }
        }

        /// <summary>
        /// Each attribute text becomes an item whose value and label are both its ValueText.
        /// Example: three texts give a three-item dropdown preselected with Row.ValueText. Zero
        /// texts, a null list or no row show the free-text box instead, holding Row.ValueText or
        /// null.
        /// </summary>
        private async Task UpdateSelectableValues()
        {
            var attribText = new ObservableCollection<SelectableItem<string>>();

            if (Row != null)
            {
                // Populate the selectable valuetext if it exists.
                var attribList = await _dataHandler.GetAttributeTextRows(Row.TechnicalClass, Row.Attribute);

                if (attribList != null)
                {
                    foreach (var attrib in attribList)
                    {
                        attribText.Add(new SelectableItem<string>(attrib.ValueText, attrib.ValueText));
                    }
                }
            }

            // The items source is replaced on every call, so items from a previously loaded row
            // never remain.
            _comboValueText.ItemsSource = attribText;

            // Has some be selectable valuetext, display the selectable field.
            if (attribText.Count > 0)
            {
                _manualValueTextField.IsVisible = false;
                _comboValueText.IsVisible = true;
                this.ValueText = Row == null ? null : Row.ValueText;
            }
            // No selectable valuetexts, show the free text field.
            else
            {
                _manualValueTextField.IsVisible = true;
                _comboValueText.IsVisible = false;
                this.ManualValueText = Row == null ? null : Row.ValueText;
            }
        }

        /// <summary>
        /// Runs for every property change on the current row, including the Row.ValueText writes
        /// made by the two value listeners, and publishes on each one.
        /// </summary>
        private void Data_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Keep track of form changes to enable Save and Cancel
            HasChanges = true;

            TechnicalDataAttributeChangedEvent techAttributeChangedEvent = _eventAggregator.GetEvent<TechnicalDataAttributeChangedEvent>();
            techAttributeChangedEvent.Publish(new TechnicalDataAttributeChangedEventArgs());
        }

        /// <summary>
        /// Every check runs even after one fails, so all messages appear. UpdateSelectableValues
        /// shows exactly one of the two value fields, so only that one is checked as required.
        /// </summary>
        protected override bool OnValidate()
        {
            Form.ClearValidation();
            bool valid = true;

            if (!Form.ValidateRequiredFields(false))
            {
                valid = false;
            }

            if (_manualValueTextField.IsVisible && !_manualValueTextField.HasValue)
            {
                Form.SetFieldInvalid(_manualValueTextField, String.Format(Resources.FieldIsRequired, _manualValueTextField.Name));
                Form.FocusOnField(_manualValueTextField);
                valid = false;
            }

            if (_comboValueText.IsVisible && !_comboValueText.HasValue)
            {
                Form.SetFieldInvalid(_comboValueText, String.Format(Resources.FieldIsRequired, _comboValueText.Name));
                Form.FocusOnField(_comboValueText);
                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Reloading after submit fetches the stored row again, which resets HasChanges and
        /// tracking and rebuilds the dropdown.
        /// </summary>
        protected override async Task OnSaveChangesAsync()
        {
            await _updateHandler.SubmitChangesAsync();

            await ReloadAsync();
        }

        /// <summary>
        /// Cancel discards edits by reloading the row from the data handler rather than reverting
        /// fields one by one.
        /// </summary>
        protected override async Task OnCancelChangesAsync()
        {
            await ReloadAsync();
        }
    }
}
