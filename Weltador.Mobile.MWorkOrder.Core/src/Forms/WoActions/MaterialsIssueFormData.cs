/*
 * Shows a dialog with one editable field, the quantity to issue, for a material requisition line.
 * LoadMaterial sets the line, clears pending changes and validation, then attaches the line to the
 * update handler and watches its property changes to set HasChanges. OnValidate runs the form's
 * required-field check and rejects a missing or zero quantity.
 */
using System.ComponentModel;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework.Data;
using WelriVio.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.Framework.UI;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.WoActions
{
    public class MaterialsIssueFormData : FormData
	{
		private const string IssueFormName = "MaterialIssueDialog";
		private readonly IUpdateHandler _updateHandler;

		private IUiController _uiController;

		private MobileMaterialReqLineRow _material;

		public MobileMaterialReqLineRow Material
		{
			get { return _material; }
			set
			{
				if (_material != value)
				{
					_material = value;
					OnPropertyChanged(() => Material);
				}
			}
		}

		public MaterialsIssueFormData(IUpdateHandler updateHandler, IUiController uiController)
		{
			_updateHandler = updateHandler;
			_uiController = uiController;

			SetupForm();
		}

		protected override Form OnSetupForm()
		{
			var builder = _uiController.CreateFormBuilder(this, IssueFormName);
			builder.AddRowFields(x => x.Material);

			// The field keeps its row binding but is labelled as the quantity to issue; it is the
			// only field in the layout.
			builder.GetField(builder.Path(x => x.Material.QtyToIssue)).Name = Resources.QuantityToIssue;

			builder.SetLayout(new[] {new[] { builder.Path(x => x.Material.QtyToIssue) }});
			builder.Form.IsDesignerAllowed = false;

			return builder.Form;
		}

		public void LoadMaterial(MobileMaterialReqLineRow mtr)
		{
			var mm = mtr;
			InitializeMaterial(mm);
		}

		private void InitializeMaterial(MobileMaterialReqLineRow mobileMaterialReqLine)
		{
			Material = mobileMaterialReqLine;

			if (Material != null)
			{
				// Removing the handler before adding it below keeps the row from being subscribed
				// twice when the same row is loaded again.
				Material.PropertyChanged -= Material_PropertyChanged;
			}

			// Pending changes and the HasChanges flag are reset before the row is attached, so the
			// dialog opens unchanged and the loaded row is tracked from then on.
			_updateHandler.ForgetChanges();

			Form.ClearValidation();
			HasChanges = false;

			if (Material != null)
			{
				_updateHandler.Attach(Material);
				Material.PropertyChanged += Material_PropertyChanged;
			}
		}

		private void Material_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			HasChanges = true;
		}

		protected override bool OnValidate()
		{		
			Form.ClearValidation();

			var result = true;

			if (!Form.ValidateRequiredFields(false))
			{
				result = false;
			}

			// A null or zero quantity marks the quantity field invalid and focuses it; for example
			// 0 fails and 3 passes.
			if (Material.QtyToIssue == null || Material.QtyToIssue == 0)
			{
				Form.SetFieldInvalid("Material.QtyToIssue", Resources.YouMustEnterQtyToIssue);
				Form.FocusOnField(Form.FindField(WelriVio.UI.Observables.ObservableBase.Path(() => Material.QtyToIssue)));
				result = false;
			}

			return result;
		}
	}
}
