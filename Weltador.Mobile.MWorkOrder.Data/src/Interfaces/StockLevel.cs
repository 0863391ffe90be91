/*
 * Gives the direction of a stock quantity change, passed to the offline inventory move update.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Interfaces
{
  public enum StockLevel
  {
    Decrease,
    Increase
  }
}
