/*
 * Backs a contact form for a work order, showing the task, its address, the customer and the
 * service contract, and letting the user edit them. The form is built once from this object's own
 * properties. The load methods fetch an EiContact and hand it to InitializeData, which swaps in
 * the new rows and resets change tracking. It then registers the task and address rows with the
 * update handler and listens for their edits. Saving submits the tracked rows through the update
 * handler and reloads the execution instance, so the form always shows stored state afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Utility;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Events.Events;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Observables;
using WelriVio.UI.Services;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails
{
  public class ContactFormData : EiFormData, IAddressFormData
  {
    #region fields displayed in layout
    private WorkTask _wt;
    private JtTaskRow _jtTask;
    private JtTaskAddressRow _address;
    private CustomerRow _customer;
    private ScServiceContractRow _serviceContract;
    private ObservableCollection<CustomerInfoAddressRow> _contactAddresses;
    #endregion

    #region properties
    /// <summary>
    /// Each row property below raises a change notification only when a different object reference
    /// is assigned, so reassigning the same row is silent.
    /// </summary>
    public WorkTask WT
    {
      get
      {
        return _wt;
      }
      set
      {
        if (_wt != value)
        {
          _wt = value;
          OnPropertyChanged(() => WT);
        }
      }
    }
    public JtTaskRow JtTask
    {
      get
      {
        return _jtTask;
      }
      set
      {
        if (_jtTask != value)
        {
          _jtTask = value;
          OnPropertyChanged(() => JtTask);
        }
      }
    }
    public JtTaskAddressRow Address
    {
      get
      {
        return _address;
      }
      set
      {
        if (_address != value)
        {
          _address = value;
          OnPropertyChanged(() => Address);
        }
      }
    }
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
          _customer = value;
          OnPropertyChanged(() => Customer);
        }
      }
    }
    public ScServiceContractRow ServiceContract
    {
      get
      {
        return _serviceContract;
      }
      set
      {
        if (_serviceContract != value)
        {
          _serviceContract = value;
          OnPropertyChanged(() => ServiceContract);
        }
      }
    }
    /// <summary>
    /// InitializeData replaces this with a fresh collection on every load, so after any load it is
    /// empty rather than null when no addresses come back.
    /// </summary>
    public ObservableCollection<CustomerInfoAddressRow> ContactAddresses
    {
      get
      {
        return _contactAddresses;
      }
      set
      {
        if (_contactAddresses != value)
        {
          _contactAddresses = value;
          OnPropertyChanged(() => ContactAddresses);
        }
      }
    }
    /// <summary>
    /// Display text of the lookup field that wraps the customer number.
    /// </summary>
    public string CustomerSummary { get; private set; }
    #endregion

    #region events
    /// <summary>
    /// Raised by the map link command and carries either the task's coordinates or just the name of
    /// the row type that holds the address.
    /// </summary>
    public event EventHandler<LocationEventArgs> AddressActivated;
    #endregion

    /// <summary>
    /// Caption of the map link field; OnSetupForm turns this property into a command field.
    /// </summary>
    public string Location { get; } = Resources.ViewLocationOnMap;

    public ContactFormData(IDataHandler dataHandler, IUiController uiController, IUpdateHandler updateHandler, IAppPermissions permissions, 
      IUser userInfo, IDialogService dialogService, IAppLookupService lookupController)
    {
      _dataHandler = dataHandler;
      _uiController = uiController;
      _updateHandler = updateHandler;
      _permissions = permissions;
      _userInfo = userInfo;
      _dialogService = dialogService;
      _lookupController = lookupController;
      Title = Resources.Contact;
      SetupForm();
    }

    #region Form Data Abstractions
    /// <summary>
    /// The override is applied before the Location field is added, which is what makes the
    /// CommandField cast below valid.
    /// </summary>
    protected override Form OnSetupForm()
    {
      var formBuilder = _uiController.CreateFormBuilder<ContactFormData>(this, FormName);
      formBuilder.OverrideFieldType(formBuilder.Path(x => x.Location), typeof(CommandField));
      formBuilder.AddRowFields(x => x.Address);
      formBuilder.AddRowFields(x => x.JtTask, false);
      // Customer and service contract rows are shown read-only.
      formBuilder.AddRowReadOnlyFields(x => x.Customer, false);
      formBuilder.AddRowReadOnlyFields(x => x.ServiceContract, false);
      formBuilder.AddField(x => x.Location);

      _addressLine1 = formBuilder.GetField(formBuilder.Path(x => x.Address.Address1));
      _hlfCustomerName = formBuilder.GetField(formBuilder.Path(x => x.Customer.Name));

      // Header that starts the contract section in the layout.
      var contractSectionHeader = formBuilder.AddHeaderField(ContractHeaderFieldId, Resources.Contract);

      _locationMapLinkField = (CommandField)formBuilder.GetField(formBuilder.Path(x => x.Location));
      _locationMapLinkField.Command = Command.FromMethod(OnAddressActivated);
      // Visibility here depends only on permission; UpdateFieldStates also requires an address or
      // coordinates once data is loaded.
      _locationMapLinkField.IsVisible = _permissions.CanUseMap();
      _locationMapLinkField.Symbol = CommandSymbol.Map;

      // The contact, phone and customer number are display-only, and customer number changes go
      // through the lookup command. Of the address, only Address1 and Address2 stay editable.
      formBuilder.SetFieldEditability(formBuilder.Path(x => x.JtTask.Contact), FieldEditability.Never);
      formBuilder.SetFieldEditability(formBuilder.Path(x => x.JtTask.ContactPhoneNo), FieldEditability.Never);
      formBuilder.SetFieldEditability(formBuilder.Path(x => x.JtTask.CustomerNo), FieldEditability.Never);
      formBuilder.SetFieldEditability(formBuilder.Path(x => x.Address.ZipCode), FieldEditability.Never);
      formBuilder.SetFieldEditability(formBuilder.Path(x => x.Address.City), FieldEditability.Never);
      formBuilder.SetFieldEditability(formBuilder.Path(x => x.Address.State), FieldEditability.Never);
      formBuilder.SetFieldEditability(formBuilder.Path(x => x.Address.County), FieldEditability.Never);
      formBuilder.SetFieldEditability(formBuilder.Path(x => x.Address.CountryCode), FieldEditability.Never);

      var customerNumberField = formBuilder.GetField(formBuilder.Path(x => x.JtTask.CustomerNo));
      // Wraps the customer number field in a lookup field that displays CustomerSummary and opens
      // the customer lookup when activated.
      var customerNumberLookupField = formBuilder.AddLookupField(customerNumberField.Name, x => x.CustomerSummary, _uiController, customerNumberField);
      customerNumberLookupField.Command = Command.FromAsyncMethod(ShowCustomerLookupAsync);

      // Each inner array is one row of the layout, so the customer name sits beside the lookup and
      // the county sits beside the country code.
      formBuilder.SetLayout(new string[][]
       {
         new string[] { formBuilder.Path(x=>x.Customer.Name), customerNumberLookupField.Id },
         new string[] { formBuilder.Path(x=>x.JtTask.Contact), formBuilder.Path(x=>x.JtTask.ContactPhoneNo) },
         new string[] { formBuilder.Path(x=>x.Address.Address1) },
         new string[] { formBuilder.Path(x=>x.Address.Address2) },
         new string[] { formBuilder.Path(x=>x.Address.ZipCode) },
         new string[] { formBuilder.Path(x=>x.Address.City) },
         new string[] { formBuilder.Path(x=>x.Address.State) },
         new string[] { formBuilder.Path(x=>x.Address.County), formBuilder.Path(x=>x.Address.CountryCode) },
         new string[] { formBuilder.Path(x=>x.Location) },
         new string[] { contractSectionHeader.Id },
         new string[] { formBuilder.Path(x=>x.ServiceContract.ContractName) },
         new string[] { formBuilder.Path(x=>x.JtTask.ContractId) },
         new string[] { formBuilder.Path(x=>x.JtTask.LineNo) },
       });

      _customerNumber = formBuilder.GetField(formBuilder.Path(x => x.JtTask.CustomerNo));
      formBuilder.AddValueChangeListener(formBuilder.Path(x => x.JtTask.CustomerNo), CustomerNo_ValueChanged);

      return formBuilder.Form;
    }

    /// <summary>
    /// Starts from _editableForm, then forces read-only when there is no work task or it is on
    /// hold. It is also forced read-only when the task is not to-plan and its execution instance is
    /// completed, incompleted or cancelled. Example: _editableForm true, IsToPlan false, state
    /// Cancelled gives ReadOnly. With IsToPlan true the state is not checked.
    /// </summary>
    private void UpdateFormEditState()
    {
      Form.EditState = _editableForm ? FieldEditState.Update : FieldEditState.ReadOnly;

      if (WT == null
          || WT.IsOnHold
          || (!WT.IsToPlan
             && WT.JtExecutionInstance.Objstate.GetValueOrDefault().IsIn(
             JtExecutionInstanceStates.Completed,
             JtExecutionInstanceStates.Incompleted,
             JtExecutionInstanceStates.Cancelled)))
      {
        Form.EditState = FieldEditState.ReadOnly;
      }
    }

    /// <summary>
    /// Coordinates take precedence over the typed address. When neither is available no event is
    /// raised.
    /// </summary>
    private void OnAddressActivated()
    {
      if (JtTask != null && JtTask.HasLatLng)
      {
        AddressActivated?.Invoke(this, new LocationEventArgs(nameof(JtTaskRow), JtTask?.Latitude, JtTask?.Longitude));
      }
      else  if (Address != null && Address.HasAddressEntered())
      {
        AddressActivated?.Invoke(this, new LocationEventArgs(nameof(JtTaskAddressRow)));
      }
    }

    /// <summary>
    /// Only changes whose source is Observer set the flag; changes from other sources are ignored
    /// here.
    /// </summary>
    private void CustomerNo_ValueChanged(object sender, ValueChangedEventArgs e)
    {
      if (e.Source == ValueChangedSource.Observer)
      {
        _customerNoChanged = true;
      }
    }

    public override void Clear()
    {
      // Empties every row, and since there is no task or address nothing is attached to the update
      // handler.
      InitializeData(null);
    }

    public override async Task LoadTaskAsync(long mobileWorkOrderSeq, long taskSeq)
    {
      _wt = null;
      EiContact viewData = await _dataHandler.GetTaskContactAsync(mobileWorkOrderSeq, taskSeq);
      if (viewData == null)
      {
        InitializeData(null);
        return;
      }
      // Forms loaded for a single task are never editable.
      _editableForm = false;
      InitializeData(viewData);
    }

    public override async Task LoadExecutionInstanceAsync(long mobileWorkOrderSeq, bool? isFormEditable = default(bool?))
    {
      EiContact viewData = await _dataHandler.GetExecutionInstanceContactAsync(mobileWorkOrderSeq);
      if (viewData == null)
      {
        InitializeData(null);
        return;
      }
      // An explicit isFormEditable wins; otherwise the workflow decides whether the work task
      // allows the EDIT_WORK_ASSIGNMENT action.
      _editableForm = isFormEditable ?? await _dataHandler.IsActionAllowedByWorkflow(viewData.WorkTask, "EDIT_WORK_ASSIGNMENT");
      _wt = viewData.WorkTask;
      InitializeData(viewData);
    }

    /// <summary>
    /// Any property change on the attached task or address row marks the form dirty and rechecks
    /// whether the map link can show.
    /// </summary>
    private void Record_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      HasChanges = true;
      UpdateFieldStates();
    }

    private void UpdateFieldStates()
    {
      // The map link shows only when map use is permitted and there is an address or coordinates
      // to open.
      _locationMapLinkField.IsVisible = _permissions.CanUseMap() && ((Address != null && Address.HasAddressEntered()) || (JtTask != null && JtTask.HasLatLng));
    }

    /// <summary>
    /// Expects JtTask, Address and WT to be loaded, as each is dereferenced without a null check.
    /// </summary>
    protected override async Task OnSaveChangesAsync()
    {
      // Changing the customer of a task that has a contract needs confirmation. Declining reloads
      // the data and submits nothing.
      if (JtTask.ContractId != null && _customerNoChanged)
      {
        var confirmationMsg = string.Format(Resources.ChangingObject, _customerNumber.Name);
        if (!await _dialogService.Confirm(null, confirmationMsg, Resources.Yes, ConfirmationType.YesNo))
        {
          await CancelChangesAsync();
          return;
        }
      }
      // A newly created address that is still blank is detached so it is not submitted.
      if (Address.IsNew() && !Address.HasAddressEntered())
      {
        _updateHandler.Detach(Address);
      }
      await _updateHandler.SubmitChangesAsync();
      // Reloading afterwards clears HasChanges and the customer flag through InitializeData.
      await LoadExecutionInstanceAsync(WT.MobileWorkOrder.MobileWorkOrderSeq);
    }

    /// <summary>
    /// Validation here is limited to required fields.
    /// </summary>
    protected override bool OnValidate()
    {
      Form.ClearValidation();
      bool valid = true;

      if (!Form.ValidateRequiredFields())
        valid = false;

      return valid;
    }

    protected override async Task OnCancelChangesAsync()
    {
      // Reloading discards the edits, because InitializeData tells the update handler to forget
      // its changes.
      await LoadExecutionInstanceAsync(WT.MobileWorkOrder.MobileWorkOrderSeq);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// The lookup is seeded with the current customer and the task's site. A canceled lookup leaves
    /// everything unchanged, and a result with no item clears the customer.
    /// </summary>
    private async Task ShowCustomerLookupAsync()
    {
      if (JtTask == null)
      {
        return;
      }
      var result = await _lookupController.LookupCustomerNewWorkOrder(JtTask.CustomerNo, JtTask.Site, null, false);
      if (!result.Canceled)
      {
        // Set directly because this path changes the customer on purpose, whatever source the
        // value listener reports.
        _customerNoChanged = true;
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

    public override async Task<bool> ValidateForm()
    {
      return await ValidateAsync();
    }

    /// <summary>
    /// Handlers are removed from the outgoing rows first, so edits to old rows no longer mark this
    /// form as changed.
    /// </summary>
    private void InitializeData(EiContact eiContact)
    {
      if (JtTask != null)
      {
        JtTask.PropertyChanged -= Record_PropertyChanged;
      }
      if (Address != null)
      {
        Address.PropertyChanged -= Record_PropertyChanged;
      }
      WT = eiContact?.WorkTask;
      JtTask = eiContact?.JtTask;
      ServiceContract = eiContact?.ServiceContract;
      Customer = eiContact == null ? null : (eiContact.Customer ?? null );
      Address = eiContact == null ? null : (eiContact.JtTaskAddress ?? null);
      ServiceContract = eiContact == null ? null : (eiContact.ServiceContract ?? null);
      ContactAddresses = eiContact?.CustomerInfoAddresses == null ? new ObservableCollection<CustomerInfoAddressRow>() : new ObservableCollection<CustomerInfoAddressRow>(eiContact.CustomerInfoAddresses);
      // A task without an address gets a blank one tied to its TaskSeq, giving the address fields
      // a row to bind to. OnSaveChangesAsync later detaches it if it is still empty.
      if (Address == null && JtTask != null)
      {
        Address = new JtTaskAddressRow { TaskSeq = JtTask.TaskSeq };
      }
      Form.ClearValidation();
      _updateHandler.ForgetChanges();
      HasChanges = false;
      _customerNoChanged = false;

      // Edit state and field states are recomputed only after the rows are replaced, because both
      // read them.
      UpdateFormEditState();
      UpdateFieldStates();

      // Rows are attached and observed only when both exist, so a null load leaves nothing
      // tracked.
      if (JtTask != null && Address != null)
      {
        _updateHandler.Attach(JtTask);
        _updateHandler.Attach(Address);

        JtTask.PropertyChanged += Record_PropertyChanged;
        Address.PropertyChanged += Record_PropertyChanged;
      }
    }

    #endregion

    #region Private Fields
    /// <summary>
    /// Name given to the form builder when the form is created.
    /// </summary>
    public const string FormName = "EIContact";
    /// <summary>
    /// Id of the contract section header, referenced in the layout.
    /// </summary>
    private const string ContractHeaderFieldId = "ContractHeader";
    private readonly IDataHandler _dataHandler;
    private readonly IUiController _uiController;
    private readonly IUpdateHandler _updateHandler;
    private readonly IAppPermissions _permissions;
    private readonly IUser _userInfo;
    private readonly IDialogService _dialogService;
    private readonly IAppLookupService _lookupController;
    /// <summary>
    /// Its Name is inserted into the customer-change confirmation message.
    /// </summary>
    private Field _customerNumber;
    private Field _addressLine1;
    private bool _customerNoChanged;
    private bool _editableForm;
    private Field _hlfCustomerName;
    private CommandField _locationMapLinkField;

    #endregion
  }

  /// <summary>
  /// Shared base for the detail forms. Each form supplies a title, can load by task or by execution
  /// instance, can be cleared, and exposes validation through ValidateForm.
  /// </summary>
  public abstract class EiFormData : FormData
  {
    public const string TRUE = "TRUE";
    public const string FALSE = "FALSE";
    public string Title { get; protected set; }
    public abstract Task LoadTaskAsync(long mobileWorkOrderSeq, long taskSeq);
    public abstract Task LoadExecutionInstanceAsync(long mobileWorkOrderSeqS, bool? isFormEditable = null);
    public abstract void Clear();
    public virtual async Task<bool> ValidateForm()
    {
      return await ValidateAsync();
    }
  }

  /// <summary>
  /// Carries a set of customer addresses together with the command field they relate to.
  /// </summary>
  public class AddressEventArgs : EventArgs
  {
    public IEnumerable<CustomerInfoAddressRow> Addresses { get; private set; }
    public CommandField Field { get; private set; }
    public AddressEventArgs(IEnumerable<CustomerInfoAddressRow> addresses, CommandField field)
    {
      Addresses = addresses;
      Field = field;
    }
  }
}
