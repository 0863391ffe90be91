/*
 * Five work categories; Corrective is 0 and so the default.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum WorkTypeCategory
    {
        Corrective,
        Preventive,
        Modification,
        Installation,
        Other
    }
}
