/*
 * Disposable service contract with a settable enabled flag and a push handle getter.
 */
using WelriVio.Services;
using System;

namespace WelriVio.Framework.Services
{
    public interface IPushNotificationService : IService, IDisposable
    {
        bool IsEnabled { get; set; }

        string GetPushHandle();
    }
}
