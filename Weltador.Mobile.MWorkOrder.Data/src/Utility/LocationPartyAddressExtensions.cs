/*
 * Copies a party address row's address fields into a new JtTaskAddressRow and tags it with the
 * given task sequence and location id. A null source returns null instead of an empty row.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Utility
{
    public static class LocationPartyAddressExtensions
    {
        public static JtTaskAddressRow ToJtTaskAddress(this LocationPartyAddressRow partyAddress, long taskSeq, string locationId)
        {
            if (partyAddress == null)
            {
                return null;
            }
            // Only the fields listed here are set; every other member of the new row keeps its
            // default.
            return new JtTaskAddressRow()
            {
                Address1 = partyAddress.Address1,
                Address2 = partyAddress.Address2,
                Address3 = partyAddress.Address3,
                Address4 = partyAddress.Address4,
                Address5 = partyAddress.Address5,
                Address6 = partyAddress.Address6,
                ZipCode = partyAddress.ZipCode,
                City = partyAddress.City,
                State = partyAddress.State,
                County = partyAddress.County,
                CountryCode = partyAddress.CountryCode,
                TaskSeq = taskSeq,
                LocationId = locationId
            };
        }
    }
}
