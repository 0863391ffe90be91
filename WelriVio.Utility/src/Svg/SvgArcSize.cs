/*
 * Picks the small or large arc; Small is 0, so HasFlag(Small) always returns true.
 */
using System;

namespace WelriVio.Utility.Svg
{
    [Flags]
    public enum SvgArcSize
    {
        Small,
        Large
    }
}
