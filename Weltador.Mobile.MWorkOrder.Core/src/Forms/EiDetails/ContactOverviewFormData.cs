/*
 * Loads the contact details for one task or one execution instance and shows them in a read-only
 * form with customer name, contact, phone number and a clickable address line. The constructor
 * builds the form once through OnSetupForm. Each load method then fetches an EiContact from the
 * data handler and passes it to InitializeWorkOrder, which copies its parts into the bindable
 * properties and locks the form again. Clearing the form or finding no data routes null through
 * the same method, so every property ends up empty. Tapping the address raises AddressActivated.
 * It carries task coordinates when the task has them, otherwise only the address row type name.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Events.Events;
using WelriVio.Framework.UI;
using WelriVio.UI.Fields;
using WelriVio.Utility;
using WelriVio.UI.Observables;
using WelriVio.UI.Forms;


namespace Weltador.Mobile.MWorkOrder.Core.Forms.EiDetails
{
	public class ContactOverviewFormData : EiFormData
	{
		public const string FormName = "EIContactOverview";
		private const string ContractHeaderFieldId = "ContractHeader";

		private ActiveWorkOrderRow _workOrder;
		public ActiveWorkOrderRow WorkOrder
		{
			get { return _workOrder; }
			set
			{
				// Change notification fires only when a different reference is assigned, so
				// assigning the same row twice raises no event.
				if (_workOrder != value)
				{
					_workOrder = value;
					OnPropertyChanged(() => WorkOrder);
				}
			}
		}

		private JtTaskAddressRow _address;
		public JtTaskAddressRow Address
		{
			get { return _address; }
			set
			{
				if (_address != value)
				{
					_address = value;
					OnPropertyChanged(() => Address);
					// AddressOverview is computed from Address, so it must be announced as changed
					// whenever Address changes or bound views keep the old text.
					OnPropertyChanged(() => AddressOverview);
				}
			}
		}

		private CustomerRow _customer;
		public CustomerRow Customer
		{
			get { return _customer; }
			set
			{
				if (_customer != value)
				{
					_customer = value;
					OnPropertyChanged(() => Customer);
				}
			}
		}

		private JtTaskRow _jtTask;
		public JtTaskRow JtTask
		{
			get { return _jtTask; }
			set
			{
				if (_jtTask != value)
				{
					_jtTask = value;
					OnPropertyChanged(() => JtTask);
				}
			}
		}

		private ScServiceContractRow _serviceContract;
		public ScServiceContractRow ServiceContract
		{
			get { return _serviceContract; }
			set
			{
				if (_serviceContract != value)
				{
					_serviceContract = value;
					OnPropertyChanged(() => ServiceContract);
				}
			}
		}

		private ObservableCollection<CustomerInfoAddressRow> _contactAddresses;
		public ObservableCollection<CustomerInfoAddressRow> ContactAddresses
		{
			get { return _contactAddresses; }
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
		/// Null when there is no address row; otherwise the six address lines are joined by
		/// Utils.GetFullAddressText.
		/// </summary>
		public string AddressOverview
		{
			get
			{
				return Address != null
					? Utils.GetFullAddressText(Address.Address1, Address.Address2, Address.Address3, Address.Address4, Address.Address5,
						Address.Address6)
					: null;
			}
		}

		/// <summary>
		/// Raised only by OnAddressActivated when the address hyperlink is used.
		/// </summary>
		public event EventHandler<LocationEventArgs> AddressActivated;

		private readonly IDataHandler _dataHandler;
		private readonly IUiController _uiController;

		private WorkTask _wo;

		/// <summary>
		/// The dependencies are assigned before SetupForm because OnSetupForm uses _uiController to
		/// create the form builder.
		/// </summary>
		public ContactOverviewFormData(IDataHandler dataHandler, IUiController uiController)
		{
			_dataHandler = dataHandler;
			_uiController = uiController;

			// ReSharper disable once DoNotCallOverridableMethodsInConstructor
			SetupForm();
		}

		protected override Form OnSetupForm()
		{
			var builder = _uiController.CreateFormBuilder(this, FormName);
			// The type override has to come before AddField, because the cast to HyperlinkField
			// below relies on the builder creating that field type.
			builder.OverrideFieldType(builder.Path(x => x.AddressOverview), typeof(HyperlinkField));

			builder.AddRowReadOnlyFields(x => x.WorkOrder, false);
			builder.AddRowReadOnlyFields(x => x.Customer);
			builder.AddRowReadOnlyFields(x => x.ServiceContract);
			builder.AddRowFields(x => x.Address);
			builder.AddRowFields(x => x.JtTask, false);

			var addressField = (HyperlinkField)builder.AddField(x => x.AddressOverview);
			addressField.Name = Localisation.Properties.Resources.Address;
			// Puts the hyperlink in the same group as the Address1 field, so the Address row
			// fields must already be added above or GetField finds nothing.
			addressField.Group = builder.GetField(builder.Path(x => x.Address.Address1)).Group;
			addressField.SetCommandAction(OnAddressActivated, false);
		    addressField.Symbol = WelriVio.UI.Fields.CommandSymbol.Map;

			builder.AddHeaderField(ContractHeaderFieldId, Localisation.Properties.Resources.Contract);
			builder.SetLayout(new[]
			{
				new[] { builder.Path(x => x.Customer.Name) },
				new[] { builder.Path(x => x.JtTask.Contact) },
				new[] { builder.Path(x => x.JtTask.ContactPhoneNo) },
				new[] { builder.Path(x => x.AddressOverview) }
			});

			return builder.Form;
		}

		/// <summary>
		/// Coordinates on the task win. For example, a task with HasLatLng true sends its latitude
		/// and longitude even when an address is also entered. With neither coordinates nor an
		/// entered address, no event is raised.
		/// </summary>
		private void OnAddressActivated()
		{
			if (JtTask != null && JtTask.HasLatLng)
			{
				AddressActivated?.Invoke(this, new LocationEventArgs(typeof(JtTaskRow).Name, JtTask?.Latitude, JtTask?.Longitude));
			}
			else if (Address != null && Address.HasAddressEntered())
			{
				AddressActivated?.Invoke(this, new LocationEventArgs(typeof(JtTaskAddressRow).Name));
			}
		}

		/// <summary>
		/// Passing null clears every property and leaves ContactAddresses as an empty collection
		/// rather than null.
		/// </summary>
		public override void Clear()
		{
			InitializeWorkOrder(null);
		}

		public override async Task LoadTaskAsync(long mobileWorkOrderSeq, long taskSeq)
		{
			var woContact = await _dataHandler.GetTaskContactAsync(mobileWorkOrderSeq, taskSeq);

			if (woContact == null)
			{
				InitializeWorkOrder(null);
				return;
			}

			_wo = woContact.WorkTask;
			// InitializeWorkOrder assigns the same JtTask again. The setter's reference check
			// means that second assignment raises no extra notification.
			JtTask = woContact?.JtTask;

			InitializeWorkOrder(woContact);
		}

		public override async Task LoadExecutionInstanceAsync(long mobileWorkOrderSeq, bool? isFormEditable = null)
		{
			var woContact = await _dataHandler.GetExecutionInstanceContactAsync(mobileWorkOrderSeq);

			// Unlike LoadTaskAsync, a contact without a WorkTask is also treated as no data.
			if (woContact == null || woContact.WorkTask == null)
			{
				InitializeWorkOrder(null);
				return;
			}

			_wo = woContact.WorkTask;
			JtTask = woContact?.JtTask;

			InitializeWorkOrder(woContact);
		}

		private void InitializeWorkOrder(EiContact woContact)
		{
			WorkOrder = woContact?.WorkTask?.ActiveWorkOrder;
			Customer = woContact?.Customer;
			JtTask = woContact?.JtTask;
			Address = woContact?.JtTaskAddress;
			ServiceContract = woContact?.ServiceContract;
			// Always a new collection, never null, so bindings can enumerate it without a null
			// check.
			ContactAddresses = woContact?.CustomerInfoAddresses == null ? new ObservableCollection<CustomerInfoAddressRow>() : new ObservableCollection<CustomerInfoAddressRow>(woContact.CustomerInfoAddresses);

			// After loading, the form counts as unchanged and is set back to read-only, whatever
			// edit state it had before.
			HasChanges = false;
			Form.EditState = FieldEditState.ReadOnly;
		}
	}
}
