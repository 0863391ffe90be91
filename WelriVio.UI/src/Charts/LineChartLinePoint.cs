/*
 * Holds one chart point: a time X, a value Y, integer positions, a series name and a color. Being
 * a struct, it is copied on assignment.
 */
namespace WelriVio.UI.Charts
{
    using System;
    using WelriVio.Utility;

    public struct LineChartLinePoint
    {
        public DateTime X { get; set; }

        public double Y { get; set; }

        public int XPosition { get; set; }

        public int YPosition { get; set; }

        public string SeriesName { get; set; }

        public UmaColor Color { get; set; }
    }
}
