using System;
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
/// <summary>
/// Row of the local maintenance person table. Company and EmpNo together are unique, and both are
/// marked mandatory.
/// </summary>
[Table]
[Index(Name="ix_maint_person_employee", Columns="Company, EmpNo", Unique=true)]
public class MaintPersonEmployeeRow : RowBase
{
	/// <summary>
	/// Part of the unique key. Mandatory on the column, yet the field starts out null until it is
	/// set.
	/// </summary>
	private string _company;
	private string _contract;
	private string _defaultTimeType;
	private string _defaultTravelTimeType;
	/// <summary>
	/// Kept as a plain string instead of FndBoolean, so its values are compared as text, with case
	/// and spelling significant.
	/// </summary>
	private string _disableOperationCosts;
	private string _eMail;
	private string _empNo;
	private string _fax;
	private string _filterId;
	private string _intPhone;
	/// <summary>
	/// FndBoolean? allows three states. Null is different from an explicit false member.
	/// </summary>
	private FndBoolean? _mobUser;
	private MobileUserType? _mobUserType;
	private string _mobilePhone;
	private string _orgCode;
	private string _personSearchPhone;
	private FndBoolean? _primaryResource;
	private string _quickPhone;
	private string _remark;
	private long? _resourceSeq;
	private long? _travelResourceGroupSeq;
	private string _vendorNo;


	/// <summary>
	/// All columns start null, including the mandatory Company and EmpNo.
	/// </summary>
	public MaintPersonEmployeeRow()
	{	
	}

	

	/// <summary>Exposed as 'Company Id' property of the MaintPersonEmployee entity.</summary>
	/// <summary>Company to which this employee belongs.</summary>
	[Column(Storage="_company", Mandatory=true)]
	public string Company
	{
		get { return _company; }
		set 
		{ 
			// The equality guard means only real changes reach SetProperty and raise a
			// notification.
			if(_company != value)
			{
				SetProperty(ref this._company, value, "Company");
			}
		}
	}

	/// <summary>Exposed as 'Site' property of the MaintPersonEmployee entity.</summary>
	/// <summary>The site that the employee represents. The employee is on company payroll and at the same time only person in the organization assigned to the site.</summary>
	[Column(Storage="_contract")]
	public string Contract
	{
		get { return _contract; }
		set 
		{ 
			if(_contract != value)
			{
				SetProperty(ref this._contract, value, "Contract");
			}
		}
	}

	/// <summary>Exposed as 'Default Time Type' property of the MaintPersonEmployee entity.</summary>
	/// <summary>The default time type of this person.</summary>
	[Column(Storage="_defaultTimeType")]
	public string DefaultTimeType
	{
		get { return _defaultTimeType; }
		set 
		{ 
			if(_defaultTimeType != value)
			{
				SetProperty(ref this._defaultTimeType, value, "DefaultTimeType");
			}
		}
	}

	/// <summary>Exposed as 'Default Travel Time Type' property of the MaintPersonEmployee entity.</summary>
	/// <summary>User specified time type used as default for labor hours associated with travel activity.</summary>
	[Column(Storage="_defaultTravelTimeType")]
	public string DefaultTravelTimeType
	{
		get { return _defaultTravelTimeType; }
		set 
		{ 
			if(_defaultTravelTimeType != value)
			{
				SetProperty(ref this._defaultTravelTimeType, value, "DefaultTravelTimeType");
			}
		}
	}

	/// <summary>Exposed as 'Turn Off Operation Costs' property of the MaintPersonEmployee entity.</summary>
	/// <summary>Value will be set to True ('Y') if user doesn't want to report estimated and actual operation costs.</summary>
	[Column(Storage="_disableOperationCosts")]
	public string DisableOperationCosts
	{
		get { return _disableOperationCosts; }
		set 
		{ 
			if(_disableOperationCosts != value)
			{
				SetProperty(ref this._disableOperationCosts, value, "DisableOperationCosts");
			}
		}
	}

