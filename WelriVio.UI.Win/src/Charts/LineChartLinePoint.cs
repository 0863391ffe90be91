/*
 * Holds one chart point: a time on X and a value on Y.
 */
namespace WelriVio.UI.Charts
{
    using System;

    public struct LineChartLinePoint
    {
        public DateTime X { get; set; }
        public double Y { get; set; }
    }
}
