/*
 * Two detail display sizes: Small and Large.
 */
namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Details
{
    public enum DetailDisplayState
    {
        Small,
        Large,
    }
}
