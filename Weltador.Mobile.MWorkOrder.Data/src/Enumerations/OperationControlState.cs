/*
 * Three control states; Empty is 0 and so the default.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    public enum OperationControlState
    {
        Empty,
        Viewing,
        Editing
    }
}
