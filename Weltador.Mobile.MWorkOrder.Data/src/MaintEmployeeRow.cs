/*
 * Holds one maintenance employee as a table row. Its properties map to private fields through
 * Column attributes, and every setter calls the inherited SetProperty only when the value actually
 * changes. A unique index over company and employee number identifies the row, and exactly those
 * two columns are marked Mandatory, so the key parts are the required ones. Besides the three
 * nullable value types for load level and the two mobile user fields, every column is a string
 * that may be null.
 */
using System;
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
	/// <summary>
	/// Company and EmpNo must be unique only as a pair, so the same EmpNo may appear under
	/// different Company values.
	/// </summary>
	[Table]
	[Index(Name = "ix_maint_employee", Columns = "Company, EmpNo", Unique=true)]
	public class MaintEmployeeRow : RowBase
	{
		private string _company;
		private string _contract;
		private string _defaultTimeType;
		private string _defaultTravelTimeType;
		/// <summary>
		/// DisableOperationCosts is stored as a plain string rather than a boolean, so any text is
		/// accepted, and its setter compares it by content.
		/// </summary>
		private string _disableOperationCosts;
		private string _eMail;
		private string _empNo;
		private string _fax;
		private string _filterId;
		private string _intPhone;
		/// <summary>
		/// MaximumLoadLevel is a nullable double. The lifted != treats two nulls as equal, so
		/// clearing a value that is already empty makes no SetProperty call.
		/// </summary>
		private double? _maximumLoadLevel;
		/// <summary>
		/// MobUser uses the nullable FndBoolean type, so besides every FndBoolean value it can also
		/// hold no value at all.
		/// </summary>
		private FndBoolean? _mobUser;
		private MobileUserType? _mobUserType;
		private string _mobilePhone;
		private string _name;
		private string _orgCode;
		private string _personId;
		private string _personSearchPhone;
		private string _quickPhone;
		private string _remark;
		private string _signature;
		private string _vendorNo;

		/// <summary>
		/// Company is one of the two Mandatory columns and the first part of the unique key.
		/// </summary>
		[Column(Storage="_company", Mandatory=true)]
		public string Company
		{  
			get
			{  
			    return _company;  
			}  
			// Every setter here uses this pattern. Strings are compared by content, so assigning
			// "A100" when the field already holds "A100" skips SetProperty, while assigning null
			// over "A100" calls it.
			set
			{  
				if (_company != value)
					SetProperty(ref _company, value, "Company");
			}  
		}

		[Column(Storage="_contract")]
		public string Contract
		{  
			get
			{  
			    return _contract;  
			}  
			set
			{  
				if (_contract != value)
					SetProperty(ref _contract, value, "Contract");
			}  
		}

		[Column(Storage="_defaultTimeType")]
		public string DefaultTimeType
		{  
			get
			{  
			    return _defaultTimeType;  
			}  
			set
			{  
				if (_defaultTimeType != value)
					SetProperty(ref _defaultTimeType, value, "DefaultTimeType");
			}  
		}

		[Column(Storage="_defaultTravelTimeType")]
		public string DefaultTravelTimeType
		{  
			get
			{  
			    return _defaultTravelTimeType;  
			}  
			set
			{  
				if (_defaultTravelTimeType != value)
					SetProperty(ref _defaultTravelTimeType, value, "DefaultTravelTimeType");
			}  
		}

		[Column(Storage="_disableOperationCosts")]
		public string DisableOperationCosts
		{  
			get
			{  
			    return _disableOperationCosts;  
			}  
			set
			{  
				if (_disableOperationCosts != value)
					SetProperty(ref _disableOperationCosts, value, "DisableOperationCosts");
			}  
		}

		[Column(Storage="_eMail")]
		public string EMail
		{  
			get
			{  
			    return _eMail;  
			}  
			set
			{  
				if (_eMail != value)
					SetProperty(ref _eMail, value, "EMail");
			}  
		}

		/// <summary>
		/// EmpNo is the second Mandatory column and the second key part. Changing it on an existing
		/// row changes which key the row claims under the unique index.
		/// </summary>
		[Column(Storage="_empNo", Mandatory=true)]
		public string EmpNo
		{  
			get
			{  
			    return _empNo;  
			}  
			set
			{  
				if (_empNo != value)
					SetProperty(ref _empNo, value, "EmpNo");
			}  
		}

		[Column(Storage="_fax")]
		public string Fax
		{  
			get
			{  
			    return _fax;  
			}  
			set
			{  
				if (_fax != value)
					SetProperty(ref _fax, value, "Fax");
			}  
		}

		[Column(Storage="_filterId")]
		public string FilterId
		{  
			get
			{  
			    return _filterId;  
			}  
			set
			{  
				if (_filterId != value)
					SetProperty(ref _filterId, value, "FilterId");
			}  
		}

		[Column(Storage="_intPhone")]
		public string IntPhone
		{  
			get
			{  
			    return _intPhone;  
			}  
			set
			{  
				if (_intPhone != value)
					SetProperty(ref _intPhone, value, "IntPhone");
			}  
		}

		[Column(Storage="_maximumLoadLevel")]
		public double? MaximumLoadLevel
		{  
			get
			{  
			    return _maximumLoadLevel;  
			}  
			set
			{  
				if (_maximumLoadLevel != value)
					SetProperty(ref _maximumLoadLevel, value, "MaximumLoadLevel");
			}  
		}

		[Column(Storage="_mobUser")]
		public FndBoolean? MobUser
		{  
			get
			{  
			    return _mobUser;  
			}  
			// For MobUser, setting null over null is skipped. Any value replacing null, or null
			// replacing a value, goes through SetProperty.
			set
			{  
				if (_mobUser != value)
					SetProperty(ref _mobUser, value, "MobUser");
			}  
		}

		[Column(Storage="_mobUserType")]
		public MobileUserType? MobUserType
		{  
			get
			{  
			    return _mobUserType;  
			}  
			set
			{  
				if (_mobUserType != value)
					SetProperty(ref _mobUserType, value, "MobUserType");
			}  
		}

		[Column(Storage="_mobilePhone")]
		public string MobilePhone
		{  
			get
			{  
			    return _mobilePhone;  
			}  
			set
			{  
				if (_mobilePhone != value)
					SetProperty(ref _mobilePhone, value, "MobilePhone");
			}  
		}

		[Column(Storage="_name")]
		public string Name
		{  
			get
			{  
			    return _name;  
			}  
			set
			{  
				if (_name != value)
					SetProperty(ref _name, value, "Name");
			}  
		}

		[Column(Storage="_orgCode")]
		public string OrgCode
		{  
			get
			{  
			    return _orgCode;  
			}  
			set
			{  
				if (_orgCode != value)
					SetProperty(ref _orgCode, value, "OrgCode");
			}  
		}

		[Column(Storage="_personId")]
		public string PersonId
		{  
			get
			{  
			    return _personId;  
			}  
			set
			{  
				if (_personId != value)
					SetProperty(ref _personId, value, "PersonId");
			}  
		}

		[Column(Storage="_personSearchPhone")]
		public string PersonSearchPhone
		{  
			get
			{  
			    return _personSearchPhone;  
			}  
			set
			{  
				if (_personSearchPhone != value)
					SetProperty(ref _personSearchPhone, value, "PersonSearchPhone");
			}  
		}

		[Column(Storage="_quickPhone")]
		public string QuickPhone
		{  
			get
			{  
			    return _quickPhone;  
			}  
			set
			{  
				if (_quickPhone != value)
					SetProperty(ref _quickPhone, value, "QuickPhone");
			}  
		}

		[Column(Storage="_remark")]
		public string Remark
		{  
			get
			{  
			    return _remark;  
			}  
			set
			{  
				if (_remark != value)
					SetProperty(ref _remark, value, "Remark");
			}  
		}

		[Column(Storage="_signature")]
		public string Signature
		{  
			get
			{  
			    return _signature;  
			}  
			set
			{  
				if (_signature != value)
					SetProperty(ref _signature, value, "Signature");
			}  
		}

		/// <summary>
		/// This is the last column. Like every setter here, it passes its own name as a string
		/// literal, which a property rename does not update.
		/// </summary>
		[Column(Storage="_vendorNo")]
		public string VendorNo
		{  
			get
			{  
			    return _vendorNo;  
			}  
			set
			{  
				if (_vendorNo != value)
					SetProperty(ref _vendorNo, value, "VendorNo");
			}  
		}

	}
}
