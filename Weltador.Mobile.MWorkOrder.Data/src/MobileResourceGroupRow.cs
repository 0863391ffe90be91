/*
 * Holds one table row that ties a company, contract, employee number and person to a resource
 * group. The row also carries the group's description, an org code, a time type, and the resource
 * and parent-resource sequence numbers. Every setter calls the inherited SetProperty, with the
 * field by ref and the property name, only when != finds a change. Five string columns are
 * declared Mandatory, and a unique index spans seven columns: those five plus the two Int64
 * sequence numbers.
 */
using WelriVio.Data;
using System;

namespace Weltador.Mobile.MWorkOrder.Data
{
	/// <summary>
	/// Uniqueness needs all seven values together, so two rows may share a ResourceGroup when, for
	/// example, only EmpNo or ResourceSeq differs.
	/// </summary>
	[Table]
	[Index(Name = "ix_mobile_resource_group", Columns = "Company, Contract, EmpNo, PersonId, ResourceGroup, ResourceParentSeq, ResourceSeq", Unique = true)]
	public class MobileResourceGroupRow : RowBase
	{
		private String _company;
		private String _contract;
		private String _empNo;
		/// <summary>
		/// This is a string, not a bool, and this class puts no limit on the values it holds.
		/// </summary>
		private String _isPrimaryParentResource;
		private String _orgCode;
		private String _personId;
		private String _resourceGroup;
		private String _resourceGroupDescription;
		private Int64 _resourceParentSeq;
		private Int64 _resourceSeq;
		private String _timeTypeId;

		/// <summary>
		/// Mandatory is declared only on the five key strings; the setter itself accepts null and
		/// performs no check.
		/// </summary>
		[Column(Storage="_company", Mandatory=true)]
		public String Company
		{
			get { return this._company; }
			set
			{
				if (this._company != value)
				{
					base.SetProperty(ref this._company, value, "Company");
				}
			}
		}

		[Column(Storage="_contract", Mandatory=true)]
		public String Contract
		{
			get { return this._contract; }
			set
			{
				if (this._contract != value)
				{
					base.SetProperty(ref this._contract, value, "Contract");
				}
			}
		}

		[Column(Storage="_empNo", Mandatory=true)]
		public String EmpNo
		{
			get { return this._empNo; }
			set
			{
				if (this._empNo != value)
				{
					base.SetProperty(ref this._empNo, value, "EmpNo");
				}
			}
		}

		[Column(Storage="_isPrimaryParentResource")]
		public String IsPrimaryParentResource
		{
			get { return this._isPrimaryParentResource; }
			set
			{
				if (this._isPrimaryParentResource != value)
				{
					base.SetProperty(ref this._isPrimaryParentResource, value, "IsPrimaryParentResource");
				}
			}
		}

		[Column(Storage="_orgCode")]
		public String OrgCode
		{
			get { return this._orgCode; }
			set
			{
				if (this._orgCode != value)
				{
					base.SetProperty(ref this._orgCode, value, "OrgCode");
				}
			}
		}

		[Column(Storage="_personId", Mandatory=true)]
		public String PersonId
		{
			get { return this._personId; }
			set
			{
				if (this._personId != value)
				{
					base.SetProperty(ref this._personId, value, "PersonId");
				}
			}
		}

		[Column(Storage="_resourceGroup", Mandatory=true)]
		public String ResourceGroup
		{
			get { return this._resourceGroup; }
			set
			{
				if (this._resourceGroup != value)
				{
					base.SetProperty(ref this._resourceGroup, value, "ResourceGroup");
				}
			}
		}

		[Column(Storage="_resourceGroupDescription")]
		public String ResourceGroupDescription
		{
			get { return this._resourceGroupDescription; }
			set
			{
				if (this._resourceGroupDescription != value)
				{
					base.SetProperty(ref this._resourceGroupDescription, value, "ResourceGroupDescription");
				}
			}
		}

		/// <summary>
		/// This column is not marked Mandatory, but as an Int64 it cannot be null; it reads 0 until
		/// set, and 0 still counts as a key value.
		/// </summary>
		[Column(Storage="_resourceParentSeq")]
		public Int64 ResourceParentSeq
		{
			get { return this._resourceParentSeq; }
			set
			{
				if (this._resourceParentSeq != value)
				{
					base.SetProperty(ref this._resourceParentSeq, value, "ResourceParentSeq");
				}
			}
		}

		[Column(Storage="_resourceSeq")]
		public Int64 ResourceSeq
		{
			get { return this._resourceSeq; }
			set
			{
				// Setting ResourceSeq to its current number makes no SetProperty call.
				if (this._resourceSeq != value)
				{
					base.SetProperty(ref this._resourceSeq, value, "ResourceSeq");
				}
			}
		}

		/// <summary>
		/// The time type the group is reported with; outside the key.
		/// </summary>
		[Column(Storage="_timeTypeId")]
		public String TimeTypeId
		{
			get { return this._timeTypeId; }
			set
			{
				if (this._timeTypeId != value)
				{
					base.SetProperty(ref this._timeTypeId, value, "TimeTypeId");
				}
			}
		}
	}
}
