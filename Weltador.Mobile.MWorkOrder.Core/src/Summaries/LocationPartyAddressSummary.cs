/*
 * Wraps one location party address row for display and derives two address texts from it once,
 * when the object is built. The constructor stores the row, then passes eight of its fields to
 * CreateAddressStrings. That method builds a comma-separated single-line form and a
 * one-field-per-line form. The lookup-field layout shows the single-line text, and the default
 * layout shows the multi-line one.
 */
using System.Linq;
using System.Text;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Localisation;
using System.Linq.Expressions;
using WelriVio.UI;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    /// <summary>
    /// Main summary about address.
    /// </summary>
    [Summary]
    public class LocationPartyAddressSummary : SummaryBase<LocationPartyAddressSummary>
    {
        LocationPartyAddressRow _locationPartyAddress;
        /// <summary>
        /// Location Party Address.
        /// </summary>
        [SummaryRowItem(IsPrimary = true)]
        public LocationPartyAddressRow LocationPartyAddress
        {
            get { return _locationPartyAddress; }
            set
            {
                // Notification is raised only when the assigned value differs, so reassigning the
                // same row causes no change event. The address strings are not rebuilt here, so
                // assigning a new row later leaves them describing the old one.
                if (_locationPartyAddress != value)
                {
                    _locationPartyAddress = value;
                    OnPropertyChanged(() => LocationPartyAddress);
                }
            }
        }


        /// <summary>
        /// Gets the address string with no new lines used in FeildView.
        /// </summary>
        [SummaryItem(NameResourceType = typeof(LocalisedStrings), NameResourceKey = "FieldAddressString")]
        public string FieldAddressString { get; private set; }

        /// <summary>
        /// Gets the address string with new lines used in LookUpView.
        /// </summary>
        [SummaryItem(NameResourceType = typeof(LocalisedStrings), NameResourceKey = "LookupAddressString")]
        public string LookupAddressString { get; private set; }

        /// <summary>
        /// Default LocationPartyAddressSummary Constructor.
        /// </summary>
        /// <param name="locationPartyAddress"></param>
        public LocationPartyAddressSummary(LocationPartyAddressRow locationPartyAddress)
        {
            LocationPartyAddress = locationPartyAddress;
            // Field order here is the display order in both strings: six address lines, then zip
            // code, then city. The row must be non-null because its fields are read directly.
            CreateAddressStrings(new string[]{
                LocationPartyAddress.Address1,
                LocationPartyAddress.Address2,
                LocationPartyAddress.Address3,
                LocationPartyAddress.Address4,
                LocationPartyAddress.Address5,
                LocationPartyAddress.Address6,
                LocationPartyAddress.ZipCode,
                LocationPartyAddress.City
            });

        }

        private void CreateAddressStrings(string[] inputs)
        {
            // When every field is null or empty, both address strings keep their default of null
            // rather than becoming empty strings.
            if (inputs.All(x => string.IsNullOrEmpty(x)))
                return;
            var builder = new StringBuilder();
            foreach (var input in inputs)
            {
                if (!string.IsNullOrEmpty(input))
                {
                    // The first non-empty field is appended bare and each later one gets a leading
                    // comma and space. With Address1 "1 Main St", ZipCode "12345", City "Town" and
                    // the rest empty, the result is "1 Main St, 12345, Town".
                    if (builder.Length == 0)
                    {
                        builder.Append(input);
                    }
                    else
                    {
                        builder.Append(string.Format(", {0}", input));
                    }
                }
            }
            FieldAddressString = builder.ToString();
            // The same builder is reused for the multi-line form. AppendLine adds a line
            // terminator after every kept field, so the example above yields three lines and the
            // text ends with a trailing newline.
            builder.Clear();
            foreach (var input in inputs)
            {
                if (!string.IsNullOrEmpty(input))
                    builder.AppendLine(input);
            }
            LookupAddressString = builder.ToString();
        }

        /// <summary>
        /// Sets the default layout.
        /// </summary>
        /// <param name="builder">The summary layout builder.</param>
        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.SetMaxLines(Path((LocationPartyAddressSummary x) => x.LookupAddressString), 0);

            builder.AddRow(Path((LocationPartyAddressSummary x) => x.LookupAddressString));
        }

        /// <summary>
        /// Sets the layout of the lookup field.
        /// </summary>
        [SummaryLayout(Name = "LookupField")]
        public static void LookupFieldLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path((LocationPartyAddressSummary x) => x.FieldAddressString));
        }

    }
}
