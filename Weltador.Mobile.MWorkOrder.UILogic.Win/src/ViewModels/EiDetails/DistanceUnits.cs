/*
 * Unit choices for distance: Kilometers or Miles.
 */
namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.EiDetails
{
    public enum DistanceUnits
    {
        Kilometers,
        Miles
    }
}
