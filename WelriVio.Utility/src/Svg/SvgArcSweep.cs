/*
 * Picks the arc sweep direction; Negative is 0, so HasFlag(Negative) always returns true.
 */
using System;

namespace WelriVio.Utility.Svg
{
    [Flags]
    public enum SvgArcSweep
    {
        Negative,
        Positive
    }
}
