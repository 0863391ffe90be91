/*
 * Lifecycle contract with asynchronous start and stop, a running flag and disposal.
 */
using System;
using System.Threading.Tasks;

namespace WelriVio.Services
{
    public interface IService : IDisposable
    {
        Task StartAsync();
        Task StopAsync();
       
        bool IsRunning { get;  }
    }
}
