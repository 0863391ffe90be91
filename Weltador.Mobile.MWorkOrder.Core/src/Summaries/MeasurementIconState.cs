/*
 * Lists measurement icon states, numbered from zero in declaration order.
 */
namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    public enum MeasurementIconState
    {
        Visible = 0,
        Invisible,
        Disabled,
        Hidden,
        Measured,
        ToBeMeasured,
    }
}
