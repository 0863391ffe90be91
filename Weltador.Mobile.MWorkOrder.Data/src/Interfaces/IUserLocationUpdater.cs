/*
 * Declares one call that saves the current location with an info string.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Interfaces
{
  public interface IUserLocationUpdater
  {
    void SaveCurrentLocation(string info);
  }
}
