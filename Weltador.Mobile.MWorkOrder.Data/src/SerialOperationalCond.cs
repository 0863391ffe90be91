/*
 * Three conditions; Operational is 0 and so the default.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum SerialOperationalCond
    {
        Operational,
        NonOperational,
        NotApplicable
    }
}
