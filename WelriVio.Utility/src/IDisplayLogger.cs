/*
 * An ILogger that also exposes its log items for display, capped by MaxDisplayItems.
 */
using System;
using System.Collections.Generic;

namespace WelriVio.Utility
{
    public interface IDisplayLogger : ILogger, IDisposable
    {
        IEnumerable<ILogItem> GetDisplayItems();
        int MaxDisplayItems { get; }
        bool SetMaxItems(int maxDisplayItems);
    }
}
