/*
 * Declares starting and stopping background location tracking and saving the current location.
 */
using System;

namespace Weltador.Mobile.MWorkOrder.Core.Interfaces
{
    public interface ILocationService : IDisposable
    {
        void StartBackgroundTracking(TimeSpan interval);
        void StopBackgroundTracking();
        void SaveCurrentLocation(string info);
    }
}
