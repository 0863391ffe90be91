/*
 * Wraps a required TouchAppsComms and owns it. Construction rejects null. Dispose disposes the
 * comms once and clears the reference, so later Dispose calls do nothing and TouchAppsComms then
 * reads null.
 */
namespace WelriVio.Comm.TouchApps
{
    using System;

    public class WeltadorConnection : IWeltadorConnection, IDisposable
    {

       public WeltadorConnection(TouchAppsComms touchAppsComms)
         {
            if (touchAppsComms == null)
            {
               throw new ArgumentNullException("touchAppsComms");
            }

            TouchAppsComms = touchAppsComms;
         }
      public TouchAppsComms TouchAppsComms { get; private set; }

      public void Dispose()
      {
         if (TouchAppsComms != null)
         {
            TouchAppsComms.Dispose();
            TouchAppsComms = null;
         }
      }
   }
}
