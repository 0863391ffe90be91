/*
 * Five duration units, milliseconds through days, valued 0 to 4 by declaration order.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Services
{
  public enum DurationUnits
  {
    MILLISEC,
    SEC,
    MIN,
    HOURS,
    DAYS
  }
}
