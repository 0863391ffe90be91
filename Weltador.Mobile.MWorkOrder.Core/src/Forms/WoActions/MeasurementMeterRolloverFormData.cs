/*
 * Lets a user change a meter's rollover value on an equipment parameter row through a form with a
 * header and one required field. InitializeData swaps in a row, resets tracking, records the row's
 * current rollover value and attaches the row to the update handler. It also hooks a handler that
 * sets HasChanges on any property change. Cancel writes the recorded value back to the field and
 * forgets pending changes, while save submits them through the update handler. OnValidate stops at
 * the first failure among three checks: permission, a missing value, and a value below the meter's
 * last reading.
 */
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework.Data;
using WelriVio.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using System;
using WelriVio.Framework.UI;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.WoActions
{
    public class MeasurementMeterRolloverFormData : FormData
    {
        /// <summary>
        /// Title text is read from resources once, when the class is first used.
        /// </summary>
        public static readonly string FormTitleText = Resources.ChangeMeterRollover;

        public enum MeterOperation
        {
            Setup,
            Change
        }

        private const string MeasurementChangeMeterRolloverFormName = "MeasurementChangeMeterRollover";
        private const string ChangeMeterRolloverFieldId = "ChangeMeterRollover";

        private readonly IDataHandler _data;
        private readonly IUiController _uiController;
        private readonly IUpdateHandler _updateHandler;
        private readonly IUser _userInfo;
        private readonly IAppPermissions _permissions;

        private Field _newMeterHeaderField;
        private Field _meterFlipValueField;

        /// <summary>
        /// This is the rollover value captured by InitializeData and written back to the field on
        /// cancel.
        /// </summary>
        private double? _currentFlipValue;

        private EquipmentObjectParamRow _equipmentObjectParam;
        
        public EquipmentObjectParamRow EquipmentObjectParam
        {
            get { return _equipmentObjectParam; }
            set
            {
                if (_equipmentObjectParam != value)
                {
                    _equipmentObjectParam = value;
                    OnPropertyChanged(() => EquipmentObjectParam);
                }
            }
        }

        public MeasurementMeterRolloverFormData(IDataHandler data, IUiController uiController, IUpdateHandler updateHandler, IUser userInfo, IAppPermissions permissions)
        {
            _data = data;
            _uiController = uiController;
            _updateHandler = updateHandler;
            _userInfo = userInfo;
            _permissions = permissions;

            SetupForm();
        }

        protected override Form OnSetupForm()
        {
            var builder = _uiController.CreateFormBuilder(this, MeasurementChangeMeterRolloverFormName);
            builder.AddRowFields(x => x.EquipmentObjectParam);

            //add header field
            _newMeterHeaderField = builder.AddHeaderField(ChangeMeterRolloverFieldId, Resources.ChangeMeterRollover);

            _meterFlipValueField = builder.GetField(builder.Path(x => x.EquipmentObjectParam.MeterFlipValue));
            // The field is forced to be required on this form, whatever the row itself defines.
            _meterFlipValueField.IsRequired = true;

            builder.SetLayout(new[] {new[] { _newMeterHeaderField.Id },
                              new[] { builder.Path(x => x.EquipmentObjectParam.MeterFlipValue) }
            });

            builder.Form.IsDesignerAllowed = false;
            return builder.Form;
        }

        public void InitializeData(EquipmentObjectParamRow equipmentObjectParam)
        {
            // The handler is removed from the outgoing row before the property is replaced, so a
            // previous row can no longer set HasChanges.
            if (EquipmentObjectParam != null)
            {
                EquipmentObjectParam.PropertyChanged -= EquipmentObjectParam_PropertyChanged;
            }

            // Tracking is reset before the new row is set, so the form opens unchanged and only
            // the new row is attached.
            _updateHandler.ForgetChanges();

            Form.ClearValidation();
            HasChanges = false;

            EquipmentObjectParam = equipmentObjectParam;

            if (EquipmentObjectParam != null)
            {
                // The value is recorded before attaching, so cancel can restore what the row held
                // when it was loaded.
                _currentFlipValue = EquipmentObjectParam.MeterFlipValue;

                _updateHandler.Attach(EquipmentObjectParam);

                EquipmentObjectParam.PropertyChanged += EquipmentObjectParam_PropertyChanged;
            }
        }

        private void EquipmentObjectParam_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            HasChanges = true;
        }

        protected override Task OnCancelChangesAsync()
        {
            Form.ClearValidation();
            
            // The field is reset to the loaded value before pending changes are forgotten. If this
            // write reaches the row, the row's change handler sets HasChanges, and the line after
            // clears it again.
            _meterFlipValueField.Value = _currentFlipValue;

            _updateHandler.ForgetChanges();
            HasChanges = false;
            return base.OnCancelChangesAsync();
        }

        protected override async Task OnSaveChangesAsync()
        {
            await _updateHandler.SubmitChangesAsync();
            // HasChanges is cleared only after the submit completes; if the submit throws, the
            // flag stays set.
            HasChanges = false;
        }

        protected override bool OnValidate()
        {
            Form.ClearValidation();
            // The base result is kept here, and only the checks below can turn it false.
            var result = base.OnValidate();

            // The checks form one chain, so only the first failure is shown. Missing permission
            // takes priority over a missing value, which takes priority over a value below the
            // last reading. With no row loaded, only the permission check applies.
            if (!_permissions.CanManageMeterRolloverValue())
            {
                Form.SetFieldInvalid(_meterFlipValueField, Resources.YouDoNotHavePermissionToDoThis);
                Form.FocusOnField(_meterFlipValueField);

                result = false;
            }
            else if (EquipmentObjectParam != null && !EquipmentObjectParam.MeterFlipValue.HasValue)
            {
                Form.SetFieldInvalid(_meterFlipValueField, Resources.RolloverValueIsRequired);
                Form.FocusOnField(_meterFlipValueField);

                result = false;
            }
            else if (EquipmentObjectParam != null && EquipmentObjectParam.MeterFlipValue.Value < EquipmentObjectParam.LastValue)
            {
                Form.SetFieldInvalid(_meterFlipValueField, Resources.LastMeterValueIsGreaterThanRollover);
                Form.FocusOnField(_meterFlipValueField);

                result = false;
            }

            return result;
        }
    }
}
