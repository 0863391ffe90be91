using System;
using WelriVio.Framework.Data;
using DataChangedEventArgs = WelriVio.AppData.DataChangedEventArgs;

namespace Weltador.Mobile.MWorkOrder.Core.Interfaces
{
    /// <summary>
    /// Placed in core because we have no corresponding shell service to call in the controller project so 
    /// we need to resolve/cast a core service.
    /// </summary>
    public interface IPictureSyncService : IDisposable
    {
        /// <summary>
        /// args defaults to null, so Sync can be called without a data change event.
        /// </summary>
        void Sync(DataChangedEventArgs args = null);
    }
}
