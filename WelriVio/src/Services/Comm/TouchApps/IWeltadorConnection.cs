using System;

namespace WelriVio.Services.Comm.TouchApps
{
    /// <summary>
    /// IWeltadorConnection.
    /// </summary>
    public interface IWeltadorConnection : IDisposable
    {
        /// <summary>
        /// TouchAppsComms.
        /// </summary>
        TouchAppsComms TouchAppsComms { get;  }
    }
}