	/// <summary>Exposed as 'Email' property of the MaintPersonEmployee entity.</summary>
	/// <summary>Personnel's email address, for example, name@domain.domain.</summary>
	[Column(Storage="_eMail")]
	public string EMail
	{
		get { return _eMail; }
		set 
		{ 
			if(_eMail != value)
			{
				SetProperty(ref this._eMail, value, "EMail");
			}
		}
	}

	/// <summary>Exposed as 'Employee ID' property of the MaintPersonEmployee entity.</summary>
	/// <summary>An alphanumeric code that uniquely identifies the employee at the specified company.</summary>
	[Column(Storage="_empNo", Mandatory=true)]
	public string EmpNo
	{
		// EmpNo is a string, so "7" and "007" are different keys in the unique index.
		get { return _empNo; }
		set 
		{ 
			// Changing EmpNo or Company on a stored row changes its unique key, and it may then
			// clash with another stored row.
			if(_empNo != value)
			{
				SetProperty(ref this._empNo, value, "EmpNo");
			}
		}
	}

	/// <summary>Exposed as 'Fax' property of the MaintPersonEmployee entity.</summary>
	/// <summary>Personnel's fax number including country code and area code.</summary>
	[Column(Storage="_fax")]
	public string Fax
	{
		get { return _fax; }
		set 
		{ 
			if(_fax != value)
			{
				SetProperty(ref this._fax, value, "Fax");
			}
		}
	}

	/// <summary>Exposed as 'Filter' property of the MaintPersonEmployee entity.</summary>
	/// <summary>Specifies whether or not the user will have access to see the maintenance workbench filters.</summary>
	[Column(Storage="_filterId")]
	public string FilterId
	{
		get { return _filterId; }
		set 
		{ 
			if(_filterId != value)
			{
				SetProperty(ref this._filterId, value, "FilterId");
			}
		}
	}

	/// <summary>Exposed as 'Internal Phone' property of the MaintPersonEmployee entity.</summary>
	/// <summary>Personnel's internal phone number. Used when a crossbar switchboard is used to connect employees, for example, 521, where 5 is the numbers needed to get an external line out of the crossbar switchboard.</summary>
	[Column(Storage="_intPhone")]
	public string IntPhone
	{
		get { return _intPhone; }
		set 
		{ 
			if(_intPhone != value)
			{
				SetProperty(ref this._intPhone, value, "IntPhone");
			}
		}
	}

	/// <summary>Exposed as 'Mobile User' property of the MaintPersonEmployee entity.</summary>
	/// <summary>Indicating whether the user is a mobile user or not.</summary>
	[Column(Storage="_mobUser")]
	public FndBoolean? MobUser
	{
		get { return _mobUser; }
		set 
		{ 
			if(_mobUser != value)
			{
				SetProperty(ref this._mobUser, value, "MobUser");
			}
		}
	}

	/// <summary>Exposed as 'Mobile User Type' property of the MaintPersonEmployee entity.</summary>
	/// <summary>Mobile user type</summary>
	[Column(Storage="_mobUserType")]
	public MobileUserType? MobUserType
	{
		get { return _mobUserType; }
		set 
		{ 
			if(_mobUserType != value)
			{
				SetProperty(ref this._mobUserType, value, "MobUserType");
			}
		}
	}

	/// <summary>Exposed as 'Mobile Phone' property of the MaintPersonEmployee entity.</summary>
	/// <summary>The employee's mobile phone number.</summary>
	[Column(Storage="_mobilePhone")]
	public string MobilePhone
	{
		get { return _mobilePhone; }
		set 
		{ 
			if(_mobilePhone != value)
			{
				SetProperty(ref this._mobilePhone, value, "MobilePhone");
			}
		}
	}

