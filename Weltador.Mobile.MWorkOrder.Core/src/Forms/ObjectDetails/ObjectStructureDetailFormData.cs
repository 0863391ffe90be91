/*
 * Builds a read-only detail form for one equipment object and lists its seven structural parent
 * links: functional, location, to, from, process, pipe system and electrical. Each link has a
 * header, a clickable code, a description and a contract. OnSetupForm creates the fields and the
 * layout. LoadObjectAsync fetches the object, then UpdateFieldStates decides which link groups are
 * visible. Tapping a code goes through a per-structure handler into NavigateToParentObject, which
 * checks that the target exists and then either navigates to its detail or shows an alert.
 */
using System;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using WelriVio.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Services;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.ObjectDetails
{
	/// <summary>
	/// Form data whose bound model is the Object property; all field paths start at
	/// Object.EquipmentObject.
	/// </summary>
	public class ObjectStructureDetailFormData : FormData
	{
		#region Constants

		/// <summary>
		/// Form name passed to CreateFormBuilder together with this instance.
		/// </summary>
		private const string ObjectStructureDetailFormName = "ObjectStructureDetail";
		/// <summary>
		/// Ids for the seven header fields created in OnSetupForm; each header's Id is also placed
		/// in the layout. The pipe constant's name differs from its value, and only the value
		/// reaches the builder.
		/// </summary>
		private const string FunctionalHeaderFieldId = "FunctionalHeader";
		private const string LocationHeaderFieldId = "LocationHeader";
		private const string ToHeaderFieldId = "ToHeader";
		private const string FromHeaderFieldId = "FromHeader";
		private const string ProcessHeaderFieldId = "ProcessHeader";
		private const string CircuitHeaderFieldId = "CircuitHeader";
		private const string PipeHeaderHeaderFieldId = "PipeHeader";

		#endregion Constants

		#region Private Members
		/// <summary>
		/// Backing field for Object; it stays null until something assigns Object, for example
		/// LoadObjectAsync.
		/// </summary>
		private Obj _object;

		/// <summary>
		/// Hyperlink fields are kept so OnSetupForm can attach their commands and UpdateFieldStates
		/// can toggle their visibility.
		/// </summary>
		private HyperlinkField _supMchCodeField;
		private HyperlinkField _locationMchCodeField;
		private HyperlinkField _toMchCodeField;
		private HyperlinkField _fromMchCodeField;
		private HyperlinkField _processMchCodeField;
		private HyperlinkField _circuitMchCodeField;
		private HyperlinkField _pipeMchCodeField;

		/// <summary>
		/// Header, description and contract fields, captured so UpdateFieldStates can show or hide
		/// each link group as a unit.
		/// </summary>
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
		/// Services supplied through the constructor; OnSetupForm reads _uiController, and the
		/// navigation handlers use _dataHandler, _appNavigationService and _dialogService.
		/// </summary>
		private readonly IDataHandler _dataHandler;
		private readonly WelriVio.Framework.UI.IUiController _uiController;
		private readonly IAppNavigationService _appNavigationService;
		private readonly IAppPermissions _permissions;
		private readonly IDialogService _dialogService;
		#endregion Private Members


		public Obj Object
		{
			get { return _object; }
			// Raises a property change only when a different reference is assigned; assigning the
			// same object again is silent.
			set
			{
				if (_object != value)
				{
					_object = value;
					OnPropertyChanged(() => Object);
				}
			}
		}

		public ObjectStructureDetailFormData(IDataHandler dataHandler, WelriVio.Framework.UI.IUiController uiController,
		                                     IAppNavigationService appNavigationService, IAppPermissions permissions,
		                                     IDialogService dialogService)
		{
			// Every service field is assigned before SetupForm runs, because the form-building
			// code in OnSetupForm depends on _uiController being set.
			_dataHandler = dataHandler;
			_uiController = uiController;
			_appNavigationService = appNavigationService;
			_permissions = permissions;
			_dialogService = dialogService;
			SetupForm();
		}

		protected override Form OnSetupForm()
		{
			// The builder is bound to this instance, so Path expressions resolve against the
			// Object property.
			var formBuilder = _uiController.CreateFormBuilder<ObjectStructureDetailFormData>(this, ObjectStructureDetailFormName);		

			//Hyerlink
			formBuilder.OverrideFieldType(formBuilder.Path(x => x.Object.EquipmentObject.SupMchCode), typeof(HyperlinkField));
			// These overrides make each parent-code property build as a HyperlinkField. The later
			// (HyperlinkField) casts rely on them; without an override, a cast would throw
			// InvalidCastException.
			formBuilder.OverrideFieldType(formBuilder.Path(x => x.Object.EquipmentObject.LocationMchCode), typeof(HyperlinkField));
			formBuilder.OverrideFieldType(formBuilder.Path(x => x.Object.EquipmentObject.ToMchCode), typeof(HyperlinkField));
			formBuilder.OverrideFieldType(formBuilder.Path(x => x.Object.EquipmentObject.FromMchCode), typeof(HyperlinkField));
			formBuilder.OverrideFieldType(formBuilder.Path(x => x.Object.EquipmentObject.ProcessMchCode), typeof(HyperlinkField));
			formBuilder.OverrideFieldType(formBuilder.Path(x => x.Object.EquipmentObject.CircuitMchCode), typeof(HyperlinkField));
			formBuilder.OverrideFieldType(formBuilder.Path(x => x.Object.EquipmentObject.PipeMchCode), typeof(HyperlinkField));

			//Create fields to the EquipmentObject.	
			formBuilder.AddRowReadOnlyFields((ObjectStructureDetailFormData x) => x.Object.EquipmentObject, true);

			//Create headers
			_functionalHeader = formBuilder.AddHeaderField(FunctionalHeaderFieldId, Localisation.Properties.Resources.Functional);
			// Headers are standalone fields that are not bound to the row; their Ids are used as
			// layout rows below.
			_locationHeader = formBuilder.AddHeaderField(LocationHeaderFieldId, Localisation.Properties.Resources.Location);
			_toHeader = formBuilder.AddHeaderField(ToHeaderFieldId, Localisation.Properties.Resources.To);
			_fromHeader = formBuilder.AddHeaderField(FromHeaderFieldId, Localisation.Properties.Resources.From);
			_processHeader = formBuilder.AddHeaderField(ProcessHeaderFieldId, Localisation.Properties.Resources.Process);
			_pipeHeader = formBuilder.AddHeaderField(PipeHeaderHeaderFieldId, Localisation.Properties.Resources.PipeSystem);
			_circuitHeader = formBuilder.AddHeaderField(CircuitHeaderFieldId, Localisation.Properties.Resources.Electrical);		

			//Properties
			_supMchDescription = formBuilder.GetField(formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.SupMchName));
			// Description fields come from the read-only row fields generated above, looked up by
			// property path.
			_mchLocationDescription = formBuilder.GetField(formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.MchLocationDescription));
			_mchToDescription = formBuilder.GetField(formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.MchToDescription));
			_mchFromDescription = formBuilder.GetField(formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.MchFromDescription));
			_mchProcessDescription = formBuilder.GetField(formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.MchProcessDescription));
			_mchCircuitDescription = formBuilder.GetField(formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.MchCircuitDescription));
			_mchPipeDescription = formBuilder.GetField(formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.MchPipesystemDescription));

			// Contract fields are looked up the same way; NavigateToParentObject needs each
			// contract together with its code.
			_supContract = formBuilder.GetField(formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.SupContract));
			_locationContract = formBuilder.GetField(formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.LocationContract));
			_toContract = formBuilder.GetField(formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.ToContract));
			_fromContract = formBuilder.GetField(formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.FromContract));
			_processContract = formBuilder.GetField(formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.ProcessContract));
			_circuitContract = formBuilder.GetField(formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.CircuitContract));
			_pipeContract = formBuilder.GetField(formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.PipeContract));

			//Hyperlink
			_supMchCodeField = (HyperlinkField)formBuilder.GetField(formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.SupMchCode));
			// Each hyperlink gets an async command bound to its own handler, which passes the
			// matching structure type on to NavigateToParentObject.
			_supMchCodeField.Command = Command.FromAsyncMethod(OnOpenFunctionalParentDetails);

			_locationMchCodeField = (HyperlinkField)formBuilder.GetField(formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.LocationMchCode));
			_locationMchCodeField.Command = Command.FromAsyncMethod(OnOpenLocationMchCodeActivated);

			_toMchCodeField = (HyperlinkField)formBuilder.GetField(formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.ToMchCode));
			_toMchCodeField.Command = Command.FromAsyncMethod(OnOpenToMchCodeActivated);

			_fromMchCodeField = (HyperlinkField)formBuilder.GetField(formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.FromMchCode));
			_fromMchCodeField.Command = Command.FromAsyncMethod(OnOpenFromMchCodeActivated);

			_processMchCodeField = (HyperlinkField)formBuilder.GetField(formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.ProcessMchCode));
			_processMchCodeField.Command = Command.FromAsyncMethod(OnOpenProcessMchCodeActivated);

			_circuitMchCodeField = (HyperlinkField)formBuilder.GetField(formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.CircuitMchCode));
			_circuitMchCodeField.Command = Command.FromAsyncMethod(OnOpenCircuitMchCodeActivated);

			_pipeMchCodeField = (HyperlinkField)formBuilder.GetField(formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.PipeMchCode));
			_pipeMchCodeField.Command = Command.FromAsyncMethod(OnOpenPipeMchCodeActivated);
		
			// Each row holds one field. The seven groups each run header, code, description,
			// contract. In the layout, pipe system comes before electrical, the reverse of the
			// field declaration order.
			formBuilder.SetLayout(new[]
			{
				new[] { _functionalHeader.Id },
				new[] { formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.SupMchCode) },				
				new[] { formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.SupMchName) },
				new[] { formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.SupContract) },			
				new[] { _locationHeader.Id },
				new[] { formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.LocationMchCode) },				
				new[] { formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.MchLocationDescription) },
				new[] { formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.LocationContract) },			
				new[] { _toHeader.Id },
				new[] { formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.ToMchCode) },				
				new[] { formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.MchToDescription) },
				new[] { formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.ToContract) },			
				new[] { _fromHeader.Id },
				new[] { formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.FromMchCode) },				
				new[] { formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.MchFromDescription) },
				new[] { formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.FromContract) },	
				new[] { _processHeader.Id },
				new[] { formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.ProcessMchCode) },				
				new[] { formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.MchProcessDescription) },
				new[] { formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.ProcessContract) },
				new[] { _pipeHeader.Id },
				new[] { formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.PipeMchCode) },				
				new[] { formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.MchPipesystemDescription) },
				new[] { formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.PipeContract) },
				new[] { _circuitHeader.Id },
				new[] { formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.CircuitMchCode) },				
				new[] { formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.MchCircuitDescription) },
				new[] { formBuilder.Path((ObjectStructureDetailFormData x) => x.Object.EquipmentObject.CircuitContract) }			
            });

			// Applies visibility once the fields exist. If Object is still null here, every ?.
			// chain yields null, so rootObject is true, hasSerialNo is false, and all seven groups
			// are shown.
			UpdateFieldStates();

			return formBuilder.Form;
		}

		private void UpdateFieldStates()
		{
			// True only when all seven parent codes are null or empty, that is, the object has no
			// structural parent of any kind.
			bool rootObject = string.IsNullOrEmpty(Object?.EquipmentObject?.SupMchCode) && string.IsNullOrEmpty(Object?.EquipmentObject?.LocationMchCode) &&
							  string.IsNullOrEmpty(Object?.EquipmentObject?.ToMchCode) && string.IsNullOrEmpty(Object?.EquipmentObject?.FromMchCode) &&
							  string.IsNullOrEmpty(Object?.EquipmentObject?.ProcessMchCode) && string.IsNullOrEmpty(Object?.EquipmentObject?.PipeMchCode) &&
							  string.IsNullOrEmpty(Object?.EquipmentObject?.CircuitMchCode);

			// A non-empty serial number hides every group except the functional one, whatever the
			// codes hold.
			bool hasSerialNo = !string.IsNullOrEmpty(Object?.EquipmentObject?.SerialNo);

			// The functional group ignores hasSerialNo: it shows for a root object or whenever
			// SupMchCode is set.
			_functionalHeader.IsVisible =
			_supMchCodeField.IsVisible = _supMchDescription.IsVisible = _supContract.IsVisible = rootObject || !string.IsNullOrEmpty(Object?.EquipmentObject?.SupMchCode);

			// The pattern repeats for the six other groups. With no serial number and only
			// LocationMchCode set, rootObject is false, so only the location group shows. Add a
			// serial number to that object and no group shows at all.
			_locationHeader.IsVisible =
			_locationMchCodeField.IsVisible = _mchLocationDescription.IsVisible = _locationContract.IsVisible = !hasSerialNo && (rootObject || !string.IsNullOrEmpty(Object?.EquipmentObject?.LocationMchCode));

			_toHeader.IsVisible =
			_toMchCodeField.IsVisible = _mchToDescription.IsVisible = _toContract.IsVisible = !hasSerialNo && (rootObject || !string.IsNullOrEmpty(Object?.EquipmentObject?.ToMchCode));

			_fromHeader.IsVisible =
			_fromMchCodeField.IsVisible = _mchFromDescription.IsVisible = _fromContract.IsVisible = !hasSerialNo && (rootObject || !string.IsNullOrEmpty(Object?.EquipmentObject?.FromMchCode));

			_processHeader.IsVisible =
			_processMchCodeField.IsVisible = _mchProcessDescription.IsVisible = _processContract.IsVisible = !hasSerialNo && (rootObject || !string.IsNullOrEmpty(Object?.EquipmentObject?.ProcessMchCode));

			_pipeHeader.IsVisible =
			_pipeMchCodeField.IsVisible = _mchPipeDescription.IsVisible = _pipeContract.IsVisible = !hasSerialNo && (rootObject || !string.IsNullOrEmpty(Object?.EquipmentObject?.PipeMchCode));

			_circuitHeader.IsVisible =
			_circuitMchCodeField.IsVisible = _mchCircuitDescription.IsVisible = _circuitContract.IsVisible = !hasSerialNo && (rootObject || !string.IsNullOrEmpty(Object?.EquipmentObject?.CircuitMchCode));
		}

		/// <summary>
		/// Object is assigned before UpdateFieldStates so visibility is computed from the fetched
		/// data. UpdateFieldStates runs even if the setter raised no change. If the lookup returns
		/// null, all groups become visible, as for a root object.
		/// </summary>
		public async Task LoadObjectAsync(string mchContract, string mchCode)
		{
			Object = await _dataHandler.GetObjectDetailsAsync(mchContract, mchCode);
			UpdateFieldStates();
		}

		/// <summary>
		/// Resolves the contract and code for one structure type from the row, then navigates to
		/// that parent's detail or tells the user it is unavailable.
		/// </summary>
		private async Task NavigateToParentObject(Data.Enumerations.StructureType structureType, Data.EquipmentObjectRow equipmentObject)
		{
			if (equipmentObject == null)
				return;

			string contract = null;
			string mchCode = null;

			// An enum value not listed here leaves contract and mchCode null, so the method
			// returns at the empty check without doing anything.
			switch (structureType)
			{
				case Data.Enumerations.StructureType.Function:
					contract = equipmentObject.SupContract;
					mchCode = equipmentObject.SupMchCode;
					break;

				case Data.Enumerations.StructureType.Location:
					contract = equipmentObject.LocationContract;
					mchCode = equipmentObject.LocationMchCode;
					break;

				case Data.Enumerations.StructureType.From:
					contract = equipmentObject.FromContract;
					mchCode = equipmentObject.FromMchCode;
					break;

				case Data.Enumerations.StructureType.To:
					contract = equipmentObject.ToContract;
					mchCode = equipmentObject.ToMchCode;
					break;

				case Data.Enumerations.StructureType.Process:
					contract = equipmentObject.ProcessContract;
					mchCode = equipmentObject.ProcessMchCode;
					break;

				case Data.Enumerations.StructureType.Pipe_System:
					contract = equipmentObject.PipeContract;
					mchCode = equipmentObject.PipeMchCode;
					break;

				case Data.Enumerations.StructureType.Electrical:
					contract = equipmentObject.CircuitContract;
					mchCode = equipmentObject.CircuitMchCode;
					break;
			}

			// Both values are needed to identify the parent; a code without a contract, or a
			// contract without a code, is ignored silently.
			if (string.IsNullOrEmpty(contract) || string.IsNullOrEmpty(mchCode))
				return;

			// The parent must exist locally before navigating. Otherwise an alert with an empty
			// title and the ObjectNotAvailable text is awaited instead.
			if (await _dataHandler.DoesEquipmentObjectExist(contract, mchCode))
			{
				// The structure type travels with the navigation parameters alongside the contract
				// and code.
				_appNavigationService.NavigateToObjectDetail(Data.NavParams.ObjectNavParam.FromObject(contract, mchCode, structureType));
			}
			else
			{
				await _dialogService.Alert(string.Empty, Localisation.Properties.Resources.ObjectNotAvailable);
			}
		}

		/// <summary>
		/// Guards only against null. An empty SupMchCode passes this check, but
		/// NavigateToParentObject then returns at its empty-string test, so the tap does nothing.
		/// </summary>
		private async Task OnOpenFunctionalParentDetails()
		{
			if (Object != null && Object.EquipmentObject != null && Object.EquipmentObject.SupMchCode != null)
			{
				await NavigateToParentObject(Data.Enumerations.StructureType.Function, Object.EquipmentObject);
			}
		}

		/// <summary>
		/// Same guard-then-delegate pattern as the functional handler, using the location code and
		/// StructureType.Location.
		/// </summary>
		private async Task OnOpenLocationMchCodeActivated()
		{
			if (Object != null && Object.EquipmentObject != null && Object.EquipmentObject.LocationMchCode != null)
			{
				await NavigateToParentObject(Data.Enumerations.StructureType.Location, Object.EquipmentObject);
			}
		}

		/// <summary>
		/// Passes StructureType.To, which makes NavigateToParentObject read ToContract and
		/// ToMchCode.
		/// </summary>
		private async Task OnOpenToMchCodeActivated()
		{
			if (Object != null && Object.EquipmentObject != null && Object.EquipmentObject.ToMchCode != null)
			{
				await NavigateToParentObject(Data.Enumerations.StructureType.To, Object.EquipmentObject);
			}
		}

		/// <summary>
		/// Passes StructureType.From, which makes NavigateToParentObject read FromContract and
		/// FromMchCode.
		/// </summary>
		private async Task OnOpenFromMchCodeActivated()
		{
			if (Object != null && Object.EquipmentObject != null && Object.EquipmentObject.FromMchCode != null)
			{
				await NavigateToParentObject(Data.Enumerations.StructureType.From, Object.EquipmentObject);
			}
		}
	
		/// <summary>
		/// The pipe hyperlink maps to StructureType.Pipe_System, which reads PipeContract and
		/// PipeMchCode.
		/// </summary>
		private async Task OnOpenPipeMchCodeActivated()
		{
			if (Object != null && Object.EquipmentObject != null && Object.EquipmentObject.PipeMchCode != null)
			{
				await NavigateToParentObject(Data.Enumerations.StructureType.Pipe_System, Object.EquipmentObject);
			}
		}

		/// <summary>
		/// The circuit hyperlink maps to StructureType.Electrical, which reads CircuitContract and
		/// CircuitMchCode.
		/// </summary>
		private async Task OnOpenCircuitMchCodeActivated()
		{
			if (Object != null && Object.EquipmentObject != null && Object.EquipmentObject.CircuitMchCode != null)
			{
				await NavigateToParentObject(Data.Enumerations.StructureType.Electrical, Object.EquipmentObject);
			}
		}

		/// <summary>
		/// Passes StructureType.Process, which makes NavigateToParentObject read ProcessContract
		/// and ProcessMchCode.
		/// </summary>
		private async Task OnOpenProcessMchCodeActivated()
		{
			if (Object != null && Object.EquipmentObject != null && Object.EquipmentObject.ProcessMchCode != null)
			{
				await NavigateToParentObject(Data.Enumerations.StructureType.Process, Object.EquipmentObject);
			}
		}
	}

}
