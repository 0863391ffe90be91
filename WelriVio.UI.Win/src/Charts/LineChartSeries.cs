/*
 * Describes one chart series: its points, name and colour. ColorBrush builds a new SolidColorBrush
 * from Color on every read, so later Color changes show up in later reads.
 */
namespace WelriVio.UI.Charts
{
    using System.Collections.Generic;
    using Windows.UI;
    using Windows.UI.Xaml.Media;

    public class LineChartSeries
    {
        public IEnumerable<LineChartLinePoint> Data { get; set; }
        public string Name { get; set; }

        public Color Color { get; set; }
        public Brush ColorBrush
        {
            get { return new SolidColorBrush(this.Color); }
        }
    }
}
