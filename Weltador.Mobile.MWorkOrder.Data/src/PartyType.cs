/*
 * Eight party kinds; Company is 0 and so the default.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum PartyType
    {
        Company,
        Customer,
        Supplier,
        Person,
        Manufacturer,
        Owner,
        Forwarder,
        Employee,
    }
}
