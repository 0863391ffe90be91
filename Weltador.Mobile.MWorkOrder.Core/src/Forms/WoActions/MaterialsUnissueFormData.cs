/*
 * Shows a dialog for returning issued material on a requisition line. It lists the issued quantity
 * and the quantity to unissue, which is stored in QtyToIssue. LoadMaterial sets the line, clears
 * pending changes, validation and HasChanges, and attaches the line to the update handler.
 * OnValidate checks required fields, then checks that the quantity to unissue is positive and no
 * more than the quantity issued.
 */
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework.Data;
using WelriVio.UI;
using WelriVio.UI.Fields;
using WelriVio.UI.Forms;
using WelriVio.UI.Services;
using WelriVio.Framework.UI;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.WoActions
{
	public class MaterialsUnissueFormData : FormData
	{
		private const string UnissueFormName = "MaterialUnIssueDialog";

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
		public MaterialsUnissueFormData(IUpdateHandler updateHandler, IUiController uiController)
		{
			_updateHandler = updateHandler;
			_uiController = uiController;
			SetupForm();
		}

		protected override Form OnSetupForm()
		{
			var builder = _uiController.CreateFormBuilder(this, UnissueFormName);
			builder.AddRowFields(x => x.Material);

			// The QtyToIssue field is relabelled as the quantity to unissue, so the same row
			// property serves both the issue and unissue dialogs.
			builder.GetField(builder.Path(x => x.Material.QtyToIssue)).Name = Resources.QuantityToUnIssue;

			// The issued quantity is listed first, as the limit for the entry below it.
			builder.SetLayout(new[] {new[] { builder.Path(x => x.Material.QtyIssued) },
			new[] { builder.Path(x => x.Material.QtyToIssue) }});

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

			// Pending changes and HasChanges are reset after the new row is set and before it is
			// attached, so the dialog opens unchanged.
			_updateHandler.ForgetChanges();

			Form.ClearValidation();
			HasChanges = false;
			if (Material != null)
			{
				_updateHandler.Attach(Material);
			}
		}

		protected override bool OnValidate()
		{
			Form.ClearValidation();

			var result = true;

			// The required-field check and the range check both run, so their errors can appear
			// together; either failure makes the result false.
			if (!Form.ValidateRequiredFields(false))
			{
				result = false;
			}

			// Valid range is 0 < QtyToIssue <= QtyIssued, e.g. with 5 issued, 1 to 5 pass and 0 or
			// 6 fail. A null on either side makes the lifted comparisons false, so nulls
			// are rejected explicitly.
			if (Material.QtyToIssue == null || Material.QtyIssued == null || Material.QtyToIssue > Material.QtyIssued || (Material.QtyToIssue <= 0))
			{
				Form.SetFieldInvalid("Material.QtyToIssue", Resources.UnIssueQuantityError);
				Form.FocusOnField(Form.FindField(WelriVio.UI.Observables.ObservableBase.Path(() => Material.QtyToIssue)));
				result = false;
			}

			return result;
		}
	}
}
