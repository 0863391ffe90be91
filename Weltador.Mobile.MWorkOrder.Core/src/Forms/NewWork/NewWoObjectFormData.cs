/*
 * Holds the equipment-object part of a new work order and builds its form, binding fields to a
 * JtTaskRow and to summary properties that back the lookup fields for location, customer, object,
 * item class, cause, symptom and fault type. Each lookup command asks IAppLookupService for a row,
 * writes its keys into JtTask and replaces the matching summary, whose change notification
 * refreshes the bound lookup field. Value-change listeners on item class and error type clear the
 * fault-analysis values that depend on them. SetupObjectData copies the chosen object into both
 * the actual and reported connection of JtTask, may fill the customer, and then reloads address
 * data in the shared contact form data. The lookup commands return early while JtTask is null, but
 * SetupObjectData, ClearObj, UpdateSelectableItems and OnValidate use it directly, so it must be
 * set before they run.
 */
using System;
using System.Diagnostics.Contracts;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using WelriVio.Framework.UI;
using WelriVio.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Observables;
using WelriVio.UI.Services;
using WelriVio.UI.Summaries;
using System.Linq;
using WelriVio.Framework.Profiles;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.NewWork
{
    /// <summary>
    /// object part of the workorder's basic information data and form
    /// </summary>
    public class NewWoObjectFormData : NewWoFormData
    {
        #region Constants

        /// <summary>
        /// Passed both to the base constructor and to CreateFormBuilder, so the form data and the
        /// built form share one name.
        /// </summary>
        private const string NewWoObjectFormName = "NewWorkOrderObject";

        #endregion

        #region Member Variables

        /// <summary>
        /// Current equipment object. Obj raises ObjSummary when this changes, and SetupObjectData
        /// and ClearObj are the only members here that assign it.
        /// </summary>
        private EquipmentObjectRow _object;
        private LocationPartyAddressRow _locationPartyAddress;
        private CustomerRow _customer;
        private JtTaskRow _jtTask;
        private ItemClassSummary _itemClassSummary;
        private CauseSummary _causeSummary;
        private FaultTypeSummary _faultTypeSummary;
        private SymptomSummary _symptomSummary;
        /// <summary>
        /// Reads fault-analysis, fault type, party and customer data that backs the value-change
        /// rules and the object-to-customer fill.
        /// </summary>
        private readonly IDataHandler _dataHandler;
        private readonly IUiController _uiController;
        private readonly IAppLookupService _lookupService;
        private readonly IUser _userInfo;

		// Object
        private Field _mchCodeField;
		private LookupField _objectLookupField;

		// Customer
        private Field _customerField;
		private LookupField _customerLookupField;

		// Location
        private LookupField _locationIdLookupField;

		// Site
        private Field _siteField;

		// Item Class
        private Field _itemClassField;
        private LookupField _itemClassLookupField;

        // Cause
        private Field _causeField;
        private LookupField _causeLookupField;

		// Fault type
        private Field _errorTypeField;
        private LookupField _errorTypeLookupField;

		// Symptom
        private Field _errorSymptomField;
        private LookupField _errorSymptomLookupField;


        /// <summary>
        /// Shared with the contact part of the new work order. Its address data is reloaded at the
        /// end of SetupObjectData.
        /// </summary>
        private readonly NewWoContactFormData _contactFormData;

        #endregion

        #region Properties
        
        /// <summary>
        /// Bound read-only in the form. On a real change it also raises ObjSummary, because the
        /// object lookup field is bound to that computed property and not to Obj.
        /// </summary>
        public EquipmentObjectRow Obj
        {
            get
            {
                return _object;
            }
            set
            {
                // Reference check first, so assigning the same row raises nothing. SetProperty's
                // result then decides whether the summary is announced.
                if (_object != value)
                {
                    if (SetProperty(ref _object, value))
                    {
                        OnPropertyChanged(() => ObjSummary);
                    }
                }
            }
        }

        public LocationPartyAddressRow LocationPartyAddress
        {
            get
            {                
                return _locationPartyAddress;
            }
            set
            {
                if (_locationPartyAddress != value)
                {
                    if (SetProperty(ref _locationPartyAddress, value))
                    {
                        OnPropertyChanged(() => LocationPartyAddressSummary);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new summary on every read and returns null when there is no object, which
        /// leaves the object lookup field empty.
        /// </summary>
        public ObjectSummary ObjSummary
        {
            get
            {                
                if (Obj == null)
                    return null;

                return new ObjectSummary(Obj);
            }
        }

        public LocationPartyAddressSummary LocationPartyAddressSummary
        {
            get
            {
                if (LocationPartyAddress == null)
                    return null;

                return new LocationPartyAddressSummary(LocationPartyAddress);
            }
        }

        /// <summary>
        /// Comes from the location summary and not straight from _locationPartyAddress. It is null
        /// when no address is set and is passed as the location filter to both the object and
        /// location lookups.
        /// </summary>
        private string LocationId
        {
            get
            {
                return LocationPartyAddressSummary?.LocationPartyAddress?.LocationId;
            }
        }

        /// <summary>
        /// Setting a customer also rebuilds CustomerSummary, which has a private setter and raises
        /// nothing itself, so the setter raises it here. Null gives a null summary.
        /// </summary>
        public CustomerRow Customer
        {
            get 
            {
                return _customer;
            }
            set
            {
                if (_customer != value)
                {
                    if (SetProperty(ref _customer, value))
                    {                   
                        CustomerSummary = value == null ? null : new CustomerSummary(_customer);
                        OnPropertyChanged(() => CustomerSummary);
                    }
                }
            }
        }

        /// <summary>
        /// Every fault-analysis and object value in this class is written into this row. Replacing
        /// it raises a change through SetProperty only.
        /// </summary>
        public JtTaskRow JtTask
        {
            get
            {
                return _jtTask;
            }
            set
            {
                SetProperty(ref _jtTask, value);                
            }
        }

        public ActiveWorkOrderRow ActiveWorkOrder { get; set; }

        public CustomerSummary CustomerSummary { get; private set; }

        /// <summary>
        /// Bound to the item class lookup field. Assigned by the item class lookup.
        /// </summary>
        public ItemClassSummary ItemClassSummary
        {
            get { return _itemClassSummary; }
            set
            {
                if (_itemClassSummary != value)
                {
                    SetProperty(ref _itemClassSummary, value);
                }
            }
        }

        public CauseSummary CauseSummary
        {
            get { return _causeSummary; }
            set
            {
                if (_causeSummary != value)
                {
                    SetProperty(ref _causeSummary, value);
                }
            }
        }

        /// <summary>
        /// Unlike the item class and cause summaries, this one and SymptomSummary assign the field
        /// and raise the change themselves instead of going through SetProperty.
        /// </summary>
        public FaultTypeSummary FaultTypeSummary
        {
            get { return _faultTypeSummary; }
            set
            {
                if (_faultTypeSummary != value)
                {
                    _faultTypeSummary = value;
                    OnPropertyChanged(() => FaultTypeSummary);
                }
            }
        }

        public SymptomSummary SymptomSummary
        {
            get { return _symptomSummary; }
            set
            {
                if (_symptomSummary != value)
                {
                    _symptomSummary = value;
                    OnPropertyChanged(() => SymptomSummary);
                }
            }
        }

        /// <summary>
        /// Gets the window title
        /// </summary>
        public override string Title
        {
            // The title becomes "customer and object" whenever either customer field is part of
            // the built form. Otherwise it is just "object".
            get
            {     
                // Check if this form contains the customer fields. If it does we need to change the form title to 'Customer and object'
                if(Form.Fields.Contains(_customerField) || Form.Fields.Contains(_customerLookupField))
                    return Resources.CustomerAndObject;
                return Resources.Object;
            }
        }
        #endregion


        #region Constructor

         /// <summary>
         /// All dependencies are stored before SetupForm runs, so anything it triggers can already
         /// use the controller, the lookup service and the contact form data.
         /// </summary>
         public NewWoObjectFormData(
            NewWoContactFormData contactFormData,
            IRoamingProfile roamingProfile,
            IUiController uiController, 
            IAppLookupService lookupService,
            IUser userInfo,
            IDataHandler dataHandler)
                : base(NewWoObjectFormName, roamingProfile, Resources.Object)
        {
            _dataHandler = dataHandler;
            _uiController = uiController;
            _lookupService = lookupService;
            _userInfo = userInfo;
            _contactFormData = contactFormData;
            SetupForm();
        }

        #endregion


        #region Member Functions

		/// <summary>
        /// Callback for setup the new work object form
        /// </summary>
        /// <returns></returns>
        protected override Form OnSetupForm()
        {
            // A builder bound to this instance, so path expressions such as x =>
            // x.JtTask.ItemClassId resolve against this object's properties.
            var ub = _uiController.CreateFormBuilder(this, NewWoObjectFormName);

            // Generates fields for the JtTask row. The GetField calls below fetch those generated
            // fields by path so lookup fields can be layered over them.
            ub.AddRowFields(x => x.JtTask);            

            // Equipment object
            ub.AddRowReadOnlyFields(x => x.Obj);

            _mchCodeField = ub.GetField(ub.Path(x => x.Obj.MchCode));

            // The object lookup is bound to ObjSummary and is required. OnValidate also checks
            // separately that an object connection was actually stored.
            _objectLookupField = ub.AddLookupField(Resources.Object, x => x.ObjSummary, _uiController);
            _objectLookupField.Command = Command.FromAsyncMethod(ShowMchCodeLookupAsync);
            _objectLookupField.IsRequired = true;
            
            // Site
            _siteField = ub.GetField(ub.Path(x => x.JtTask.ContractId));
            _siteField.IsRequired = true;
            // Customer
            _customerField = ub.GetField(ub.Path(x => x.JtTask.CustomerNo));
            // Takes its label from the generated customer number field and is linked to it. Later
            // lookup fields follow the same pattern with the item class, cause, error type and
            // symptom fields.
            _customerLookupField = ub.AddLookupField(_customerField.Name, x => x.CustomerSummary, _uiController, _customerField);
            _customerLookupField.Command = Command.FromAsyncMethod(ShowCustomerLookupAsync);
            
            // Location UI changes
            _locationIdLookupField = ub.AddLookupField(Resources.Location, x => x.LocationPartyAddressSummary, _uiController);
            _locationIdLookupField.Command = Command.FromAsyncMethod(ShowLocationIdLookupAsync);

            // Item class
            _itemClassField = ub.GetField(ub.Path(x => x.JtTask.ItemClassId));
            _itemClassLookupField = ub.AddLookupField(Resources.ItemClass, x => x.ItemClassSummary, _uiController, _itemClassField);
            _itemClassLookupField.Command = Command.FromAsyncMethod(ShowItemClassLookupAsync);
            // Picking a different item class may make the current error type, symptom and cause
            // invalid. The listener checks that and clears them.
            ub.AddValueChangeListener(ub.Path(x => x.JtTask.ItemClassId), ItemClassId_ValueChanged);

            // Cause
            _causeField = ub.GetField(ub.Path(x => x.JtTask.ErrorCause));
            _causeLookupField = ub.AddLookupField(Resources.Cause, x => x.CauseSummary, _uiController, _causeField);
            _causeLookupField.Command = Command.FromAsyncMethod(ShowErrorCauseLookupAsync);


            // Error type
            _errorTypeField = ub.GetField(ub.Path(x => x.JtTask.ErrorType));
            _errorTypeLookupField = ub.AddLookupField(Resources.FaultType, x => x.FaultTypeSummary, _uiController, _errorTypeField );
            _errorTypeLookupField.Command = Command.FromAsyncMethod(ShowErrTypeLookupAsync);
            // When the error type becomes null, this listener clears the cause, symptom and
            // related values.
            ub.AddValueChangeListener(ub.Path(x => x.JtTask.ErrorType), ErrType_ValueChanged);


            // Error symptom
            _errorSymptomField = ub.GetField(ub.Path(x => x.JtTask.ErrorSymptom));
            _errorSymptomLookupField = ub.AddLookupField(Resources.Symptom, x => x.SymptomSummary, _uiController, _errorSymptomField);
            _errorSymptomLookupField.Command = Command.FromAsyncMethod(ShowErrorSymptomLookupAsync);
            
            // Nine rows of one field each, location first. Object name and site come read-only
            // from Obj, while the fault-analysis lookups fill the bottom rows.
            ub.SetLayout(new[] {
                new[] { _locationIdLookupField.Id },
                new[] { _customerLookupField.Id },
                new[] { _objectLookupField.Id },
                new[] { ub.Path(x => x.Obj.MchName) },
                new[] { ub.Path(x => x.Obj.Contract) },
                new[] { _itemClassLookupField.Id },
                new[] { _causeLookupField.Id },
                new[] { _errorSymptomLookupField.Id },
                new[] { _errorTypeLookupField.Id }});

            return ub.Form;
        }

        /// <summary>
        /// Searches with the current customer number and site. Cancelling changes nothing. A null
        /// result clears both the number and Customer. A row sets both, and Customer in turn
        /// rebuilds CustomerSummary.
        /// </summary>
        private async Task ShowCustomerLookupAsync()
        {
            if (JtTask == null) return;

            LookupResult<CustomerRow> result;
            
            result = await _lookupService.LookupCustomerNewWorkOrder(JtTask.CustomerNo, JtTask.Site, null, true);

            if (!result.Canceled)
            {
                if (result.Item == null)
                {
                    JtTask.CustomerNo = null;
                    Customer = null;
                }
                else
                {
                    JtTask.CustomerNo = result.Item.CustomerId;
                    Customer = result.Item;
                }
            }
        }

        /// <summary>
        /// Updates the summary first and then JtTask.ItemClassId. The second write is the change
        /// the item class listener can react to. A null result clears both.
        /// </summary>
        private async Task ShowItemClassLookupAsync()
        {
            if (JtTask == null) return;

            var result = await _lookupService.LookupItemClass(JtTask.ItemClassId, true);

            if (!result.Canceled)
            {
                var itemClass = result?.Item;
                ItemClassSummary = itemClass == null 
                                    ? null 
                                    : new ItemClassSummary(itemClass);
                JtTask.ItemClassId = itemClass?.ItemClassId;
            }
        }

        /// <summary>
        /// An async void event handler. It reacts only to changes whose source is Observer and
        /// whose old and new values differ, then runs the dependency check on the changed field.
        /// </summary>
        private async void ItemClassId_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            if (e.Source == ValueChangedSource.Observer && (e.OldValue != e.NewValue))
            {
                var field = sender as Field;

                if (field != null)
                {
                    await OnItemClassIdChanged(field);
                }
            }
        }

        /// <summary>
        /// The fault values are cleared when the item class is gone or when the data handler
        /// answers false for the current error type, symptom, cause and function under the new
        /// class. For example, switching to a class that yields false with ErrorType "E1" nulls
        /// ErrorType, ErrorSymptom, ErrorCause, ItemClassFunction and FailingComponent, plus their
        /// summaries.
        /// </summary>
        private async Task OnItemClassIdChanged(Field field)
        {
            if (field.Id == _itemClassField.Id)
            {
                if ( JtTask?.ItemClassId == null 
                     ||  !(await _dataHandler.ItemClassHasErrorTypeChildren(JtTask?.ItemClassId, JtTask?.ErrorType, JtTask?.ErrorSymptom, JtTask?.ErrorCause, JtTask?.ItemClassFunction)))
                {
                    JtTask.ErrorType = null;
                    FaultTypeSummary = null;
                    JtTask.ErrorSymptom = null;
                    SymptomSummary = null;
                    JtTask.ErrorCause = null;
                    CauseSummary = null;
                    JtTask.ItemClassFunction = null;
                    JtTask.FailingComponent = null;
                }
            }
        }


        /// <summary>
        /// With no error type on the task, the filter falls back to the selected symptom's error
        /// type, so cause choices still follow the symptom.
        /// </summary>
        private async Task ShowErrorCauseLookupAsync()
        {
            if (JtTask == null) return;

            var errType = JtTask?.ErrorType;
            if (string.IsNullOrEmpty(errType))
            {
                errType = SymptomSummary?.Symptom?.ErrType;
            }

            // Filters causes by item class, error type and current cause. Cancelling leaves every
            // value as it was.
            var result = await _lookupService.LookupErrorCause(JtTask.ItemClassId, errType, JtTask.ErrorCause, null);
            if (!result.Canceled)
            {
                var causeRow = result?.Item;
                CauseSummary = causeRow == null
                                    ? null
                                    : new CauseSummary(causeRow);

                // As per legacy code copy the "function group id"  and "failing component" to the work order
                JtTask.ItemClassFunction = causeRow?.FunctionId;                            // Function group
                JtTask.FailingComponent = causeRow?.FailingComponent;                       // Failing component

                // UpdateFaultTypeSummary must run before JtTask.ErrorType is overwritten, because
                // it compares the task's current error type with the cause's to decide whether to
                // reload the fault type summary.
                if (causeRow != null)
                {
                    // Update fault type summary to match the error type selected by the fault analysis cause
                    await UpdateFaultTypeSummary(JtTask, causeRow?.ErrType, causeRow?.ItemClassId);
                    JtTask.ErrorType = causeRow?.ErrType;
                }
                else if (causeRow == null)
                {
                    // Symptom is not selected, so we can clear the error type
                    if (JtTask?.ErrorSymptom == null)
                    {
                        FaultTypeSummary = null;
                        JtTask.ErrorType = null;
                    }
                }

                // The cause code is written last, after function, failing component and error type
                // are settled.
                JtTask.ErrorCause = causeRow?.ErrCause;
            }
        }

        /// <summary>
        /// Fetches only when the error type actually changes. For example, current "E1" and new
        /// "E2" calls GetFaultType(itemClassId, "E2", null), and a null row clears the summary.
        /// Equal values keep the existing summary.
        /// </summary>
        private async Task UpdateFaultTypeSummary(JtTaskRow jtTask, string newErrorType, string itemClassId)
        {
            if (jtTask?.ErrorType != newErrorType)
            {
                var faultTypeRow = await _dataHandler.GetFaultType(itemClassId, newErrorType, null);
                FaultTypeSummary = faultTypeRow == null ? null : new FaultTypeSummary(faultTypeRow);
            }
        }

        /// <summary>
        /// Mirrors the cause lookup. The error type falls back to the selected cause's, and the
        /// search also passes the current cause and function group.
        /// </summary>
        private async Task ShowErrorSymptomLookupAsync()
        {
            if (JtTask == null) return;

            var errType = JtTask?.ErrorType;
            if (string.IsNullOrEmpty(errType))
            {
                errType = CauseSummary?.Cause?.ErrType;
            }

            var result = await _lookupService.LookupErrorSymptom(JtTask.ItemClassId, errType, JtTask.ErrorCause, JtTask.ItemClassFunction);

            if (!result.Canceled)
            {
                var symptomRow = result?.Item;
                SymptomSummary = symptomRow == null
                                    ? null
                                    : new SymptomSummary(symptomRow);
                
                // Set the function group
                JtTask.ItemClassFunction = symptomRow?.FunctionId;

                // Same order as for causes: refresh the fault type summary while JtTask still
                // holds the old error type, then copy the symptom's error type.
                if (symptomRow != null)
                {
                    // Update fault type summary to match the error type selected by the fault analysis symptom
                    await UpdateFaultTypeSummary(JtTask, symptomRow?.ErrType, symptomRow?.ItemClassId);
                    JtTask.ErrorType = symptomRow?.ErrType;
                } 
                else if (symptomRow == null)
                {
                    // Cause is not selected, so we can clear the error type
                    if (JtTask?.ErrorCause == null)
                    {
                        FaultTypeSummary = null;
                        JtTask.ErrorType = null;
                    }
                }
                
                JtTask.ErrorSymptom = symptomRow?.ErrSymptom;
                // Besides writing the row, the symptom field value is set directly.
                _errorSymptomField.Value = symptomRow?.ErrSymptom;
            }
        }

        /// <summary>
        /// Searches fault types with the current item class, error type, symptom and cause. A pick
        /// sets the function group and error type, and a null pick clears both.
        /// </summary>
        private async Task ShowErrTypeLookupAsync()
        {
            if (JtTask == null) return;

            var result = await _lookupService.LookupFaultType(JtTask.ItemClassId, JtTask.ErrorType, JtTask.ErrorSymptom, JtTask.ErrorCause, true);

            if (!result.Canceled)
            {
                var faultTypeRow = result?.Item;
                FaultTypeSummary = faultTypeRow == null
                                        ? null
                                        : new FaultTypeSummary(faultTypeRow);
                JtTask.ItemClassFunction = faultTypeRow?.FunctionId;
                JtTask.ErrorType = faultTypeRow?.ErrType;
                // Writes the error type field directly as well as the row. A null here is the
                // change ErrType_ValueChanged reacts to.
                _errorTypeField.Value = faultTypeRow?.ErrType;
            }

        }

        /// <summary>
        /// Handles changes with source Observer only. When the error type becomes null, it clears
        /// the cause, symptom, function group and failing component, since those rely on an error
        /// type.
        /// </summary>
        private void ErrType_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            if (e.Source == ValueChangedSource.Observer && (e.OldValue != e.NewValue))
            {
                var field = (Field)sender;
                if (field.Id == _errorTypeField.Id)
                {
                    if (JtTask?.ErrorType == null)
                    {
                        JtTask.ErrorCause = null;
                        CauseSummary = null;
                        JtTask.ErrorSymptom = null;
                        SymptomSummary = null;
                        JtTask.ItemClassFunction = null;
                        JtTask.FailingComponent = null;
                    }
                }
            }

        }

        /// <summary>
        /// Uses the item class currently on JtTask, which must not be null here.
        /// </summary>
        public async Task UpdateSelectableItems()
        {
            await UpdateSelectableItems(JtTask.ItemClassId);
        }

        /// <summary>
        /// Fetches the causes, symptoms and types allowed for the item class and clears each
        /// current value not among them, on both the lookup field and the row. For example, cause
        /// "C1" with allowed causes {"C2"} is cleared. An empty previous value always ends up
        /// cleared.
        /// </summary>
        private async Task UpdateSelectableItems(string itemClass)
        {
            string prevCause = JtTask.ErrorCause;
            string prevSymptom = JtTask.ErrorSymptom;
            string prevErrorType = JtTask.ErrorType;

            // Snapshots taken before the await so the comparison uses the values present when the
            // refresh started.
            var selectableItems = await _dataHandler.GetFaultAnalysisDataAsync(itemClass, null, null);
            var causeItem = selectableItems.Causes.Where(x => x.Value == prevCause).FirstOrDefault();
            var symptomItem = selectableItems.Symptoms.Where(x => x.Value == prevSymptom).FirstOrDefault();
            var errorType = selectableItems.Types.Where(x => x.Value == prevErrorType).FirstOrDefault();
            if (causeItem == null || String.IsNullOrEmpty(causeItem.Value))
            {
                _causeLookupField.Value = null;
                JtTask.ErrorCause = null;
            }
            if (symptomItem == null || String.IsNullOrEmpty(symptomItem.Value))
            {
                _errorSymptomLookupField.Value = null;
                JtTask.ErrorSymptom = null;
            }
            if (errorType == null || String.IsNullOrEmpty(errorType.Value))
            {
                _errorTypeLookupField.Value = null;
                JtTask.ErrorType = null;
            }
        }

        /// <summary>
        /// Searches objects by site, current object code, customer and location. A known result
        /// goes through SetupObjectData in Object mode, which may also fill the customer, and the
        /// item class field gets the object's item class from Item2.
        /// </summary>
        private async Task ShowMchCodeLookupAsync()
        {
            if (JtTask == null) return;

            var result = await _lookupService.LookupObjectMchCodeNewWorkOrder(JtTask.ContractId, Obj?.MchCode, JtTask.CustomerNo, LocationId, _userInfo, false);
            if (!result.Canceled && !result.IsUnknown)
            {
                await SetupObjectData(result.Item?.Item1, null, NewWorkFrom.Object);
                _itemClassField.Value = result?.Item?.Item2;
            }
            else if (!result.Canceled && result.IsUnknown)
            {
                // An unknown result only puts the typed code into the object code field. No
                // connection key is written, so OnValidate still reports a missing object.
                _mchCodeField.Value = result.UnknownItem;
            }
        }

        /// <summary>
        /// Searches by the current location id. Cancelled and unknown results change nothing.
        /// </summary>
        private async Task ShowLocationIdLookupAsync()
        {
            if (JtTask == null) return;

            var result = await _lookupService.LookupLocationPartyAddress(LocationId);

            if (!result.Canceled && !result.IsUnknown)
            {
                SetupObjectAddress(result.Item.LocationPartyAddress);

                // Clear the object if the location id is different
                if (_locationPartyAddress == null || Obj?.LocationId != _locationPartyAddress.LocationId)
                {
                    ClearObj();
                }
            }
        }

        /// <summary>
        /// Sets the address through the property so the location lookup field refreshes.
        /// </summary>
        public void SetupObjectAddress(LocationPartyAddressRow locationPartyAddress)
        {
            LocationPartyAddress = locationPartyAddress;
        }

        /// <summary>
        /// Writes the object's row key and site to both the actual and reported connection. Only
        /// the reported side also gets the object code. A null obj still sets the connection type
        /// and LU name, with null keys.
        /// </summary>
        public async Task SetupObjectData(EquipmentObjectRow obj, JtTaskRow parentTask, NewWorkFrom newWorkFrom)
        {
            // get the values from the object
            string mchCode = obj?.MchCode;
            string contract = obj?.Contract;

            JtTask.ActualObjConnRowkey = obj?.ObjectRowKey;
            JtTask.ActualObjConnLuName = "EquipmentObject";
            JtTask.ActualConnectionType = MaintConnectionType.Equipment;
            JtTask.ActualObjectSite = obj?.Contract;


            JtTask.ReportedObjConnRowkey = obj?.ObjectRowKey;
            JtTask.ReportedObjConnLuName = "EquipmentObject";
            JtTask.ReportedConnectionType = MaintConnectionType.Equipment;
            JtTask.ReportedObjectSite = obj?.Contract;
            JtTask.ReportedObjectId = obj?.MchCode;

            // Obj is assigned after the task fields, so the summary refresh sees a task that
            // already points at this object.
            Obj = obj;

            // Populate from object only if we are creationg a new work order
            if (newWorkFrom == NewWorkFrom.Object)
            {
                await PopulateCustomerFromObjectAsync( contract, mchCode );
            } else if (newWorkFrom == NewWorkFrom.WorkTask )
            {
                JtTask.CustomerNo = parentTask?.CustomerNo; 
            }

            // When editing an existing work order, its object code, site and description are kept
            // in step with the selection.
            if (ActiveWorkOrder != null)
            {
                ActiveWorkOrder.MchCode = mchCode;
                ActiveWorkOrder.MchCodeContract = contract;
                ActiveWorkOrder.MchCodeDescription = Obj?.MchName;
            }

            // Refresh lookup data for party (i.e. contact )
            await _contactFormData.LoadAddressDataAsync(parentTask);
        }

        /// <summary>
        /// Clears the connection keys, LU names and types on both sides, plus the object and the
        /// active work order's object data. The object sites, the reported object id and the
        /// customer are not touched.
        /// </summary>
        private void ClearObj()
        {
            JtTask.ActualObjConnRowkey = null;
            JtTask.ActualObjConnLuName = null;
            JtTask.ActualConnectionType = null;

            JtTask.ReportedObjConnRowkey = null;
            JtTask.ReportedObjConnLuName = null;
            JtTask.ReportedConnectionType = null;

            Obj = null;

            if (ActiveWorkOrder != null)
            {
                ActiveWorkOrder.MchCode = null;
                ActiveWorkOrder.MchCodeContract = null;
                ActiveWorkOrder.MchCodeDescription = null;
            }
        }

        /// <summary>
        /// A customer is set only when the object has exactly one party. No parties or several
        /// parties leave Customer and CustomerNo unchanged.
        /// </summary>
        public async Task PopulateCustomerFromObjectAsync(string contract, string mchCode)
        {
            // Get customer from equipment object party
            var party = await _dataHandler.GetEquipmentObjectPartiesAsync(contract, mchCode);
            if (party != null && party.Count() == 1)
            {
                // pick the single party, this will get the customer  number
                var identity = party.First().Identity;
                Customer = await _dataHandler.GetCustomerAsync(identity);
                // GetCustomerAsync may return null, in which case the customer number is cleared.
                JtTask.CustomerNo = Customer?.CustomerId;
            }
        }

        /// <summary>
        /// Callback for validating new work object form
        /// </summary>
        /// <returns></returns>
        protected override bool OnValidate()
        {
            // Old markers are cleared first so only problems found in this pass are shown.
            Form.ClearValidation();

            var isValid = true;
            
            // Check if all required fields have value
            if (!Form.ValidateRequiredFields())
            {
                isValid = false;
            }
            
            // Check if Object has value
            if (string.IsNullOrEmpty(JtTask.ReportedObjConnRowkey))
            {
                Form.SetFieldInvalid(_objectLookupField, Resources.SelectAnObject);
                Form.FocusOnField(_objectLookupField);
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// Callback for saving changes
        /// </summary>
        protected override void OnSaveChanges()
        {
            // should never be called because save button is disabled
            throw new InvalidOperationException();
        }

        #endregion
    }
}
