/*
 * Groups point data with a series name and color. When Data implements INotifyCollectionChanged,
 * LineChartModel recomputes its bounds on each change.
 */
namespace WelriVio.UI.Charts
{
    using System.Collections.Generic;
    using WelriVio.Utility;

    public struct LineChartSeries
    {
        public IEnumerable<LineChartLinePoint> Data { get; set; }

        public string Name { get; set; }

        public UmaColor Color { get; set; }
    }
}
