/*
 * Two duplicate roles; Master is 0 and so the default.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum JtTaskDuplicateType
    {
        Master,
        Slave
    }
}
