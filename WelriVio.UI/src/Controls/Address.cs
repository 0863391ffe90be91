/*
 * Holds eleven address parts whose setters all go through SetAddressPart, which after a real
 * change also announces FormattedAddress and IsEmpty, since both are computed from the parts on
 * every read. Join drops blank parts and trims the rest; FormattedAddress and GetAddressToOpenMap
 * use it twice, first to put zip code and city together, then to join that with the other parts by
 * line break or by comma.
 */
using System;
using System.Linq;
using WelriVio.UI.Observables;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// A postal address shown by an address view: its lines, then zip code and city, state,
    /// county and country.
    /// </summary>
    public class Address : ObservableBase
    {
        private string _address1;
        private string _address2;
        private string _address3;
        private string _address4;
        private string _address5;
        private string _address6;
        private string _zipCode;
        private string _city;
        private string _county;
        private string _state;
        private string _country;

        public string Address1 { get => _address1; set => SetAddressPart(ref _address1, value); }

        public string Address2 { get => _address2; set => SetAddressPart(ref _address2, value); }

        public string Address3 { get => _address3; set => SetAddressPart(ref _address3, value); }

        public string Address4 { get => _address4; set => SetAddressPart(ref _address4, value); }

        public string Address5 { get => _address5; set => SetAddressPart(ref _address5, value); }

        public string Address6 { get => _address6; set => SetAddressPart(ref _address6, value); }

        public string ZipCode { get => _zipCode; set => SetAddressPart(ref _zipCode, value); }

        public string City { get => _city; set => SetAddressPart(ref _city, value); }

        public string County { get => _county; set => SetAddressPart(ref _county, value); }

        public string State { get => _state; set => SetAddressPart(ref _state, value); }

        public string Country { get => _country; set => SetAddressPart(ref _country, value); }

        /// <summary>
        /// Whitespace-only parts count as empty, matching what Join drops.
        /// </summary>
        public bool IsEmpty => Parts.All(string.IsNullOrWhiteSpace);

        /// <summary>
        /// One line per filled part, zip code and city on one line.
        /// </summary>
        public string FormattedAddress
        {
            get
            {
                // With zip code and city both blank this is an empty string, which the outer Join
                // then drops too.
                var zipCity = Join(" ", ZipCode, City);
                return Join(Environment.NewLine, Address1, Address2, Address3, Address4, Address5, Address6, zipCity, County, State, Country);
            }
        }

        /// <summary>
        /// The address on one line, as a map search takes it.
        /// </summary>
        public string GetAddressToOpenMap()
        {
            return Join(", ", Address1, Address2, Address3, Address4, Address5, Address6, Join(" ", ZipCode, City), County, State, Country);
        }

        private string[] Parts => new[] { Address1, Address2, Address3, Address4, Address5, Address6, ZipCode, City, County, State, Country };

        private static string Join(string separator, params string[] parts)
        {
            return string.Join(separator, parts.Where(x => !string.IsNullOrWhiteSpace(x)).Select(x => x.Trim()));
        }

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so each setter passes only its
        /// field and value.
        /// </summary>
        private void SetAddressPart(ref string storage, string value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (SetProperty(ref storage, value, propertyName))
            {
                OnPropertyChanged(nameof(FormattedAddress));
                OnPropertyChanged(nameof(IsEmpty));
            }
        }
    }
}
