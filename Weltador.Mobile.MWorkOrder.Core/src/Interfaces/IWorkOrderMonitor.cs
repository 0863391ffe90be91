using System;

namespace Weltador.Mobile.MWorkOrder.Core.Interfaces
{
    /// <summary>
    /// Watches the user's work tasks after each sync and publishes what changed.
    /// </summary>
    public interface IWorkOrderMonitor : IDisposable
    {
    }
}
