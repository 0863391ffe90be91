using System;

namespace Weltador.Mobile.MWorkOrder.Core.Interfaces
{
    /// <summary>
    /// Removes files that no work order or attachment uses any more.
    /// </summary>
    public interface IFileCleanupService : IDisposable
    {
    }
}
