/*
 * ExecutedBy is 0 and Customer 1, the reverse of MobileSignatureType's order.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum MobileTaskSignatureType
    {
        ExecutedBy,
        Customer
    }
}
