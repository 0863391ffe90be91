/*
 * Four step states; Notdone is 0, so a fresh value reads Notdone.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum JtTaskStepStates
    {
        Notdone,
        Done,
        Cancelled,
        Generated
    }
}
