/*
 * Three clocking events; TravelStarted is 0 and so the default.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum JtTaskClockingType
    {
        TravelStarted,
        ClockedIn,
        ClockedOut
    }
}
