/*
 * Two choices; PerformCheck is 0 and so the default.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum OverDelivery
    {
        PerformCheck,
        NoPerformCheck
    }
}
