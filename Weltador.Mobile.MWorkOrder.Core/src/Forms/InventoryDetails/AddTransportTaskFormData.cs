/*
 * Drives a form for adding one outgoing transport task line that moves a part from a warehouse
 * location to another location. The user picks a part through a lookup, which loads the inventory
 * part, resets the tracking values and decides which lot/batch and serial lookups are shown. Those
 * lookups narrow the row to one material location, and a separate lookup sets the destination
 * location. Each lookup does nothing until LoadNewTransportTask has attached a row, and every
 * change goes through the update handler. Validation checks the quantity against the selected
 * part's availability, and saving fills default values, submits the row, then starts a fresh blank
 * task.
 */
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Core.Utility;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI;
using WelriVio.UI;
using WelriVio.UI.Forms;
using WelriVio.UI.Fields;
using WelriVio.UI.Observables;
using WelriVio.UI.Services;
using WelriVio.UI.Summaries;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.InventoryDetails
{
	/// <summary>
	/// Holds the row being edited, plus the part and lookup selections that decide field
	/// visibility, required flags and the quantity limit.
	/// </summary>
	public class AddTransportTaskFormData : FormData
	{
		#region Fields & Properties

		/// <summary>
		/// Passed to CreateFormBuilder in OnSetupForm to identify this form's definition.
		/// </summary>
		private const string AddTransportTaskFormName = "AddTransportTask";

		private string _formTitleText;

		/// <summary>
		/// Set to Adding or Viewing by UpdateFormEditState, and to Editing whenever the attached
		/// row raises PropertyChanged.
		/// </summary>
		private EditingControlState _state;
		private OutgoingTransportTaskLineRow _outgoingStock;
		private InventoryPartRow _inventoryPart;
		/// <summary>
		/// Assigned only in ShowPartLookup, and raises no change notification; OnValidate reads its
		/// QtyAvailable as the upper bound for the quantity.
		/// </summary>
		private InventoryTaskLookupItem _inventoryPartSummary;
		private InventoryLocationSummary _inventoryLocationSummary;
		/// <summary>
		/// Kept apart from OutgoingStock.Quantity and copied into the row only in
		/// OnSaveChangesAsync.
		/// </summary>
		private double? _outgoingQuantity;

		private readonly IDataHandler _data;
		private readonly IUpdateHandler _updateHandler;
		private readonly IUiController _uiController;
		private readonly IAppLookupService _lookupService;
		private readonly IUser _user;

		// Field hooks
		private Field _partNoField;
		private LookupField _partLookupField;
		private Field _toLocationNoField;
		private LookupField _toLocationNoLookupField;
		private Field _conditionCodeField;
		private Field _lbNoField;
		private LookupField _lbNoLookupField;
		private Field _serialNoField;
		private LookupField _serialNoLookupField;
		private DoubleField _outgoingStockQuantityField;

		public string FormTitleText
		{
			get { return _formTitleText; }
			set
			{
				if (_formTitleText != value)
				{
					_formTitleText = value;
					OnPropertyChanged(() => FormTitleText);
				}
			}
		}

		public EditingControlState State
		{
			get { return _state; }
			// Also refreshes the title, which at present is the same text for every state.
			set
			{
				if (_state != value)
				{
					_state = value;
					OnPropertyChanged(() => State);
					UpdateFormTitleText();
				}
			}
		}

		public OutgoingTransportTaskLineRow OutgoingStock
		{
			get { return _outgoingStock; }
			private set
			{
				// Compares references, so assigning the same row instance again raises no
				// notification.
				if (!ReferenceEquals(_outgoingStock, value))
				{
					_outgoingStock = value;
					OnPropertyChanged(() => OutgoingStock);
				}
			}
		}

		public InventoryPartRow InventoryPart
		{
			get { return _inventoryPart; }
			set
			{
				if (!ReferenceEquals(_inventoryPart, value))
				{
					_inventoryPart = value;
					OnPropertyChanged(() => InventoryPart);
				}
			}
		}

		public InventoryTaskLookupItem InventoryPartSummary
		{
			get { return _inventoryPartSummary; }
		}

		public InventoryLocationSummary InventoryLocationSummary
		{
			get { return _inventoryLocationSummary; }
		}

		public double? OutgoingQuantity
		{
			get { return _outgoingQuantity; }
			set
			{
				if (_outgoingQuantity != value)
				{
					_outgoingQuantity = value;
					OnPropertyChanged(() => OutgoingQuantity);
				}
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Builds the form, but no row is loaded here; callers must use LoadNewTransportTask before
		/// the lookups do anything.
		/// </summary>
		public AddTransportTaskFormData(IDataHandler data, IUpdateHandler updateHandler, IUiController uiController, IAppLookupService lookupService, IUser user)
		{
			_data = data;
			_updateHandler = updateHandler;
			_uiController = uiController;
			_lookupService = lookupService;
			_user = user;
			UpdateFormTitleText();
			SetupForm();
			ReloadOnSave = true;
		}

		#endregion

		/// <summary>
		/// Subscribed only while a row is attached; any property change on the row marks the form
		/// as being edited and dirty.
		/// </summary>
		private void TransportTask_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			State = EditingControlState.Editing;
			HasChanges = true;
		}

		#region Form Setup

		protected override Form OnSetupForm()
		{
			var builder = _uiController.CreateFormBuilder<AddTransportTaskFormData>(this, AddTransportTaskFormName);
			// Registering the row fields first lets the GetField calls below find them by path.
			builder.AddRowFields(x => x.OutgoingStock); // Doing this explicitly since auto complete isn't working with added lookup/command fields
			builder.AddRowReadOnlyFields(x => x.InventoryPart); // Doing this explicitly since auto complete isn't working with added lookup/command fields
			builder.AddField(x => x.OutgoingQuantity);

			// The part lookup writes its selection through this backing field, and both fields are
			// required so a part must be chosen.
			_partNoField = builder.GetField(builder.Path<string>(x => x.OutgoingStock.PartNo));
			_partNoField.IsRequired = true;
			_partLookupField = builder.AddLookupField<InventoryTaskLookupItem>(Resources.Part, x => x.InventoryPartSummary, _uiController);
			_partLookupField.Command = Command.FromAsyncMethod(ShowPartLookup);
			_partLookupField.IsRequired = true;
			_partLookupField.BackingField = _partNoField;
			builder.GetField(builder.Path<string>(x => x.OutgoingStock.Description));
			// Read-only because the value comes from the part lookup or from
			// SelectMaterialLocation.
			builder.GetField(builder.Path<string>(x => x.OutgoingStock.FromLocationNo)).IsReadOnly = true;

			_toLocationNoField = builder.GetField(builder.Path<string>(x => x.OutgoingStock.ToLocationNo));
			// Never editable, so only ShowWarehouseLocationLookup can change the destination.
			_toLocationNoField.Editability = FieldEditability.Never;
			_toLocationNoLookupField = builder.AddLookupField<InventoryLocationSummary>(Resources.ToLocationNo, x => x.InventoryLocationSummary, _uiController);
			_toLocationNoLookupField.Command = Command.FromAsyncMethod(ShowWarehouseLocationLookup);
			_toLocationNoLookupField.BackingField = _toLocationNoField;
			_conditionCodeField = builder.GetField(builder.Path<string>(x => x.OutgoingStock.ConditionCode));
			// The quantity field is bound to the form's own OutgoingQuantity property, not to the
			// row's Quantity.
			_outgoingStockQuantityField = builder.GetField(builder.Path<double?>(x => x.OutgoingQuantity)) as DoubleField;
			_outgoingStockQuantityField.Name = Resources.Quantity;
			_outgoingStockQuantityField.IsReadOnly = false;
			_outgoingStockQuantityField.IsRequired = true;
			_lbNoField = builder.GetField(builder.Path<string>(x => x.OutgoingStock.LotBatchNo)); // Hooks into validation forcing lookup to be used
			_lbNoField.Editability = FieldEditability.Never;
			// The lot/batch and serial lookups bind straight to row paths rather than to summary
			// properties.
			_lbNoLookupField = builder.AddLookupField<string>(Resources.LotBatchNo, x => x.OutgoingStock.LotBatchNo);
			_lbNoLookupField.Command = Command.FromAsyncMethod(ShowLbNoLookup);
			_lbNoLookupField.BackingField = _lbNoField;
			_serialNoField = builder.GetField(builder.Path<string>(x => x.OutgoingStock.SerialNo)); // Hooks into validation forcing lookup to be used
			_serialNoField.Editability = FieldEditability.Never;
			_serialNoLookupField = builder.AddLookupField<string>(Resources.SerialNo, x => x.OutgoingStock.SerialNo);
			_serialNoLookupField.Command = Command.FromAsyncMethod(ShowSerialNoLookup);
			_serialNoLookupField.BackingField = _serialNoField;

			// These flags are only a starting point; UpdateFieldStates later resets the visibility
			// and required flags of the serial and lot/batch lookups.
			_toLocationNoField.IsRequired = true;
			_toLocationNoLookupField.IsRequired = true;
			_conditionCodeField.IsReadOnly = true;
			_conditionCodeField.IsRequired = false;
			_serialNoField.IsReadOnly = true;
			_serialNoField.IsRequired = false;
			_lbNoField.IsReadOnly = true;
			_lbNoField.IsRequired = false;

			// One field per layout row, in entry order: part, description, from location, to
			// location, quantity, condition code, lot/batch, serial.
			builder.SetLayout(new[] {
				new[] { _partLookupField.Id },
				new[] { builder.Path<string>(x => x.OutgoingStock.Description) },
				new[] { builder.Path<string>(x => x.OutgoingStock.FromLocationNo) },
				new[] { _toLocationNoLookupField.Id },
				new[] { _outgoingStockQuantityField.Id },
				new[] { builder.Path<string>(x => x.OutgoingStock.ConditionCode) },
				new[] { _lbNoLookupField.Id },
				new[] { _serialNoLookupField.Id }});

			return builder.Form;
		}

		private void UpdateFormEditState()
		{
			// A missing row counts as new, so the form shows Adding.
			bool isNew = (OutgoingStock == null || OutgoingStock.IsNew());
			State = isNew ? EditingControlState.Adding : EditingControlState.Viewing;
		}

		private void UpdateFieldStates()
		{
			// With no row the previous field states are kept unchanged.
			if (OutgoingStock == null)
				return;

			// If the part row could not be loaded but a part number exists, tracking is unknown,
			// so both the serial and the lot/batch lookups are shown as a fallback.
			bool canEditSerialNo = (InventoryPart == null && !String.IsNullOrEmpty(OutgoingStock.PartNo)); // Serial tracked
			bool serialVisible = ((InventoryPart != null && (InventoryPart.SerialTracking.HasValueCloseToNumber(1) || InventoryPart.EngSerialTracking.HasValueCloseToNumber(1))) || canEditSerialNo);
			_serialNoField.IsVisible = serialVisible;
			_serialNoLookupField.IsVisible = serialVisible;
			_serialNoLookupField.IsRequired = serialVisible;
			// Example: part with SerialTracking 1 shows the serial lookup as required and locks
			// quantity, which LoadPartAsync has already set to 1.
			_outgoingStockQuantityField.IsReadOnly = serialVisible; // Read only if serial tracked otherwise whatever user entered is the allocated amount

			bool canEditLbNo = (InventoryPart == null && !String.IsNullOrEmpty(OutgoingStock.PartNo)); // Lot/batch tracked
			bool lbVisible = ((InventoryPart != null && InventoryPart.LotBatchTracking.HasValueCloseToNumber(1)) || canEditLbNo);
			_lbNoField.IsVisible = lbVisible;
			_lbNoLookupField.IsVisible = lbVisible;
			_lbNoLookupField.IsRequired = lbVisible;

			_conditionCodeField.IsVisible = true;
		}

		private void UpdateFormTitleText()
		{
			FormTitleText = Resources.AddTransportTask;
		}

		#endregion

		#region Lookups

		/// <summary>
		/// Takes the item picked in ShowPartLookup and reloads the part row, resetting dependent
		/// values, only when something relevant changed; it always finishes by refreshing field
		/// states.
		/// </summary>
		private async Task LoadPartAsync(InventoryTaskLookupItem inventoryTaskItem)
		{
			if (OutgoingStock == null)
			{
				InventoryPart = null;
			}
			else
			{
				// Example: same part number but a lookup item at a different location still
				// reloads, which also clears the lot/batch and serial already chosen.
				if (InventoryPart == null || InventoryPart.PartNo != OutgoingStock.PartNo || inventoryTaskItem.LocaNo != OutgoingStock.FromLocationNo)
				{
					// Cleared before the await so the previous part is not shown while the new one
					// loads.
					InventoryPart = null;
					InventoryPart = await _data.GetInventoryPartAsync(inventoryTaskItem.Contract, inventoryTaskItem.PartNo);
					OutgoingStock.LotBatchNo = null;
					OutgoingStock.SerialNo = null;
					OutgoingStock.ConditionCode = null;
					OutgoingStock.WaivDevRejNo = null;
					OutgoingStock.EngChgLevel = null;
					OutgoingStock.HandlingUnitId = 0;
					OutgoingQuantity = null;

					if (InventoryPart != null)
					{
						// When condition codes are in use the code stays empty so it is chosen
						// through a material location lookup; otherwise it is taken from the
						// lookup item.
						if (InventoryPart.ConditionCodeUsage.HasValueCloseToNumber(1))
						{
							OutgoingStock.ConditionCode = null;
						}
						else
						{
							OutgoingStock.ConditionCode = inventoryTaskItem.ConditionCode;
						}

						if ((InventoryPart != null && (InventoryPart.SerialTracking.HasValueCloseToNumber(1) || InventoryPart.EngSerialTracking.HasValueCloseToNumber(1))))
						{
							// Selection of serial number dictates the quantity
							OutgoingQuantity = 1.0;
							OutgoingStock.Quantity = 1.0;
						}
						else
						{
							// Parts with no serial tracking are stored with "*" in the serial
							// field, and in the lot/batch field when not lot/batch tracked. This gives UpdateFieldStates a filled
							// value and OnSaveChangesAsync a value it will not overwrite.
							if (!InventoryPart.LotBatchTracking.HasValueCloseToNumber(1))
								OutgoingStock.LotBatchNo = "*";
							OutgoingStock.SerialNo = "*";
						}

						OutgoingStock.Description = InventoryPart.PartDesc;
						OutgoingStock.FromLocationNo = inventoryTaskItem.LocaNo;
						OutgoingStock.FromContract = InventoryPart.Contract;
						// The destination is reset because the warehouse lookup is scoped to
						// FromContract, which may just have changed.
						OutgoingStock.ToLocationNo = null;
					}
				}
			}

			UpdateFieldStates();
		}

		/// <summary>
		/// Match lot batch(es) based on part number and from warehouse location 
		/// </summary>
		private async Task ShowLbNoLookup()
		{
			// The filter comes from the current row with LotBatchNo cleared, so every lot/batch
			// for the part and location is offered, not only the current one. An unknown typed
			// value is written without narrowing the locations, a null pick clears the value, and
			// a picked item passes its locations to SelectMaterialLocation.
			if (OutgoingStock != null)
			{
				var filter = MaterialLocationFilter.FromOutgoingTaskLine(OutgoingStock);
				filter.LotBatchNo = null;
				var lookupResult = await _lookupService.LookupMaterialLocationLbNo(filter, OutgoingStock.LotBatchNo, true);
				if (!lookupResult.Canceled)
				{
					if (lookupResult.IsUnknown)
					{
						_lbNoField.Value = lookupResult.UnknownItem;
						SelectMaterialLocation(null);
					}
					else
					{
						if (lookupResult.Item == null)
						{
							_lbNoField.Value = null;
							SelectMaterialLocation(null);
						}
						else
						{
							_lbNoField.Value = lookupResult.Item.Value;
							SelectMaterialLocation(lookupResult.Item.Locations);
						}
					}
				}
			}
		}

		/// <summary>
		/// Match serial number(s) based on part number and from warehouse location 
		/// </summary>
		private async Task ShowSerialNoLookup()
		{
			// Mirrors ShowLbNoLookup for serial numbers, clearing SerialNo in the filter and
			// handling the same three outcomes.
			if (OutgoingStock != null)
			{
				var filter = MaterialLocationFilter.FromOutgoingTaskLine(OutgoingStock);
				filter.SerialNo = null;
				var lookupResult = await _lookupService.LookupMaterialLocationSerialNoExcludeOutgoingSerialNo(filter, OutgoingStock.SerialNo, true);
				if (!lookupResult.Canceled)
				{
					if (lookupResult.IsUnknown)
					{
						_serialNoField.Value = lookupResult.UnknownItem;
						SelectMaterialLocation(null);
					}
					else
					{
						if (lookupResult.Item == null)
						{
							_serialNoField.Value = null;
							SelectMaterialLocation(null);
						}
						else
						{
							_serialNoField.Value = lookupResult.Item.Value;
							SelectMaterialLocation(lookupResult.Item.Locations);
						}
					}
				}
			}
		}

		/// <summary>
		/// Exactly one candidate location copies all of its identifying values, including
		/// FromLocationNo, into the row. With several candidates only values shared by all of them
		/// are copied: locations with lot/batch A, A, A and serials 1, 2, 3 set LotBatchNo to A and
		/// leave SerialNo as it was. Null or empty input changes nothing but the field states.
		/// </summary>
		private void SelectMaterialLocation(IEnumerable<MobileMaterialLocationRow> possibleLocations)
		{
			if (OutgoingStock != null)
			{
				if (possibleLocations != null && possibleLocations.Count() == 1)
				{
					var location = possibleLocations.First();
					OutgoingStock.LotBatchNo = location.LbNo;
					OutgoingStock.SerialNo = location.SerialNo;
					OutgoingStock.EngChgLevel = location.EcLevel;
					OutgoingStock.WaivDevRejNo = location.WdrNo;
					OutgoingStock.FromLocationNo = location.LocaNo;
					OutgoingStock.ConditionCode = location.ConditionCode;
				}
				else if (possibleLocations != null && possibleLocations.Any())
				{
					// Multiple instances of each - automatically select a unique value since it's more efficient
					var lotBatchNos = possibleLocations.Select(x => x.LbNo).Distinct().ToArray();
					if (lotBatchNos.Length == 1)
						OutgoingStock.LotBatchNo = lotBatchNos[0];

					var serialNos = possibleLocations.Select(x => x.SerialNo).Distinct().ToArray();
					if (serialNos.Length == 1)
						OutgoingStock.SerialNo = serialNos[0];

					var conditionCodes = possibleLocations.Select(x => x.ConditionCode).Distinct().ToArray();
					if (conditionCodes.Length == 1)
						OutgoingStock.ConditionCode = conditionCodes[0];
				}
			}

			UpdateFieldStates();
		}

		private void LocationNo_ValueChanged(object sender, ValueChangedEventArgs e)
		{
		}

		/// <summary>
		/// Match part number and contract based on search input and all parts stored in database
		/// </summary>
		private async Task ShowPartLookup()
		{
			if (OutgoingStock != null)
			{
				// The summary is kept for the quantity check in OnValidate, the part number goes
				// into the backing field, and then the part row is loaded.
				var lookupResult = await _lookupService.LookupInventoryPart(null, false);
				if (!lookupResult.Canceled)
				{
					_inventoryPartSummary = lookupResult.Item;
					_partNoField.Value = lookupResult.Item.PartNo;
					await LoadPartAsync(lookupResult.Item);
				}
			}
		}

		/// <summary>
		/// Match warehouse locations based on search input and all warehouse locations stored in database
		/// </summary>
		private async Task ShowWarehouseLocationLookup()
		{
			if (OutgoingStock != null)
			{
				// Locations are limited to the row's FromContract, and the chosen location's
				// contract becomes ToContract.
				var lookupResult = await _lookupService.LookupWarehouseLocation(OutgoingStock.FromContract, false, null, false, false);
				if (!lookupResult.Canceled)
				{
					OutgoingStock.ToLocationNo = lookupResult.Item.LocationNo;
					OutgoingStock.ToContract = lookupResult.Item.Contract;
				}
			}
		}

		#endregion

		#region Save/Cancel

		/// <summary>
		/// Creates a new transport task
		/// </summary>
		public void LoadNewTransportTask()
		{
			// A new row starts with FromContract set to the user's contract and no inventory part.
			var item = new OutgoingTransportTaskLineRow();
			item.FromContract = _user.Contract;
			InitializeTransportTask(item, null);
		}

		private void InitializeTransportTask(OutgoingTransportTaskLineRow outgoingTask, InventoryPartRow part)
		{
			// The old row is unsubscribed first so clearing the form cannot mark it as being
			// edited.
			if (OutgoingStock != null)
				OutgoingStock.PropertyChanged -= TransportTask_PropertyChanged;

			// Pending changes of the previous row are dropped before the new one is attached, and
			// validation and the dirty flag are reset.
			_updateHandler.ForgetChanges();
			Form.ClearValidation();
			HasChanges = false;
			OutgoingStock = outgoingTask;
			InventoryPart = part;
			UpdateFormEditState();
			UpdateFieldStates();
			if (OutgoingStock != null)
			{
				// The handler is attached and the subscription added only after the state is
				// reset, so setup does not count as an edit.
				_updateHandler.Attach(OutgoingStock);
				OutgoingStock.PropertyChanged += TransportTask_PropertyChanged;
			}
		}

		protected override async Task OnSaveChangesAsync()
		{
			//
			// Populate remaining entries 
			//

			OutgoingStock.TransportTaskId = await _data.GetNextOutgoingTransportTaskLineTransportTaskId();
			// The task id and line number are fetched from the data handler at save time, not when
			// the row is created.
			OutgoingStock.LineNo = await _data.GetNextOutgoingTransportTaskLineNo(null);
			OutgoingStock.TransportTaskStatusDb = "CREATED";
			OutgoingStock.Destination = InventoryPartDestination.MoveToInventory;
			// An empty quantity is saved as 0.
			OutgoingStock.Quantity = OutgoingQuantity.GetValueOrDefault(0);

			if (String.IsNullOrEmpty(OutgoingStock.SerialNo))
				OutgoingStock.SerialNo = "*";

			// "*" marks a part with no serial; any real serial forces the quantity to 1, so serial
			// SN5 entered with quantity 3 is saved as 1.
			if (OutgoingStock.SerialNo != "*")
				OutgoingStock.Quantity = 1;

			if (OutgoingStock.ActivitySeq == null)
				OutgoingStock.ActivitySeq = 0;

			// Blank engineering change level defaults to "1", and the remaining blank identifiers
			// default to "*".
			if (String.IsNullOrEmpty(OutgoingStock.EngChgLevel))
				OutgoingStock.EngChgLevel = "1";

			if (String.IsNullOrEmpty(OutgoingStock.ConditionCode))
				OutgoingStock.ConditionCode = "*";

			if (String.IsNullOrEmpty(OutgoingStock.LotBatchNo))
				OutgoingStock.LotBatchNo = "*";

			if (String.IsNullOrEmpty(OutgoingStock.WaivDevRejNo))
				OutgoingStock.WaivDevRejNo = "*";

			//
			// Update database with data from form
			//

			await _updateHandler.SubmitChangesAsync();

			//
			// Create new transport task
			//

			LoadNewTransportTask();
		}

		protected override bool OnValidate()
		{
			// Clears earlier errors so each pass reports only the current problems, and checks
			// every rule instead of stopping at the first failure.
			Form.ClearValidation();
			bool isValid = true;

			if (!Form.ValidateRequiredFields(false))
				isValid = false;

			// An empty quantity counts as 0 and so fails the greater-than-zero rule.
			var quantity = OutgoingQuantity.GetValueOrDefault(0);
			if (quantity <= 0)
			{
				Form.SetFieldInvalid(_outgoingStockQuantityField, Resources.ValueNeedsToBeGreaterThanZero);
				Form.FocusOnField(_outgoingStockQuantityField);
				isValid = false;
			}

			if (_inventoryPartSummary != null)
			{
				// Missing availability counts as 0, so any positive quantity fails. Example:
				// available 5 and quantity 7 gives an error naming the quantity field and 5.
				var quantityAvailable = _inventoryPartSummary.QtyAvailable.GetValueOrDefault(0);
				if (quantityAvailable < quantity)
				{
					Form.SetFieldInvalid(_outgoingStockQuantityField, String.Format(Resources.CannotBeGreaterThan, _outgoingStockQuantityField.Name, quantityAvailable));
					Form.FocusOnField(_outgoingStockQuantityField);
					isValid = false;
				}
			}

			return isValid;
		}

		protected override void OnCancelChanges()
		{
			// The base class cancels first; then the part, row and quantity are cleared and a
			// blank task is loaded.
			base.OnCancelChanges();

			InventoryPart = null;
			OutgoingStock = null;
			OutgoingQuantity = null;
			LoadNewTransportTask();
		}

		#endregion
	}
}
