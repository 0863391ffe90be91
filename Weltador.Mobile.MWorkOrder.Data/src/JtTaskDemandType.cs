/*
 * Two demand kinds; Person is 0 and so the default.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum JtTaskDemandType
    {
        Person,
        Equipment
    }
}
