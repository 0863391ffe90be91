/*
 * Backs a read-only detail form for one equipment object. It builds the form layout through a form
 * builder, loads the object's data when asked, and turns taps on links into navigation to related
 * objects or an address event. The constructor stores the services and calls SetupForm.
 * OnSetupForm creates and wires the fields. When Behaviours.DoesObjectDetailFormShowParentObjects
 * is on, it adds seven parent sections in place of the single belongs-to block. LoadObjectAsync
 * then fills EObject, the address, the connected work assignment count and the coordinates, and
 * refreshes field visibility through UpdateFieldStates. Parent links pass through
 * NavigateToParentObject, which checks that the target object exists before it navigates.
 */
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using WelriVio.Framework.UI;
using WelriVio.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Model;
using WelriVio.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Form = WelriVio.UI.Forms.Form;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.UI.Services;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.ObjectDetails
{
    /// <summary>
    /// Form data for the object detail screen. The builder binds its fields to paths that start at
    /// EObject, Address, ViewConnectedWAs and LatitudeLongitude on this instance.
    /// </summary>
    public class ObjectDetailFormData : FormData
    {
        /// <summary>
        /// Name handed to CreateFormBuilder to pick the form definition this class builds on.
        /// </summary>
        private const string ObjectDetailFormName = "ObjectDetail";

        #region "Field IDs of mobile descriptions cloned from MEQ"

        /// <summary>
        /// Id of the location header in the always-present part of the layout, placed above the
        /// address and contact rows.
        /// </summary>
        private const String AddressLocationHeaderFieldId = "LocationHeader";
        private const String InfoHeaderFieldId = "InfoHeader";
        private const String BelongsToHeaderFieldId = "BelongsToHeader";

        #endregion "Field IDs of mobile descriptions cloned from MEQ"        

        //***************************************
        //     ObjectStructureDetail FORM DATA
        //***************************************
        private const string ObjectStructureDetailFormName = "ObjectStructureDetail";

        #region "Field IDs of ObjectStructureDetail cloned from MEQ"

        /// <summary>
        /// Ids of the headers for the parent sections. They are used only when the parent-objects
        /// behaviour is on.
        /// </summary>
        private const String ParentsHeaderFieldId = "ParentsHeader";
        private const String FunctionalHeaderFieldId = "FunctionalHeader";
        private const String LocationHeaderFieldId = "LocationHeader";
        private const String ToHeaderFieldId = "ToHeader";
        private const String FromHeaderFieldId = "FromHeader";
        private const String ProcessHeaderFieldId = "ProcessHeader";
        private const String CircuitHeaderFieldId = "CircuitHeader";
        private const String PipeHeaderHeaderFieldId = "PipeHeader";
        #endregion "Field IDs of ObjectStructureDetail cloned from MEQ"

        /// <summary>
        /// Services received through the constructor. OnSetupForm, UpdateFieldStates and the
        /// command handlers all read them.
        /// </summary>
        private readonly IDataHandler _dataHandler;
        private readonly IUiController _uiController;        
        private readonly IAppNavigationService _appNavigationService;
        private readonly IAppPermissions _permissions;
        private readonly IDialogService _dialogService;

        /// <summary>
        /// Backing fields for the bound properties. Each property setter raises OnPropertyChanged
        /// only when the new value differs, and strings are compared by value.
        /// </summary>
        private string _address;
        private string _viewConnectedWAs;
        /// <summary>
        /// The loaded object. It stays null until LoadObjectAsync has run, and the null checks
        /// throughout the class guard against that state.
        /// </summary>
        private Obj _eObject;
        private string _latitudeLongitude;

        /// <summary>
        /// This field is typed as CommandField, yet it holds the HyperlinkField cast in
        /// OnSetupForm, so HyperlinkField must derive from CommandField.
        /// </summary>
        private CommandField _cmdHistoricalTasks;
        private CommandField _cmdLatLong;
        /// <summary>
        /// Link fields for the seven parent codes. They are assigned only in the parent-objects
        /// branch of OnSetupForm, and UpdateFieldStates toggles their visibility.
        /// </summary>
        private HyperlinkField _supMchCodeField;
        private HyperlinkField _locationMchCodeField;
        private HyperlinkField _toMchCodeField;
        private HyperlinkField _fromMchCodeField;
        private HyperlinkField _processMchCodeField;
        private HyperlinkField _circuitMchCodeField;
        private HyperlinkField _pipeMchCodeField;

        /// <summary>
        /// Headers, description fields and contract fields of the parent sections.
        /// UpdateFieldStates shows or hides each group of four together, keyed on that section's
        /// code.
        /// </summary>
        private Field _parentsHeader;
        private Field _functionalHeader;
        private Field _locationHeader;
        private Field _toHeader;
        private Field _fromHeader;
        private Field _processHeader;
        private Field _pipeHeader;
        private Field _circuitHeader;
        private Field _supMchDescription;
        private Field _mchLocationDescription;
        private Field _mchToDescription;
        private Field _mchFromDescription;
        private Field _mchProcessDescription;
        private Field _mchCircuitDescription;
        private Field _mchPipeDescription;
        private Field _supContract;
        private Field _locationContract;
        private Field _toContract;
        private Field _fromContract;
        private Field _processContract;
        private Field _circuitContract;
        private Field _pipeContract;

        /// <summary>
        /// The object whose data the form shows. Every builder path starts here, so setting it
        /// raises the change that lets bound fields re-read their values.
        /// </summary>
        public Obj EObject
        {
            get { return _eObject; }
            set
            {
                if (_eObject != value)
                {
                    _eObject = value;
                    OnPropertyChanged(() => EObject);
                }
            }
        }

        /// <summary>
        /// Address text built by UpdateAddress from up to six address lines. It is shown as a link
        /// that raises AddressActivated.
        /// </summary>
        public string Address
        {
            get { return _address; }
            set
            {
                if (_address != value)
                {
                    _address = value;
                    OnPropertyChanged(() => Address);
                }
            }
        }

        /// <summary>
        /// Label of the connected work assignments command. LoadObjectAsync sets it with the count
        /// appended.
        /// </summary>
        public string ViewConnectedWAs
        {
            get { return _viewConnectedWAs; }
            set
            {
                if (_viewConnectedWAs != value)
                {
                    _viewConnectedWAs = value;
                    OnPropertyChanged(() => ViewConnectedWAs);
                }
            }
        }

        /// <summary>
        /// Formatted coordinates, or null when either coordinate is missing. While it is null or
        /// empty, UpdateFieldStates hides the coordinates link.
        /// </summary>
        public string LatitudeLongitude
        {
            get { return _latitudeLongitude; }
            set
            {
                if (_latitudeLongitude != value)
                {
                    _latitudeLongitude = value;
                    OnPropertyChanged(() => LatitudeLongitude);
                }
            }
        }

        /// <summary>
        /// Raised when either the address link or the coordinates link is tapped. Subscribers
        /// receive this instance as sender and EventArgs.Empty.
        /// </summary>
        public event EventHandler<EventArgs> AddressActivated;

        public ObjectDetailFormData(IDataHandler dataHandler,
                                    IUiController uiController, 
                                    IAppNavigationService appNavigationService, 
                                    IAppPermissions permissions,
                                    IDialogService dialogService)
        {
            // The services are stored before SetupForm is called, so any form setup that SetupForm
            // triggers can already use _uiController and _permissions.
            _dataHandler = dataHandler;
            _uiController = uiController;
            _appNavigationService = appNavigationService;
            _permissions = permissions;
            _dialogService = dialogService;

            SetupForm();
        }

        protected override Form OnSetupForm()
        {
            // Builds the form with fields bound to this instance. Field types are overridden
            // before the fields are added, so that the builder creates links and commands, and the
            // later casts to HyperlinkField and CommandField depend on that order.
            var fb = _uiController.CreateFormBuilder<ObjectDetailFormData>(this, ObjectDetailFormName);
            fb.OverrideFieldType(fb.Path(x => x.EObject.EquipmentObject.SupMchCode), typeof(HyperlinkField));
            fb.OverrideFieldType(fb.Path(x => x.Address), typeof(HyperlinkField));
            fb.OverrideFieldType(fb.Path(x => x.EObject.EquipmentObject.LocationMchCode), typeof(HyperlinkField));
            fb.OverrideFieldType(fb.Path(x => x.EObject.EquipmentObject.ToMchCode), typeof(HyperlinkField));
            fb.OverrideFieldType(fb.Path(x => x.EObject.EquipmentObject.FromMchCode), typeof(HyperlinkField));
            fb.OverrideFieldType(fb.Path(x => x.EObject.EquipmentObject.ProcessMchCode), typeof(HyperlinkField));
            fb.OverrideFieldType(fb.Path(x => x.EObject.EquipmentObject.CircuitMchCode), typeof(HyperlinkField));
            fb.OverrideFieldType(fb.Path(x => x.EObject.EquipmentObject.PipeMchCode), typeof(HyperlinkField));

            // Adds the object, criticality and address rows as read-only fields. The GetField
            // calls below look up fields created by these calls.
            fb.AddRowReadOnlyFields(x => x.EObject.EquipmentObject, true);
            fb.AddRowReadOnlyFields(x => x.EObject.EquipmentCriticality, false);
            fb.AddRowReadOnlyFields(x => x.EObject.EquipmentObjectAddress, false);
            fb.AddField(x => x.Address);
            // Makes the label property a CommandField before AddField creates it, so the cast on
            // the next line succeeds.
            fb.OverrideFieldType(fb.Path(x => x.ViewConnectedWAs), typeof(CommandField));
            _cmdHistoricalTasks = (CommandField)fb.AddField(x => x.ViewConnectedWAs);
            _cmdHistoricalTasks.Name = Resources.ConnectedWorkAssignments;
            // The command's Name replaces the bound label as the display name. The bound text with
            // the count still comes from ViewConnectedWAs.
            _cmdHistoricalTasks.Command = Command.FromMethod(OnViewConnectedWorkAssignmentsCommand);

            fb.OverrideFieldType(fb.Path(x => x.LatitudeLongitude), typeof(HyperlinkField));
            // The coordinates link runs the same handler as the address link, so both raise
            // AddressActivated.
            _cmdLatLong = (HyperlinkField)fb.AddField(x => x.LatitudeLongitude);
            _cmdLatLong.Name = Resources.ShortLatitudeLongitude;
            _cmdLatLong.Command = Command.FromMethod(OnAddressActivated);
            _cmdLatLong.Symbol = CommandSymbol.Chevron;

            // Headers for the basic layout. belongsToHeader is placed in the layout only when the
            // parent-objects behaviour is off.
            var locationHeader = fb.AddHeaderField(AddressLocationHeaderFieldId, Resources.Location);
            var infoHeader = fb.AddHeaderField(InfoHeaderFieldId, Resources.Info);
            var belongsToHeader = fb.AddHeaderField(BelongsToHeaderFieldId, Resources.BelongsTo);

            //Set names of the fields to be same as MEQ
            fb.GetField(fb.Path(x => x.EObject.EquipmentCriticality.Description)).Name = fb.GetField(fb.Path(x => x.EObject.EquipmentObject.Criticality)).Name;

            ((HyperlinkField)fb.GetField(fb.Path(x => x.EObject.EquipmentObject.SupMchCode))).Command = Command.FromAsyncMethod(OnOpenParentObjectDetails);

            // The address link is given a fixed display name, the address handler and a chevron
            // symbol, which matches the coordinates link.
            HyperlinkField address = (HyperlinkField)fb.GetField(fb.Path(x => x.Address));
            address.Name = Resources.Address;
            address.Command = Command.FromMethod(OnAddressActivated);
            address.Symbol = CommandSymbol.Chevron;

            // The phone number and email fields get content types matching their data: a phone
            // number and an email address.
            TextField phoneNo = (TextField)fb.AddField(x => x.EObject.EquipmentObjectAddress.PhoneNo);
            phoneNo.ContentType = ContentType.PhoneNumber;

            TextField email = (TextField)fb.AddField(x => x.EObject.EquipmentObjectAddress.Email);
            email.ContentType = ContentType.Email;

            // Each inner array is one row of the form, in display order. The MchLoc row holds two
            // fields, MchLoc and MchPos, side by side. The rows added below go after the identity,
            // location and info rows.
            List<string[]> layout = new List<string[]>()
            {
                new [] { fb.Path(x => x.EObject.EquipmentObject.MchCode) },
                new [] { fb.Path(x => x.EObject.EquipmentObject.MchName) },
                new [] { _cmdHistoricalTasks.Id },

                new [] { locationHeader.Id },
                new [] { fb.Path(x => x.Address) },
                new [] { fb.Path(x => x.EObject.EquipmentObjectAddress.Contact) },
                new [] { fb.Path(x => x.EObject.EquipmentObjectAddress.PhoneNo) },
                new [] { fb.Path(x => x.EObject.EquipmentObjectAddress.Email) },
                new [] { fb.Path(x => x.EObject.EquipmentObject.MchLoc), fb.Path(x => x.EObject.EquipmentObject.MchPos) },
                new []{ _cmdLatLong.Id },

                new [] { infoHeader.Id },
                new [] { fb.Path(x => x.EObject.EquipmentObject.MchTypeDesc) },
                new [] { fb.Path(x => x.EObject.EquipmentCriticality.Description) },
                new [] { fb.Path(x => x.EObject.EquipmentObject.GroupId) },
                new [] { fb.Path(x => x.EObject.EquipmentObject.GroupDesc) },
                new [] { fb.Path(x => x.EObject.EquipmentObject.CategoryId) },
                new [] { fb.Path(x => x.EObject.EquipmentObject.Type) },
                new [] { fb.Path(x => x.EObject.EquipmentObject.PartNo) },
                new [] { fb.Path(x => x.EObject.EquipmentObject.SerialNo) },
                new [] { fb.Path(x => x.EObject.EquipmentObject.ItemClassId) }
            };

            // Switches between two layouts. With the behaviour on, the form gets seven parent
            // sections, each with a header, code link, description and contract. With it off, the
            // form gets a belongs-to block with only the functional parent's code and name.
            if (Behaviours.DoesObjectDetailFormShowParentObjects)
            {
                fb.AddRowReadOnlyFields(x => x.EObject.EquipmentObject, true);

                // Only the parents header is marked as a section header. AddHeaderField returns a
                // Field, so the cast reaches HeaderField's IsSectionHeader.
                _parentsHeader = fb.AddHeaderField(ParentsHeaderFieldId, Resources.ObjectParents);

                (_parentsHeader as HeaderField).IsSectionHeader = true;
                _functionalHeader = fb.AddHeaderField(FunctionalHeaderFieldId, Resources.Functional);
                _locationHeader = fb.AddHeaderField(LocationHeaderFieldId, Resources.Location);
                _toHeader = fb.AddHeaderField(ToHeaderFieldId, Resources.To);
                _fromHeader = fb.AddHeaderField(FromHeaderFieldId, Resources.From);
                _processHeader = fb.AddHeaderField(ProcessHeaderFieldId, Resources.Process);
                _pipeHeader = fb.AddHeaderField(PipeHeaderHeaderFieldId, Resources.PipeSystem);
                _circuitHeader = fb.AddHeaderField(CircuitHeaderFieldId, Resources.Electrical);

                // The description and contract fields are kept so that UpdateFieldStates can hide
                // them together with their section's header and link.
                _supMchDescription = fb.GetField(fb.Path(x => x.EObject.EquipmentObject.SupMchName));
                _mchLocationDescription = fb.GetField(fb.Path(x => x.EObject.EquipmentObject.MchLocationDescription));
                _mchToDescription = fb.GetField(fb.Path(x => x.EObject.EquipmentObject.MchToDescription));
                _mchFromDescription = fb.GetField(fb.Path(x => x.EObject.EquipmentObject.MchFromDescription));
                _mchProcessDescription = fb.GetField(fb.Path(x => x.EObject.EquipmentObject.MchProcessDescription));
                _mchCircuitDescription = fb.GetField(fb.Path(x => x.EObject.EquipmentObject.MchCircuitDescription));
                _mchPipeDescription = fb.GetField(fb.Path(x => x.EObject.EquipmentObject.MchPipesystemDescription));

                _supContract = fb.GetField(fb.Path(x => x.EObject.EquipmentObject.SupContract));
                _locationContract = fb.GetField(fb.Path(x => x.EObject.EquipmentObject.LocationContract));
                _toContract = fb.GetField(fb.Path(x => x.EObject.EquipmentObject.ToContract));
                _fromContract = fb.GetField(fb.Path(x => x.EObject.EquipmentObject.FromContract));
                _processContract = fb.GetField(fb.Path(x => x.EObject.EquipmentObject.ProcessContract));
                _circuitContract = fb.GetField(fb.Path(x => x.EObject.EquipmentObject.CircuitContract));
                _pipeContract = fb.GetField(fb.Path(x => x.EObject.EquipmentObject.PipeContract));

                _supMchCodeField = (HyperlinkField)fb.GetField(fb.Path(x => x.EObject.EquipmentObject.SupMchCode));
                // This replaces the command given to SupMchCode earlier in OnSetupForm. With
                // parent objects shown, the link goes through NavigateToParentObject and carries
                // StructureType.Function. Otherwise it keeps OnOpenParentObjectDetails, which
                // passes no structure type.
                _supMchCodeField.Command = Command.FromAsyncMethod(OnOpenFunctionalParentDetails);

                // Each parent link gets its own handler, and the handler passes the matching
                // StructureType to NavigateToParentObject.
                _locationMchCodeField = (HyperlinkField)fb.GetField(fb.Path(x => x.EObject.EquipmentObject.LocationMchCode));
                _locationMchCodeField.Command = Command.FromAsyncMethod(OnOpenLocationMchCodeActivated);

                _toMchCodeField = (HyperlinkField)fb.GetField(fb.Path(x => x.EObject.EquipmentObject.ToMchCode));
                _toMchCodeField.Command = Command.FromAsyncMethod(OnOpenToMchCodeActivated);

                _fromMchCodeField = (HyperlinkField)fb.GetField(fb.Path(x => x.EObject.EquipmentObject.FromMchCode));
                _fromMchCodeField.Command = Command.FromAsyncMethod(OnOpenFromMchCodeActivated);

                _processMchCodeField = (HyperlinkField)fb.GetField(fb.Path(x => x.EObject.EquipmentObject.ProcessMchCode));
                _processMchCodeField.Command = Command.FromAsyncMethod(OnOpenProcessMchCodeActivated);

                _circuitMchCodeField = (HyperlinkField)fb.GetField(fb.Path(x => x.EObject.EquipmentObject.CircuitMchCode));
                _circuitMchCodeField.Command = Command.FromAsyncMethod(OnOpenCircuitMchCodeActivated);

                _pipeMchCodeField = (HyperlinkField)fb.GetField(fb.Path(x => x.EObject.EquipmentObject.PipeMchCode));
                _pipeMchCodeField.Command = Command.FromAsyncMethod(OnOpenPipeMchCodeActivated);

                layout.AddRange(new[]
                                 {

                                new [] { _parentsHeader.Id },
                                new [] { _functionalHeader.Id },
                                new [] { fb.Path(x => x.EObject.EquipmentObject.SupMchCode) },
                                new [] { fb.Path(x => x.EObject.EquipmentObject.SupMchName) },
                                new [] { fb.Path(x => x.EObject.EquipmentObject.SupContract) },
                                new [] { _locationHeader.Id },
                                new [] { fb.Path(x => x.EObject.EquipmentObject.LocationMchCode) },
                                new [] { fb.Path(x => x.EObject.EquipmentObject.MchLocationDescription) },
                                new [] { fb.Path(x => x.EObject.EquipmentObject.LocationContract) },
                                new [] { _toHeader.Id },
                                new [] { fb.Path(x => x.EObject.EquipmentObject.ToMchCode) },
                                new [] { fb.Path(x => x.EObject.EquipmentObject.MchToDescription) },
                                new [] { fb.Path(x => x.EObject.EquipmentObject.ToContract) },
                                new [] { _fromHeader.Id },
                                new [] { fb.Path(x => x.EObject.EquipmentObject.FromMchCode) },
                                new [] { fb.Path(x => x.EObject.EquipmentObject.MchFromDescription) },
                                new [] { fb.Path(x => x.EObject.EquipmentObject.FromContract) },
                                new [] { _processHeader.Id },
                                new [] { fb.Path(x => x.EObject.EquipmentObject.ProcessMchCode) },
                                new [] { fb.Path(x => x.EObject.EquipmentObject.MchProcessDescription) },
                                new [] { fb.Path(x => x.EObject.EquipmentObject.ProcessContract) },
                                new [] { _pipeHeader.Id },
                                new [] { fb.Path(x => x.EObject.EquipmentObject.PipeMchCode) },
                                new [] { fb.Path(x => x.EObject.EquipmentObject.MchPipesystemDescription) },
                                new [] { fb.Path(x => x.EObject.EquipmentObject.PipeContract) },
                                new [] { _circuitHeader.Id },
                                new [] { fb.Path(x => x.EObject.EquipmentObject.CircuitMchCode) },
                                new [] { fb.Path(x => x.EObject.EquipmentObject.MchCircuitDescription) },
                                new [] { fb.Path(x => x.EObject.EquipmentObject.CircuitContract) }
                            });
            }
            else
            {
                // Without parent sections, the SupMchCode link keeps the OnOpenParentObjectDetails
                // command set earlier in this method.
                layout.AddRange(new[]
                                {
                                new [] { belongsToHeader.Id },
                                new [] { fb.Path(x => x.EObject.EquipmentObject.SupMchCode) },
                                new [] { fb.Path(x => x.EObject.EquipmentObject.SupMchName) } 
                                });
            }          

            // The layout is applied, and then field states are set for the still-empty form.
            // EObject is null at this point, so the connected work assignments command and the
            // coordinates link start hidden, and in parent mode every parent section starts
            // visible.
            fb.SetLayout(layout.ToArray());
            UpdateFieldStates();

            return fb.Form;
        }

        /// <summary>
        /// Recomputes visibility from the current data. Both OnSetupForm and LoadObjectAsync call
        /// it. The parent-section fields are assigned only when the behaviour flag was on in
        /// OnSetupForm, so this method relies on the flag having the same value now.
        /// </summary>
        private void UpdateFieldStates()
        {
            // Requires a loaded object, the behaviour flag and the permission. Whether the command
            // can run is set separately, in LoadObjectAsync.
            _cmdHistoricalTasks.IsVisible = EObject != null && Behaviours.ShowHistorialWorkOrders && _permissions.CanUseHistoricalTasks();
            _cmdLatLong.IsVisible = !string.IsNullOrEmpty(LatitudeLongitude);

            if (Behaviours.DoesObjectDetailFormShowParentObjects)
            {
                // True when no parent code of any kind is set, which includes the case where no
                // object is loaded.
                var hasNoParents = (string.IsNullOrEmpty(EObject?.EquipmentObject?.SupMchCode) &&
                                    string.IsNullOrEmpty(EObject?.EquipmentObject?.LocationMchCode) &&
                                    string.IsNullOrEmpty(EObject?.EquipmentObject?.ToMchCode) &&
                                    string.IsNullOrEmpty(EObject?.EquipmentObject?.FromMchCode) &&
                                    string.IsNullOrEmpty(EObject?.EquipmentObject?.ProcessMchCode) &&
                                    string.IsNullOrEmpty(EObject?.EquipmentObject?.PipeMchCode) &&
                                    string.IsNullOrEmpty(EObject?.EquipmentObject?.CircuitMchCode));

                // A section shows when its own code is set, or when no section has a code, in
                // which case all seven show. For example, if only ToMchCode is set, only the To
                // section is visible. If no code is set at all, all seven sections are visible
                // with empty values.
                _functionalHeader.IsVisible = _supContract.IsVisible = _supMchDescription.IsVisible = _supMchCodeField.IsVisible = hasNoParents || !string.IsNullOrEmpty(EObject?.EquipmentObject?.SupMchCode);
                _locationHeader.IsVisible = _locationContract.IsVisible = _mchLocationDescription.IsVisible = _locationMchCodeField.IsVisible = hasNoParents || !string.IsNullOrEmpty(EObject?.EquipmentObject?.LocationMchCode);
                _toHeader.IsVisible = _toContract.IsVisible = _mchToDescription.IsVisible = _toMchCodeField.IsVisible = hasNoParents || !string.IsNullOrEmpty(EObject?.EquipmentObject?.ToMchCode);
                _fromHeader.IsVisible = _fromContract.IsVisible = _mchFromDescription.IsVisible = _fromMchCodeField.IsVisible = hasNoParents || !string.IsNullOrEmpty(EObject?.EquipmentObject?.FromMchCode);
                _processHeader.IsVisible = _processContract.IsVisible = _mchProcessDescription.IsVisible = _processMchCodeField.IsVisible = hasNoParents || !string.IsNullOrEmpty(EObject?.EquipmentObject?.ProcessMchCode);
                _pipeHeader.IsVisible = _pipeContract.IsVisible = _mchPipeDescription.IsVisible = _pipeMchCodeField.IsVisible = hasNoParents || !string.IsNullOrEmpty(EObject?.EquipmentObject?.PipeMchCode);
                _circuitHeader.IsVisible = _circuitContract.IsVisible = _mchCircuitDescription.IsVisible = _circuitMchCodeField.IsVisible = hasNoParents || !string.IsNullOrEmpty(EObject?.EquipmentObject?.CircuitMchCode);
            }
        }

        /// <summary>
        /// Loads the object and fills every value derived from it. UpdateFieldStates runs only
        /// after LatitudeLongitude is set, so visibility reflects the new coordinates.
        /// </summary>
        public async Task LoadObjectAsync(string mchContract, string mchCode)
        {
            // The EObject setter raises the property change that refreshes the bound fields.
            EObject = await _dataHandler.GetObjectDetailsAsync(mchContract, mchCode);
            // When the object or its address is missing, UpdateAddress leaves Address unchanged.
            UpdateAddress();
            // The count is 0 when there is no object row. That 0 also disables the command, on the
            // last line of this method.
            var hisCount = EObject != null && EObject.EquipmentObject != null ? await _dataHandler.GetObjectRowKeyConnectedMobileObjectEisCount(EObject.EquipmentObject.ObjectRowKey) : 0;            
            // Produces the resource text followed by the count in brackets, for example "<text>
            // (3)".
            ViewConnectedWAs = string.Format("{0} ({1})", Resources.ConnectedWorkAssignments, hisCount);

            // Coordinates are shown only when both values are present. If either is missing,
            // LatitudeLongitude becomes null, which hides the link.
            if (EObject?.EquipmentObject?.Latitude != null && EObject?.EquipmentObject?.Longitude != null)
            {
                var lat = EObject.EquipmentObject.Latitude.Value;
                var lon = EObject.EquipmentObject.Longitude.Value;
                // Both values are passed through RoundTo(8) before the resource format string is
                // applied.
                LatitudeLongitude = string.Format(Resources.LatitudeLongitudeFormat, lat.RoundTo(8), lon.RoundTo(8));
            }
            else
            {
                LatitudeLongitude = null;
            }

            UpdateFieldStates();
            // With a count of 0, the command can still be visible when the flag and the permission
            // allow it, but it cannot run.
            _cmdHistoricalTasks.CanExecute = (hisCount > 0);
        }

        /// <summary>
        /// Shared navigation for the parent links. It picks the contract and code pair that matches
        /// the structure type, checks that the object exists locally, and either opens its detail
        /// form with the structure type attached or shows an alert.
        /// </summary>
        private async Task NavigateToParentObject(StructureType structureType, EquipmentObjectRow equipmentObject)
        {
            if (equipmentObject == null)
                return;

            string contract = null;
            string mchCode = null;

            // A structure type without a case here leaves contract and code null, and the method
            // then returns without doing anything.
            switch (structureType)
            {
                case StructureType.Function:
                    contract = equipmentObject.SupContract;
                    mchCode = equipmentObject.SupMchCode;
                    break;

                case StructureType.Location:
                    contract = equipmentObject.LocationContract;
                    mchCode = equipmentObject.LocationMchCode;
                    break;

                case StructureType.From:
                    contract = equipmentObject.FromContract;
                    mchCode = equipmentObject.FromMchCode;
                    break;

                case StructureType.To:
                    contract = equipmentObject.ToContract;
                    mchCode = equipmentObject.ToMchCode;
                    break;

                case StructureType.Process:
                    contract = equipmentObject.ProcessContract;
                    mchCode = equipmentObject.ProcessMchCode;
                    break;

                case StructureType.Pipe_System:
                    contract = equipmentObject.PipeContract;
                    mchCode = equipmentObject.PipeMchCode;
                    break;

                case StructureType.Electrical:
                    contract = equipmentObject.CircuitContract;
                    mchCode = equipmentObject.CircuitMchCode;
                    break;
            }

            // Returns silently when either half of the key is missing, so a parent code without a
            // contract does nothing.
            if (string.IsNullOrEmpty(contract) || string.IsNullOrEmpty(mchCode))
                return;

            var selObjExists = await _dataHandler.DoesEquipmentObjectExist(contract, mchCode);

            if (selObjExists)
            {
                // Passing structureType lets the opened detail form know which relation the user
                // followed.
                _appNavigationService.NavigateToObjectDetail(ObjectNavParam.FromObject(contract, mchCode, structureType));
            }
            else
            {
                // The alert has an empty title and only the "not available" message.
                await _dialogService.Alert(string.Empty, Resources.ObjectNotAvailable);
            }
        }

        /// <summary>
        /// Used in parent mode for the functional parent. The SupMchCode check only skips a null
        /// code, and NavigateToParentObject still rejects empty strings and a missing contract.
        /// </summary>
        private async Task OnOpenFunctionalParentDetails()
        {
            if (EObject.EquipmentObject != null && EObject.EquipmentObject.SupMchCode != null)
            {
                await NavigateToParentObject(StructureType.Function, EObject.EquipmentObject);
            }
        }

        /// <summary>
        /// Opens the location parent through the shared navigation with StructureType.Location.
        /// </summary>
        private async Task OnOpenLocationMchCodeActivated()
        {
            if (EObject.EquipmentObject != null && EObject.EquipmentObject.LocationMchCode != null)
            {
                await NavigateToParentObject(StructureType.Location, EObject.EquipmentObject);
            }
        }

        /// <summary>
        /// The handlers for To, From, Pipe, Circuit and Process each check that the object and
        /// their own code are present, then pass the matching StructureType.
        /// </summary>
        private async Task OnOpenToMchCodeActivated()
        {
            if (EObject != null && EObject.EquipmentObject != null && EObject.EquipmentObject.ToMchCode != null)
            {
                await NavigateToParentObject(StructureType.To, EObject.EquipmentObject);
            }
        }

        async Task OnOpenFromMchCodeActivated()
        {
            if (EObject != null && EObject.EquipmentObject != null && EObject.EquipmentObject.FromMchCode != null)
            {
                await NavigateToParentObject(StructureType.From, EObject.EquipmentObject);
            }
        }

        async Task OnOpenPipeMchCodeActivated()
        {
            if (EObject != null && EObject.EquipmentObject != null && EObject.EquipmentObject.PipeMchCode != null)
            {
                await NavigateToParentObject(StructureType.Pipe_System, EObject.EquipmentObject);
            }
        }

        async Task OnOpenCircuitMchCodeActivated()
        {
            if (EObject != null && EObject.EquipmentObject != null && EObject.EquipmentObject.CircuitMchCode != null)
            {
                await NavigateToParentObject(StructureType.Electrical, EObject.EquipmentObject);
            }
        }

        async Task OnOpenProcessMchCodeActivated()
        {
            if (EObject != null && EObject.EquipmentObject != null && EObject.EquipmentObject.ProcessMchCode != null)
            {
                await NavigateToParentObject(StructureType.Process, EObject.EquipmentObject);
            }
        }

        /// <summary>
        /// Checks the permission again when the command runs. Visibility alone is not the only
        /// gate.
        /// </summary>
        void OnViewConnectedWorkAssignmentsCommand()
        {
            if (EObject != null && _permissions.CanUseHistoricalTasks())
            {
                // The historical tasks screen is opened for this object's own contract and code.
                _appNavigationService.NavigateToHistoricalTasks(HistoricalExecutionInstancesNavParam.Create(EObject.EquipmentObject.Contract, EObject.EquipmentObject.MchCode));
            }
        }

        /// <summary>
        /// Used when parent sections are off. It does the same existence check as
        /// NavigateToParentObject for the functional parent, but navigates without a structure
        /// type.
        /// </summary>
        async Task OnOpenParentObjectDetails()
        {
            if (EObject.EquipmentObject != null && EObject.EquipmentObject.SupMchCode != null)
            {
                var selObjExists = await _dataHandler.DoesEquipmentObjectExist(EObject.EquipmentObject.SupContract, EObject.EquipmentObject.SupMchCode);

                if (selObjExists)
                {
                    _appNavigationService.NavigateToObjectDetail(ObjectNavParam.FromObject(EObject.EquipmentObject.SupContract, EObject.EquipmentObject.SupMchCode));
                }
                else
                {
                    await _dialogService.Alert(string.Empty, Resources.ObjectNotAvailable);
                }
            }
        }

        /// <summary>
        /// The form handles no address or map action itself. It only raises AddressActivated for
        /// subscribers.
        /// </summary>
        private void OnAddressActivated()
        {
            AddressActivated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Builds the address from the six address lines of the object's address row.
        /// Utils.GetFullAddressText does the combining.
        /// </summary>
        private void UpdateAddress()
        {
            if ((EObject != null) && (EObject.EquipmentObjectAddress != null))
            {
                LocationPartyAddressRow partyAdd = EObject.EquipmentObjectAddress;
                // The lines are passed in order from Address1 to Address6, including any that are
                // null or empty.
                String[] lines = { partyAdd.Address1, partyAdd.Address2, partyAdd.Address3,
                                                partyAdd.Address4, partyAdd.Address5, partyAdd.Address6 };
                Address = Utils.GetFullAddressText(lines);
            }
        }
    }
}
