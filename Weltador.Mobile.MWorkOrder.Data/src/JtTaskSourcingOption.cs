/*
 * Two sourcing options; InternallySourced is 0 and so the default.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum JtTaskSourcingOption
    {
        InternallySourced,
        Rental
    }
}
