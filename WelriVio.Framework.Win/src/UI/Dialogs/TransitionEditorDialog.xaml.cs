/*
 * Shows an editable form for a failed transition and resends it with the edited values. The form
 * gets read-only rows for the transaction name and any error message, then a header. After that
 * comes one field per transition change, bound to that change's Value, so edits write straight
 * into the list that is later passed to Resend. HandleFailedTransition opens the dialog and
 * reports whether a resend succeeded.
 */
using WelriVio.Data.Transitions;
using WelriVio.Database;
using WelriVio.Framework.Data;
using WelriVio.UI.Controls;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Model;
using WelriVio.UI.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace WelriVio.Framework.UI.Dialogs
{
	public sealed partial class TransitionEditorDialog : Dialog
	{
		private TransitionData _transition;
		private IMetaModel _metaModel;
		private IUiMetaModel _uiMetaModel;
		private List<TransitionChange> _changes;

		public Form Form { get; set; }

		public TransitionEditorDialog(TransitionData transition, IMetaModel metaModel, IUiMetaModel uiMetaModel)
		{
			_transition = transition;
			_metaModel = metaModel;
			_uiMetaModel = uiMetaModel;
			// BuildUp runs before the form is built. SetupForm must run before
			// TransitionEditorForm.Form is assigned, because SetupForm creates Form.
			Resolver.BuildUp(this);
			InitializeComponent();
			SetupForm();
			TransitionEditorForm.Form = Form;
		}

		private void SetupForm()
		{
			Form = new Form();
			// An Insert operation opens the form in insert state; any other operation opens it in
			// update state.
			Form.EditState = _transition.TransitionRow.Operation == OperationType.Insert ? FieldEditState.Insert : FieldEditState.Update;
			Form.IsDesignerAllowed = false;
			var tranName = new TextField { Name = WelriVio.UI.Properties.Resources.Transaction, Value = _transition.GetTransitionName(_metaModel), IsReadOnly = true };
			Form.AllFields.Add(tranName);
			Form.Fields.Add(tranName);

			if (!string.IsNullOrEmpty(_transition.TransitionRow.ErrorMessage))
			{
				var errorMsg = new TextField { Name = WelriVio.UI.Properties.Resources.Error, Value = _transition.TransitionRow.ErrorMessage, IsReadOnly = true };
				Form.AllFields.Add(errorMsg);
				Form.Fields.Add(errorMsg);
			}

			var tranHeader = new HeaderField { Name = WelriVio.UI.Properties.Resources.TransactionData, Value = WelriVio.UI.Properties.Resources.TransactionData };
			Form.AllFields.Add(tranHeader);
			Form.Fields.Add(tranHeader);

			SetupTransitionValues();
		}

		private void SetupTransitionValues()
		{
			_changes = _transition.GetTransitionChanges().ToList();
			var fields = new List<Field>();
			var metaTable = _metaModel.GetTableFromServerName(_transition.TransitionRow.TableName);
			// Without server table metadata, every change falls back to a plain text field.
			var uiMetaTable = metaTable == null ? null : _uiMetaModel.GetTable(metaTable);

			foreach (var change in _changes)
			{
				Field valueField = null;
				// Uses the UI metadata member whose Name equals the change member's property name
				// to pick a typed field. A change without a Member gets a text field named after
				// its FieldName.
				var uiMetaDataMember = uiMetaTable == null || change.Member == null ? null : uiMetaTable.DataMembers.FirstOrDefault(x => x.Name == change.Member.PropertyName);
				if (uiMetaDataMember != null)
				{
					valueField = FormBuilder.CreateFieldForUiMetaDataMember(uiMetaDataMember);
				}
				else
				{
					valueField = new TextField { Name = change.FieldName };
				}
				
				valueField.Id = change.FieldName;
				// Binding to the change itself means edits land in _changes, which
				// AcceptButton_Click resends.
				valueField.SetBinding(change, nameof(change.Value));
				fields.Add(valueField);
			}

			// Value fields are added after the header, ordered by Label rather than by change
			// order.
			foreach (var field in fields.OrderBy(x => x.Label))
			{
				Form.AllFields.Add(field);
				Form.Fields.Add(field);
			}
		}

		private async void AcceptButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
		{
			// A failed resend shows its error and leaves the dialog open.
			try
			{
				if (_changes == null)
				{ // No overriding data edited/entered resend with defaults
					await _transition.Resend();
				}
				else
				{
					await _transition.Resend(_changes);
				}
				// Reached only when Resend did not throw; true becomes the dialog result.
				Close(true);
			}
			catch (Exception exception)
			{
				await Resolver.Resolve<IDialogService>().Alert(WelriVio.UI.Properties.Resources.Error, exception.Message);
			}
		}

		private void CancelButton_Click(object sender, Windows.UI.Xaml.RoutedEventArgs e)
		{
			Dismiss();
		}

		public static async Task<bool> HandleFailedTransition(TransitionData transition, IMetaModel metaModel, IUiMetaModel uiMetaModel)
		{
			var dialog = new TransitionEditorDialog(transition, metaModel, uiMetaModel);
			var result = await dialog.ShowAsync();
			// A dismissal, for example through Cancel, yields false; otherwise the result passed
			// to Close is returned.
			return result.Dismissed ? false : (bool)result.Result;
		}
	}
}
