/*
 * Two lock states; Locked is 0, so the default reads Locked.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum SerialPartLocked
    {
        Locked,
        NotLocked
    }
}
