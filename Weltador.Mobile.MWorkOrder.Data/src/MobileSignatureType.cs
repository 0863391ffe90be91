/*
 * Customer is 0 here but 1 in MobileTaskSignatureType, so casting between the two by number swaps
 * them.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum MobileSignatureType
    {
        Customer,
        ExecutedBy
    }
}
