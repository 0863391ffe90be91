/*
 * One logged entry: its level, the time it was reported, and its message text.
 */
using System;

namespace WelriVio.Utility
{
    public interface ILogItem
    {
        MessageType ItemType { get; }
        DateTime ItemReported { get; }
        string ItemMessage { get; }
    }
}
