/*
 * Maps a local table row for a material requisition header, keyed uniquely by its order number,
 * with an optional buyer; each setter forwards only a changed value to SetProperty and names the
 * property with nameof.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
	/// <summary>
	/// A material requisition header: its order number and its buyer.
	/// </summary>
	[Table]
	[Index(Name = "ix_maint_material_requisition", Columns = "MaintMaterialOrderNo", Unique = true)]
	public class MaintMaterialRequisitionRow : RowBase
	{
		private long _maintMaterialOrderNo;
		private string _buyer;

		/// <summary>
		/// Mandatory and unique through the index, so two headers cannot share an order number.
		/// </summary>
		[Column(Storage = "_maintMaterialOrderNo", Mandatory = true)]
		public long MaintMaterialOrderNo
		{
			get { return _maintMaterialOrderNo; }
			set
			{
				if (_maintMaterialOrderNo != value)
				{
					SetProperty(ref _maintMaterialOrderNo, value, nameof(MaintMaterialOrderNo));
				}
			}
		}

		[Column(Storage = "_buyer")]
		public string Buyer
		{
			get { return _buyer; }
			set
			{
				if (_buyer != value)
				{
					SetProperty(ref _buyer, value, nameof(Buyer));
				}
			}
		}
	}
}
