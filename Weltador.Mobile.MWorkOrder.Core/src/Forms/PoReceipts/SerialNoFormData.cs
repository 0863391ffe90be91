/*
 * Edits one received serial number row in a form whose fields come from ReceiveSerialRow, with an
 * optional lot/batch field and a condition code picked through a lookup. The constructor stores
 * the services and flags, creates an empty row and builds the form. Choosing a code in the lookup
 * writes it into the row's condition code field. A change listener on that field loads the
 * matching ConditionCodeRow, and the lookup field shows that row's summary. Validate runs the
 * form's required-field check and rejects a serial number that is already in the caller's set.
 */
using System;
using System.Collections.Generic;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using System.Threading.Tasks;
using WelriVio.Framework.UI;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.PoReceipts
{
	public class SerialNoFormData : FormData
	{
		private const string SerialFormName = "SerialNumber";

		private ReceiveSerialRow _serial;
		private ConditionCodeRow _conditionCode;
		private ConditionCodeSummary _conditionCodeSummary;

		private readonly IDataHandler _data;
		private readonly IUiController _uiController;
		private readonly IAppLookupService _lookupService;

		private Field _serialNoField;
		private Field _conditionCodeField;
		private LookupField _conditionCodeLookupField;

		private bool _lotTracking;
		private bool _conditionCodeEnabled;

		public ReceiveSerialRow Serial
		{
			get { return _serial; }
			set
			{
				if (_serial != value)
				{
					_serial = value;
					OnPropertyChanged(() => Serial);
				}
			}
		}

		public ConditionCodeRow ConditionCode
		{
			get { return _conditionCode; }
			set
			{
				if (_conditionCode != value)
				{
					_conditionCode = value;
					// The summary is rebuilt along with the row and both properties are announced,
					// so the lookup field bound to ConditionCodeSummary shows the new code;
					// setting null clears both.
					_conditionCodeSummary = value == null ? null : new ConditionCodeSummary(_conditionCode);
					
					OnPropertyChanged(() => ConditionCode);
					OnPropertyChanged(()=>ConditionCodeSummary);
				}
			}
		}

		public ConditionCodeSummary ConditionCodeSummary
		{
			get { return _conditionCodeSummary;}
		}

		internal SerialNoFormData(IDataHandler data, IUiController uiController, IAppLookupService lookupService, bool lotTracking, bool conditionCodeEnabled)
		{
			_data = data;
			_uiController = uiController;
			_lookupService = lookupService;
			_lotTracking = lotTracking;
			_conditionCodeEnabled = conditionCodeEnabled;

			// An empty row is created before SetupForm, so the form starts bound to a row rather
			// than to null.
			Serial = new ReceiveSerialRow();
			
			SetupForm();
		}

		protected override Form OnSetupForm()
		{
			var builder = _uiController.CreateFormBuilder(this, SerialFormName);
			builder.AddRowFields(x => x.Serial);
			builder.AddRowReadOnlyFields(x => x.ConditionCode);

		    _serialNoField = builder.GetField(builder.Path(x => x.Serial.SerialNo));
			_conditionCodeField = builder.GetField(builder.Path(x => x.Serial.ConditionCode));
			

			// The lookup field displays ConditionCodeSummary while wrapping _conditionCodeField,
			// which is the field that holds the code on the row.
			_conditionCodeLookupField = builder.AddLookupField(Resources.ConditionCode, x => x.ConditionCodeSummary, _uiController, _conditionCodeField);
			_conditionCodeLookupField.Command = Command.FromAsyncMethod(ShowConditionCodeLookup);

			builder.AddValueChangeListener(builder.Path(x => x.Serial.ConditionCode), ConditionCode_ValueChanged);
			builder.GetField(builder.Path(x => x.Serial.LotBatchNo)).IsVisible = _lotTracking;

			_conditionCodeField.IsVisible = _conditionCodeEnabled;
			// The lookup field copies the condition code field's visibility, so both follow the
			// conditionCodeEnabled flag.
			_conditionCodeLookupField.IsVisible = _conditionCodeField.IsVisible;


			// The layout has three rows: serial number, lot/batch number and the condition code
			// lookup. The raw condition code field appears only through the lookup.
			builder.SetLayout(new[] {new[] { builder.Path(x => x.Serial.SerialNo) },
							 new[] { builder.Path(x => x.Serial.LotBatchNo) },
							  new[] { _conditionCodeLookupField.Id }});

			builder.Form.IsDesignerAllowed = false;
			return builder.Form;
		}

		private async void ConditionCode_ValueChanged(object sender, WelriVio.UI.Observables.ValueChangedEventArgs e)
		{
			// Only changes reported with source Observer trigger a reload; changes from any other
			// source are ignored.
			if (e.Source == WelriVio.UI.Observables.ValueChangedSource.Observer)
			{
				await LoadConditionCodeAsync();
			}
		}

		private async Task LoadConditionCodeAsync()
		{
            if(Serial == null)
            {
                ConditionCode = null;
                return;
            }

			// The data handler is queried only when the cached row's code differs from the
			// serial's code. Setting null first clears the displayed summary while the fetch is
			// awaited.
			if (ConditionCode == null || ConditionCode.ConditionCode != Serial.ConditionCode)
			{
				ConditionCode = null;
				ConditionCode = await _data.GetConditionCodeAsync(Serial.ConditionCode);
			}
		}

		async Task ShowConditionCodeLookup()
		{
		    if (Serial != null)
			{
				var r = await _lookupService.LookupConditionCode(Serial.ConditionCode, true);
				if (!r.Canceled)
				{
					// The chosen item goes into the row's condition code field. Nothing changes
					// when the lookup is canceled or Serial is null.
					_conditionCodeField.Value = r.Item;
				}
			}
		}

		internal bool Validate(HashSet<string> alreadyReceivedSerials)
		{
			Form.ClearValidation();
			// Both checks always run, so required-field errors and a duplicate error can show
			// together; any failure makes the result false.
			var r = true;

			if (!Form.ValidateRequiredFields(false))
			{
				r = false;
			}

            // A null serial number skips the duplicate check. A match, judged by the set's own
            // comparer, marks the serial field invalid and moves focus to it.
            if (Serial.SerialNo != null && alreadyReceivedSerials.Contains(Serial.SerialNo))
			{
				Form.SetFieldInvalid(_serialNoField, Resources.SerialHasAlreadyBeenEntered);
				Form.FocusOnField(_serialNoField);
				r = false;
			}

			return r;
		}
	}
}
