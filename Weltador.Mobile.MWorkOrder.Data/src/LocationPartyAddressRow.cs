/*
 * Holds one location party address as a table row. Each Column attribute ties a public property to
 * its private backing field, and each setter calls the inherited SetProperty only when the new
 * value differs from the stored one. The unique index makes the pair of address info id and
 * location id the row's key, so two rows that share both values are declared duplicates. Reads
 * return the field directly, and every write goes through the same compare-then-SetProperty
 * pattern.
 */
using System;
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
	/// <summary>
	/// The index column list is a single comma-separated string, so renaming a key property also
	/// means renaming it inside that string.
	/// </summary>
	[Table]
	[Index(Name = "ix_location_party_address", Columns = "AddressInfoId, LocationId", Unique=true)]
	public class LocationPartyAddressRow : RowBase
	{
		/// <summary>
		/// This field is not nullable, so a new row holds zero here until a value is assigned, and
		/// that zero takes part in the unique key like any other value.
		/// </summary>
		private long _addressInfoId;
		private string _address1;
		private string _address2;
		private string _address3;
		private string _address4;
		private string _address5;
		private string _address6;
		private string _city;
		private string _contact;
		private string _country;
		private string _countryCode;
		private string _county;
		private string _deliveryAddress;
		private string _email;
		private string _identity;
		/// <summary>
		/// LocationId is the string half of the unique key.
		/// </summary>
		private string _locationId;
		/// <summary>
		/// PartyType, ValidFrom and ValidTo are the only nullable value-type columns here, so each
		/// of them can hold no value as well as a real one.
		/// </summary>
		private LocationPartyType? _partyType;
		private string _phoneNo;
		private string _positionAddress;
		private string _primaryAddress;
		private string _state;
		private DateTime? _validFrom;
		private DateTime? _validTo;
		private string _visitAddress;
		private string _zipCode;

		[Column(Storage="_addressInfoId")]
		public long AddressInfoId
		{  
			get
			{  
			    return _addressInfoId;  
			}  
			// Every property below uses this setter pattern. A long is compared by value, so
			// assigning the current value again skips SetProperty: setting 42 when the field
			// already holds 42 makes no call.
			set
			{  
				if (_addressInfoId != value)
					SetProperty(ref _addressInfoId, value, "AddressInfoId");
			}  
		}

		[Column(Storage="_address1")]
		public string Address1
		{  
			get
			{  
			    return _address1;  
			}  
			// String inequality in C# compares content, not references. A different string
			// instance with the same characters as the stored one counts as unchanged, so
			// SetProperty is not called.
			set
			{  
				if (_address1 != value)
					SetProperty(ref _address1, value, "Address1");
			}  
		}

		[Column(Storage="_address2")]
		public string Address2
		{  
			get
			{  
			    return _address2;  
			}  
			set
			{  
				if (_address2 != value)
					SetProperty(ref _address2, value, "Address2");
			}  
		}

		[Column(Storage="_address3")]
		public string Address3
		{  
			get
			{  
			    return _address3;  
			}  
			set
			{  
				if (_address3 != value)
					SetProperty(ref _address3, value, "Address3");
			}  
		}

		[Column(Storage="_address4")]
		public string Address4
		{  
			get
			{  
			    return _address4;  
			}  
			set
			{  
				if (_address4 != value)
					SetProperty(ref _address4, value, "Address4");
			}  
		}

		[Column(Storage="_address5")]
		public string Address5
		{  
			get
			{  
			    return _address5;  
			}  
			set
			{  
				if (_address5 != value)
					SetProperty(ref _address5, value, "Address5");
			}  
		}

		[Column(Storage="_address6")]
		public string Address6
		{  
			get
			{  
			    return _address6;  
			}  
			set
			{  
				if (_address6 != value)
					SetProperty(ref _address6, value, "Address6");
			}  
		}

		[Column(Storage="_city")]
		public string City
		{  
			get
			{  
			    return _city;  
			}  
			set
			{  
				if (_city != value)
					SetProperty(ref _city, value, "City");
			}  
		}

		[Column(Storage="_contact")]
		public string Contact
		{  
			get
			{  
			    return _contact;  
			}  
			set
			{  
				if (_contact != value)
					SetProperty(ref _contact, value, "Contact");
			}  
		}

		[Column(Storage="_country")]
		public string Country
		{  
			get
			{  
			    return _country;  
			}  
			set
			{  
				if (_country != value)
					SetProperty(ref _country, value, "Country");
			}  
		}

		[Column(Storage="_countryCode")]
		public string CountryCode
		{  
			get
			{  
			    return _countryCode;  
			}  
			set
			{  
				if (_countryCode != value)
					SetProperty(ref _countryCode, value, "CountryCode");
			}  
		}

		[Column(Storage="_county")]
		public string County
		{  
			get
			{  
			    return _county;  
			}  
			set
			{  
				if (_county != value)
					SetProperty(ref _county, value, "County");
			}  
		}

		[Column(Storage="_deliveryAddress")]
		public string DeliveryAddress
		{  
			get
			{  
			    return _deliveryAddress;  
			}  
			set
			{  
				if (_deliveryAddress != value)
					SetProperty(ref _deliveryAddress, value, "DeliveryAddress");
			}  
		}

		[Column(Storage="_email")]
		public string Email
		{  
			get
			{  
			    return _email;  
			}  
			set
			{  
				if (_email != value)
					SetProperty(ref _email, value, "Email");
			}  
		}

		[Column(Storage="_identity")]
		public string Identity
		{  
			get
			{  
			    return _identity;  
			}  
			set
			{  
				if (_identity != value)
					SetProperty(ref _identity, value, "Identity");
			}  
		}

		/// <summary>
		/// LocationId is the only column in this class marked Mandatory. Every other string column
		/// may stay null.
		/// </summary>
		[Column(Storage="_locationId", Mandatory=true)]
		public string LocationId
		{  
			get
			{  
			    return _locationId;  
			}  
			set
			{  
				if (_locationId != value)
					SetProperty(ref _locationId, value, "LocationId");
			}  
		}

		[Column(Storage="_partyType")]
		public LocationPartyType? PartyType
		{  
			get
			{  
			    return _partyType;  
			}  
			// The lifted inequality on a nullable enum treats two nulls as equal and null against
			// any member as different, so clearing a PartyType that is already empty makes no
			// call.
			set
			{  
				if (_partyType != value)
					SetProperty(ref _partyType, value, "PartyType");
			}  
		}

		[Column(Storage="_phoneNo")]
		public string PhoneNo
		{  
			get
			{  
			    return _phoneNo;  
			}  
			set
			{  
				if (_phoneNo != value)
					SetProperty(ref _phoneNo, value, "PhoneNo");
			}  
		}

		[Column(Storage="_positionAddress")]
		public string PositionAddress
		{  
			get
			{  
			    return _positionAddress;  
			}  
			set
			{  
				if (_positionAddress != value)
					SetProperty(ref _positionAddress, value, "PositionAddress");
			}  
		}

		[Column(Storage="_primaryAddress")]
		public string PrimaryAddress
		{  
			get
			{  
			    return _primaryAddress;  
			}  
			set
			{  
				if (_primaryAddress != value)
					SetProperty(ref _primaryAddress, value, "PrimaryAddress");
			}  
		}

		[Column(Storage="_state")]
		public string State
		{  
			get
			{  
			    return _state;  
			}  
			set
			{  
				if (_state != value)
					SetProperty(ref _state, value, "State");
			}  
		}

		[Column(Storage="_validFrom")]
		public DateTime? ValidFrom
		{  
			get
			{  
			    return _validFrom;  
			}  
			// Nullable DateTime comparison follows the same lifted rules. Setting null over null
			// is skipped, and a date replacing null always goes through SetProperty.
			set
			{  
				if (_validFrom != value)
					SetProperty(ref _validFrom, value, "ValidFrom");
			}  
		}

		[Column(Storage="_validTo")]
		public DateTime? ValidTo
		{  
			get
			{  
			    return _validTo;  
			}  
			set
			{  
				if (_validTo != value)
					SetProperty(ref _validTo, value, "ValidTo");
			}  
		}

		[Column(Storage="_visitAddress")]
		public string VisitAddress
		{  
			get
			{  
			    return _visitAddress;  
			}  
			set
			{  
				if (_visitAddress != value)
					SetProperty(ref _visitAddress, value, "VisitAddress");
			}  
		}

		/// <summary>
		/// This is the last column. The name passed to SetProperty in each setter is a plain string
		/// literal, so it does not follow a property rename automatically.
		/// </summary>
		[Column(Storage="_zipCode")]
		public string ZipCode
		{  
			get
			{  
			    return _zipCode;  
			}  
			set
			{  
				if (_zipCode != value)
					SetProperty(ref _zipCode, value, "ZipCode");
			}  
		}

	}
}
