/*
 * Six ownership kinds; five carry upper-case spaced ServerValue strings, such as CompanyOwned with
 * "COMPANY OWNED".
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum PartOwnership
    {
        [ServerValue("COMPANY OWNED")]
        CompanyOwned,
        /// <summary>
        /// Consignment, ordinal 1, is the only member without a string.
        /// </summary>
        Consignment,
        [ServerValue("CUSTOMER OWNED")]
        CustomerOwned,
        [ServerValue("SUPPLIER LOANED")]
        SupplierLoaned,
        [ServerValue("SUPPLIER RENTED")]
        SupplierRented,
        [ServerValue("COMPANY RENTAL ASSET")]
        CompanyRentalAsset
    }
}
