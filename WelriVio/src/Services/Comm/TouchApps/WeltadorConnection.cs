/*
 * Owns a TouchAppsCommsBase and exposes it through a disposable interface. The constructor rejects
 * null. Dispose disposes the comms once and then clears the property, so later Dispose calls do
 * nothing and TouchAppsComms reads null.
 */
using System;

namespace WelriVio.Services.Comm.TouchApps
{
    public interface IWeltadorConnection : IDisposable
    {
        TouchAppsCommsBase TouchAppsComms { get; }
    }

    public class WeltadorConnection : IWeltadorConnection
    {
        public TouchAppsCommsBase TouchAppsComms { get; private set; }

        public WeltadorConnection(TouchAppsCommsBase touchAppsComms)
        {
            if (touchAppsComms == null)
                throw new ArgumentNullException("touchAppsComms");
            TouchAppsComms = touchAppsComms;
        }

        #region IDisposable implementation

        public void Dispose()
        {
            if (TouchAppsComms != null)
            {
                TouchAppsComms.Dispose();
                TouchAppsComms = null;
            }
        }

        #endregion IDisposable implementation
    }
}
