/*
 * Two filter choices; WorkAssignment is 0, so it is the default value.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    public enum CancelCauseFilter
    {
        WorkAssignment,
        TaskStep
    }
}
