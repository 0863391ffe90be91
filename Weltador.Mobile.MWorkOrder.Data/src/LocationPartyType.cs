/*
 * Two party kinds; Customer is 0 and so the default.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum LocationPartyType
    {
        Customer,
        Company
    }
}
