using System;
using WelriVio.Data;


namespace Weltador.Mobile.MWorkOrder.Data
{
	[Table]
	[Index(Name = "ix_customer", Columns = "CustomerId", Unique = true)]
	public class CustomerRow : RowBase
	{
		private string _associationNo;
		private string _corporateForm;
		private DateTime? _creationDate;
		private string _customerId;
		private string _defaultDomain;
		private string _defaultLanguage;
		private string _name;
		private string _party;
		private PartyType? _partyType;
		public CustomerRow()
		{
		}
		
		/// <summary>
		/// Column storage for property <see cref="AssociationNo"/>.
		/// </summary>
		[Column(Storage = "_associationNo")]
		public string AssociationNo
		{
			get 
			{
				return _associationNo; 
			}
			set
			{
				if ( _associationNo != value )
				{
					SetProperty(ref _associationNo, value, "AssociationNo");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="CorporateForm"/>.
		/// </summary>
		[Column(Storage = "_corporateForm")]
		public string CorporateForm
		{
			get 
			{
				return _corporateForm; 
			}
			set
			{
				if ( _corporateForm != value )
				{
					SetProperty(ref _corporateForm, value, "CorporateForm");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="CreationDate"/>.
		/// </summary>
		[Column(Storage = "_creationDate")]
		public DateTime? CreationDate
		{
			get 
			{
				return _creationDate; 
			}
			set
			{
				if ( _creationDate != value )
				{
					SetProperty(ref _creationDate, value, "CreationDate");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="CustomerId"/>.
		/// </summary>
		[Column(Storage = "_customerId", Mandatory = true)]
		public string CustomerId
		{
			get 
			{
				return _customerId; 
			}
			set
			{
				if ( _customerId != value )
				{
					SetProperty(ref _customerId, value, "CustomerId");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="DefaultDomain"/>.
		/// </summary>
		[Column(Storage = "_defaultDomain")]
		public string DefaultDomain
		{
			get 
			{
				return _defaultDomain; 
			}
			set
			{
				if ( _defaultDomain != value )
				{
					SetProperty(ref _defaultDomain, value, "DefaultDomain");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="DefaultLanguage"/>.
		/// </summary>
		[Column(Storage = "_defaultLanguage")]
		public string DefaultLanguage
		{
			get 
			{
				return _defaultLanguage; 
			}
			set
			{
				if ( _defaultLanguage != value )
				{
					SetProperty(ref _defaultLanguage, value, "DefaultLanguage");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="Name"/>.
		/// </summary>
		[Column(Storage = "_name")]
		public string Name
		{
			get 
			{
				return _name; 
			}
			set
			{
				if ( _name != value )
				{
					SetProperty(ref _name, value, "Name");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="Party"/>.
		/// </summary>
		[Column(Storage = "_party")]
		public string Party
		{
			get 
			{
				return _party; 
			}
			set
			{
				if ( _party != value )
				{
					SetProperty(ref _party, value, "Party");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="PartyType"/>.
		/// </summary>
		[Column(Storage = "_partyType")]
		public PartyType? PartyType
		{
			get 
			{
				return _partyType; 
			}
			set
			{
				if ( _partyType != value )
				{
					SetProperty(ref _partyType, value, "PartyType");
				}
			}
		}

	}
}