	/// <summary>Exposed as 'Org Code' property of the MaintPersonEmployee entity.</summary>
	/// <summary>The maintenance organization that the employee is assigned to with the site in which the organization resides.</summary>
	[Column(Storage="_orgCode")]
	public string OrgCode
	{
		get { return _orgCode; }
		set 
		{ 
			if(_orgCode != value)
			{
				SetProperty(ref this._orgCode, value, "OrgCode");
			}
		}
	}

	/// <summary>Exposed as 'Personal Phone Search' property of the MaintPersonEmployee entity.</summary>
	/// <summary>Employee's phone number for the navigation button. (Personal Phone Navigation button).</summary>
	[Column(Storage="_personSearchPhone")]
	public string PersonSearchPhone
	{
		get { return _personSearchPhone; }
		set 
		{ 
			if(_personSearchPhone != value)
			{
				SetProperty(ref this._personSearchPhone, value, "PersonSearchPhone");
			}
		}
	}

	/// <summary>Exposed as 'Primary Resource' property of the MaintPersonEmployee entity.</summary>
	/// <summary>Boolean indicating whether the resource is the primary resource or alternate resource.</summary>
	[Column(Storage="_primaryResource")]
	public FndBoolean? PrimaryResource
	{
		get { return _primaryResource; }
		set 
		{ 
			if(_primaryResource != value)
			{
				// PrimaryResource uses FndBoolean? while DisableOperationCosts is a string. Code
				// reading these flags must handle each type on its own terms.
				SetProperty(ref this._primaryResource, value, "PrimaryResource");
			}
		}
	}

	/// <summary>Exposed as 'Quick Phone' property of the MaintPersonEmployee entity.</summary>
	/// <summary>Employee's phone number in the quick dial list.</summary>
	[Column(Storage="_quickPhone")]
	public string QuickPhone
	{
		get { return _quickPhone; }
		set 
		{ 
			if(_quickPhone != value)
			{
				SetProperty(ref this._quickPhone, value, "QuickPhone");
			}
		}
	}

	/// <summary>Exposed as 'Remark' property of the MaintPersonEmployee entity.</summary>
	/// <summary>Enables you to add a note about the employee.</summary>
	[Column(Storage="_remark")]
	public string Remark
	{
		get { return _remark; }
		set 
		{ 
			if(_remark != value)
			{
				SetProperty(ref this._remark, value, "Remark");
			}
		}
	}

	/// <summary>Exposed as 'Resource' property of the MaintPersonEmployee entity.</summary>
	/// <summary>A reference to the resource record for this employee.</summary>
	[Column(Storage="_resourceSeq")]
	public long? ResourceSeq
	{
		get { return _resourceSeq; }
		set 
		{ 
			if(_resourceSeq != value)
			{
				// ResourceSeq and TravelResourceGroupSeq are nullable. Null means no reference is
				// stored.
				SetProperty(ref this._resourceSeq, value, "ResourceSeq");
			}
		}
	}

	/// <summary>Exposed as 'Travel Group' property of the MaintPersonEmployee entity.</summary>
	/// <summary>Indicates the travel resource group that has to be used for the employee when performing maintenance activities in a marine environment.</summary>
	[Column(Storage="_travelResourceGroupSeq")]
	public long? TravelResourceGroupSeq
	{
		get { return _travelResourceGroupSeq; }
		set 
		{ 
			if(_travelResourceGroupSeq != value)
			{
				SetProperty(ref this._travelResourceGroupSeq, value, "TravelResourceGroupSeq");
			}
		}
	}

	/// <summary>Exposed as 'Vendor No' property of the MaintPersonEmployee entity.</summary>
	/// <summary>Unique identifier for company for type Outside Service Provider or Contract Employee. Used if labor tickets have to be sent to Vendor.</summary>
	[Column(Storage="_vendorNo")]
	public string VendorNo
	{
		get { return _vendorNo; }
		set 
		{ 
			if(_vendorNo != value)
			{
				SetProperty(ref this._vendorNo, value, "VendorNo");
			}
		}
	}

}
}
