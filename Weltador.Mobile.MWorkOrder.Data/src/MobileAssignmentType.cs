/*
 * Seven assignment kinds; Assigned is 0 and the default, Jt is 6.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum MobileAssignmentType
    {
        Assigned,
        Allocated,
        Pool,
        PoolKeep,
        NewKeep,
        Activity,
        Jt
    }
}
