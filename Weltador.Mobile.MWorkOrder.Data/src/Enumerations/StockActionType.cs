/*
 * Three stock views; Orders is 0 and so the default.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    public enum StockActionType
    {
        Orders,
        Locations,
        Reservations
    }
}
