/*
 * Picker modes: date with time, date only, or time only.
 */
using System;

namespace WelriVio.UI.Controls
{
    public enum SyncFusionPickerType
    {
        DateTime,
        Date,
        Time,
    }
}
