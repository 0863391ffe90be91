/*
 * Defines a storable row that holds one address for a task. The Table and Column attributes from
 * WelriVio.Data describe the row, and the Index attribute declares a unique index on TaskSeq.
 * Every property setter compares the incoming value with its backing field and calls the inherited
 * SetProperty only when they differ. HasAddressEntered reads the street lines, City and ZipCode to
 * decide whether any address text is present.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    using WelriVio.Data;

    /// <summary>
    /// The Index attribute marks TaskSeq as unique, so the task sequence is the declared key for
    /// these rows rather than AddressId or AddressInfoId.
    /// </summary>
    [Table]
    [Index(Name = "ix_jt_task_address", Columns = "TaskSeq", Unique = true)]
    public class JtTaskAddressRow : RowBase
    {
        #region private variable  
        /// <summary>
        /// Each Column attribute below names its backing field by string in Storage. A field
        /// renamed here must also be renamed in that string, or the two stop matching.
        /// </summary>
        private string _addressId;
        /// <summary>
        /// This is nullable, unlike the non-nullable _taskSeq, so a row can hold no value here.
        /// HasAddressEntered never looks at it.
        /// </summary>
        private double? _addressInfoId;
        private string _address1;
        private string _address2;
        private string _address3;
        private string _address4;
        private string _address5;
        private string _address6;
        private string _city;
        private string _countryCode;
        private string _county;
        private string _locationId;
        private string _state;
        /// <summary>
        /// This field is a plain long, so it is 0 until assigned. Because the unique index is on
        /// this column, two rows both left at 0 carry the same key value.
        /// </summary>
        private long _taskSeq;
        private string _zipCode;
        #endregion

        #region Public Method

        /// <summary>
        /// Returns true as soon as any of Address1 to Address6, City or ZipCode holds a
        /// non-whitespace character. CountryCode, County, State, LocationId, AddressId and
        /// AddressInfoId are ignored, so a row with only State and CountryCode filled returns
        /// false.
        /// </summary>
        public bool HasAddressEntered()
        {
            // IsNullOrWhiteSpace treats null, an empty string and a string of only spaces or tabs
            // alike as not entered. The || chain stops at the first field that has text.
            if (!string.IsNullOrWhiteSpace(Address1) ||
                !string.IsNullOrWhiteSpace(Address2) ||
                !string.IsNullOrWhiteSpace(Address3) ||
                !string.IsNullOrWhiteSpace(Address4) ||
                !string.IsNullOrWhiteSpace(Address5) ||
                !string.IsNullOrWhiteSpace(Address6) ||
                !string.IsNullOrWhiteSpace(City) ||
                !string.IsNullOrWhiteSpace(ZipCode))
            {
                return true;
            }
            else return false;
        }
        #endregion
        #region Public Properties
        /// <summary>
        /// Each property follows the same pattern. The != check skips the SetProperty call when the
        /// value is unchanged, so assigning a field its current value does nothing further. For
        /// strings, != compares the characters, not the references.
        /// </summary>
        [Column(Storage = "_addressId")]
        public string AddressId
        {
            get { return _addressId; }
            set
            {
                if (_addressId != value)
                {
                    SetProperty(ref _addressId, value);
                }
            }
        }

        /// <summary>
        /// For double?, the lifted != treats null and null as equal but null and 0 as different.
        /// Clearing a set value to null therefore still reaches SetProperty.
        /// </summary>
        [Column(Storage = "_addressInfoId")]
        public double? AddressInfoId
        {
            get { return _addressInfoId; }
            set
            {
                if (_addressInfoId != value)
                {
                    SetProperty(ref _addressInfoId, value);
                }
            }
        }

        [Column(Storage = "_address1")]
        public string Address1
        {
            get { return _address1; }
            set
            {
                if (_address1 != value)
                {
                    SetProperty(ref _address1, value);
                }
            }
        }

        [Column(Storage = "_address2")]
        public string Address2
        {
            get { return _address2; }
            set
            {
                if (_address2 != value)
                {
                    SetProperty(ref _address2, value);
                }
            }
        }

        [Column(Storage = "_address3")]
        public string Address3
        {
            get { return _address3; }
            set
            {
                if (_address3 != value)
                {
                    SetProperty(ref _address3, value);
                }
            }
        }

        [Column(Storage = "_address4")]
        public string Address4
        {
            get { return _address4; }
            set
            {
                if (_address4 != value)
                {
                    SetProperty(ref _address4, value);
                }
            }
        }

        [Column(Storage = "_address5")]
        public string Address5
        {
            get { return _address5; }
            set
            {
                if (_address5 != value)
                {
                    SetProperty(ref _address5, value);
                }
            }
        }

        [Column(Storage = "_address6")]
        public string Address6
        {
            get { return _address6; }
            set
            {
                if (_address6 != value)
                {
                    SetProperty(ref _address6, value);
                }
            }
        }

        [Column(Storage = "_city")]
        public string City
        {
            get { return _city; }
            set
            {
                if (_city != value)
                {
                    SetProperty(ref _city, value);
                }
            }
        }

        [Column(Storage = "_countryCode")]
        public string CountryCode
        {
            get { return _countryCode; }
            set
            {
                if (_countryCode != value)
                {
                    SetProperty(ref _countryCode, value);
                }
            }
        }

        [Column(Storage = "_county")]
        public string County
        {
            get { return _county; }
            set
            {
                if (_county != value)
                {
                    SetProperty(ref _county, value);
                }
            }
        }

        [Column(Storage = "_locationId")]
        public string LocationId
        {
            get { return _locationId; }
            set
            {
                if (_locationId != value)
                {
                    SetProperty(ref _locationId, value);
                }
            }
        }

        [Column(Storage = "_state")]
        public string State
        {
            get { return _state; }
            set
            {
                if (_state != value)
                {
                    SetProperty(ref _state, value);
                }
            }
        }

        /// <summary>
        /// TaskSeq is the uniquely indexed column, so changing it on an existing row changes the
        /// key under which that row is indexed.
        /// </summary>
        [Column(Storage = "_taskSeq")]
        public long TaskSeq
        {
            get { return _taskSeq; }
            set
            {
                if (_taskSeq != value)
                {
                    SetProperty(ref _taskSeq, value);
                }
            }
        }

        [Column(Storage = "_zipCode")]
        public string ZipCode
        {
            get { return _zipCode; }
            set
            {
                if (_zipCode != value)
                {
                    SetProperty(ref _zipCode, value);
                }
            }
        }
        #endregion
    }
}
