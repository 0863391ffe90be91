/*
 * These are flags, so Date | Time (value 3) selects both parts.
 */
using System;

namespace WelriVio.UI.Fields
{
    [Flags]
    internal enum DateTimeFieldMode
    {
        Date = 0x1,
        Time = 0x2
    }
}
