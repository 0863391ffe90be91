/*
 * Six party roles; Customer is 0 and so the default.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum ObjectPartyType
    {
        Customer,
        Supplier,
        Contractor,
        Manufacturer,
        Owner,
        AssetManager,
    }
}
